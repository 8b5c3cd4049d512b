/*
 * Saves and restores the state of the current map's interactive objects as pojo records keyed by
 * map name. SaveActors turns each permanent interactive from InteractivesComponent into a pojo
 * through CreatePojo, adds the hero if it was not among them, and stores the collection under the
 * current map's name. RestoreActors reads that collection back, recreates missing floor
 * glowsticks, and copies saved fields onto existing permanent interactives, including being
 * behaviour, hero equipment and glowstick colors, and container contents. Both methods use
 * LevelComponent.Instance.CurrentMap to choose the record, so it must already be the map being
 * saved or restored. Failures are logged per actor, so one bad entry does not stop the others.
 */
using System.Collections.Generic;
using game.actor;
using game.persistence;
using game.component;
using game.interactive;
using game.interaction;
using game.interaction.behaviour;
using game.interaction.item;
using game.logger;
using game.persistence.pojo;
using game.expression;
using game.texture;
using game.level;
using game.light;
using game.tile;
using game.item;
using game.item.equip;
using game.item.misc;
using game.sound;
using game.sprite;
using game.util;
using Microsoft.Xna.Framework;
using System.Linq;
using System;

namespace game.persistence
{
    // persistence of actors (map) and interactives
    internal static class ActorRecordsManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorRecordsManager));

        /// <summary>
        /// Builds a fresh ActorPojos for the current map and puts it in records, replacing that
        /// map's earlier entry. Any exception during the whole pass is logged and not rethrown, so
        /// the caller cannot tell whether the save succeeded.
        /// </summary>
        internal static void SaveActors(Records<ActorPojos> records)
        {
            try
            {
                Map map = LevelComponent.Instance.CurrentMap;
                Logger.Debug("Saving actors for map {0}", map);
                InteractivesComponent interactivesComponent = InteractivesComponent.Instance;

                ActorPojos actorPojos = new ActorPojos();
                // Copies the dictionary values into a new list so the loop walks a snapshot rather
                // than the live dictionary.
                List<InteractiveObject> interactives = new List<InteractiveObject>(interactivesComponent.GetInteractives().Values);
                bool heroSaved = false;
                foreach (var interactive in interactives)
                {
                    // Only permanent interactives are saved, and RestoreActors likewise only
                    // writes back onto permanent ones.
                    if (interactive.Permanent)
                    {
                        ActorPojo actorPojo = CreatePojo(interactive);
                        if (actorPojo != null)
                        {
                            // A duplicate id is only warned about and the pojo is still added. On
                            // restore both entries are applied in order, so the later one's values
                            // win.
                            if (actorPojos.Any(existing => actorPojo.Id == existing.Id))
                            {
                                Logger.Warn(" - a pojo with the same id already exists ! ");
                            }
                            actorPojos.Add(actorPojo);

                            // Records whether the hero appeared among the permanent interactives,
                            // so the block below can add it when it did not.
                            if (actorPojo is HeroPojo)
                            {
                                heroSaved = true;
                            }
                        }
                        else
                        {
                            Logger.Warn("-> not adding pojo");
                        }
                    }
                }

                // The hero is forced in when it was not permanent or its pojo came back null. If
                // CreatePojo fails again it returns null and a null entry is added, which
                // RestoreActors skips with a warning.
                if (!heroSaved)
                {
                    try
                    {
                        Logger.Warn("Hero wasn't saved - forcing");
                        ActorPojo actorPojo = CreatePojo(InteractivesComponent.Instance.GetHeroInteractive());
                        actorPojos.Add(actorPojo);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error while trying to force hero");
                    }
                }

                // remove map so we are sure it will be added last
                records.Remove(map.Name);
                // The indexer appends an id it does not find, so the Remove just above makes this
                // map's entry the last element of Ids and Entries instead of overwriting it in its
                // old slot.
                records[map.Name] = actorPojos;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while trying to save Actor persistence");
            }
        }

        /// <summary>
        /// Chooses the pojo subclass, fills the fields shared by all actors, then fills the
        /// subclass-specific ones. If filling throws, the partly built pojo is discarded and null
        /// is returned, so callers must handle null. Choosing the subclass happens outside the try,
        /// so an exception there reaches the caller.
        /// </summary>
        private static ActorPojo CreatePojo(InteractiveObject interactive)
        {
            Actor actor = interactive.Actor;

            ActorPojo actorPojo;
            // Type checks come before the class check. A GlowstickOnTheFloor whose interactive
            // type is CHARACTER or CONTAINER therefore gets that pojo rather than a GlowstickPojo.
            if (ActorType.CHARACTER == interactive.Type)
            {
                // The hero is recognised only by its id matching Hero.ID. It gets a HeroPojo,
                // which the character branch below also fills through BeingPojo casts.
                actorPojo = actor.Id == Hero.ID ? new HeroPojo() : new BeingPojo();
            }
            else if (ActorType.CONTAINER == interactive.Type)
            {
                actorPojo = new ContentContainerPojo();
            }
            else if (actor is GlowstickOnTheFloor)
            {
                actorPojo = new GlowstickPojo();
            }
            else
            {
                actorPojo = new ActorPojo();
            }

            Logger.Debug("-> Creating pojo for {0} actor {1}", actorPojo.GetType(), actor.Id);
            
            try
            {
                actorPojo.Id = actor.Id;
                actorPojo.Animated = interactive.Animated;
                // Weight and momentum are stored as strings; RestoreActors turns them back with
                // MovableType.Get.
                actorPojo.MovableWeight = interactive.MovableWeight.ToString();
                actorPojo.MovableMomentum = interactive.MovableMomentum.ToString();
                actorPojo.Opaque = interactive.Opaque;
                actorPojo.Solid = interactive.Solid;
                actorPojo.State = interactive.State;
                actorPojo.Visible = actor.Visible;
                actorPojo.Enabled = actor.Enabled;
                // Icon holds the activation expression type's string form, or null. On restore it
                // is parsed with ExpressionType.Get, and a parse failure is ignored.
                actorPojo.Icon = interactive.ActivationExpressionType != null ? interactive.ActivationExpressionType.ToString() : null;
                actorPojo.TileX = actor.TileX;
                actorPojo.TileY = actor.TileY;
                actorPojo.X = actor.X;
                actorPojo.Y = actor.Y;
                // The cast drops any fractional part, so a walk speed of 2.7 is saved as 2.
                actorPojo.WalkSpeed = (int) actor.WalkSpeed;
                // Orientation is split into its X and Y parts; restore recombines them with
                // Orientation.GetOrientationFromPositions.
                actorPojo.XOrientation = actor.CurrentOrientation.GetXOrientation();
                actorPojo.YOrientation = actor.CurrentOrientation.GetYOrientation();
                actorPojo.Texture = actor.Texture != null ? actor.Texture.ToString() : null;
                // Layer and grid are saved by name, and restoring a glowstick looks them up again
                // through TileLayerComponent. A missing parent throws here, and the pojo becomes
                // null.
                actorPojo.TileLayer = actor.ParentLayer.Name;
                actorPojo.TileGrid = actor.ParentGrid.Name;

                if (ActorType.CHARACTER == interactive.Type)
                {
                    ((BeingPojo) actorPojo).Alive = ((Being) actor).Alive;
                    ((BeingPojo) actorPojo).Health = ((Being) actor).Health;
                    ((BeingPojo) actorPojo).Resistance = ((Being) actor).Resistance;
                    ((BeingPojo) actorPojo).WalkingSound = ((Being) actor).WalkingSound != null ? ((Being) actor).WalkingSound.Name : null;

                    // Enum-like behaviour settings are stored as strings. The walk kind is
                    // recorded by which walk pojo subclass gets created, and only timing, area,
                    // path or look data is copied over.
                    Behaviour behaviour = ((Being)actor).Behaviour;
                    if (behaviour != null)
                    {
                        BehaviourPojo behaviourPojo = new BehaviourPojo();
                        ((BeingPojo) actorPojo).Behaviour = behaviourPojo;
                        behaviourPojo.MoodType = behaviour.MoodType.ToString();
                        behaviourPojo.SightType = behaviour.SightType.ToString();
                        behaviourPojo.SpeedType = behaviour.SpeedType.ToString();
                        if (behaviour.Walk != null)
                        {
                            // Only these six walk classes are mapped. Any other leaves WalkPojo
                            // unset, and restore then keeps the walk that Behaviour.GetBehaviour
                            // set up for WalkType.STILL.
                            if (behaviour.Walk is WalkAround)
                            {
                                WalkAroundPojo walkPojo = new WalkAroundPojo();
                                walkPojo.WaitTime = ((WalkAround) behaviour.Walk).WaitTime;
                                walkPojo.WalkArea = ((WalkAround)behaviour.Walk).WalkArea;
                                walkPojo.WalkTime = ((WalkAround)behaviour.Walk).WalkTime;
                                behaviourPojo.WalkPojo = walkPojo;
                            }
                            else if (behaviour.Walk is WalkRandom)
                            {
                                WalkRandomPojo walkPojo = new WalkRandomPojo();
                                walkPojo.WaitTime = ((WalkRandom)behaviour.Walk).WaitTime;
                                walkPojo.WalkArea = ((WalkRandom)behaviour.Walk).WalkArea;
                                walkPojo.WalkTime = ((WalkRandom)behaviour.Walk).WalkTime;
                                behaviourPojo.WalkPojo = walkPojo;
                            }
                            else if (behaviour.Walk is WalkPath)
                            {
                                WalkPathPojo walkPojo = new WalkPathPojo();
                                walkPojo.TargetPaths = ((WalkPath) behaviour.Walk).TargetPaths;
                                behaviourPojo.WalkPojo = walkPojo;
                            }
                            else if (behaviour.Walk is WalkStill)
                            {
                                WalkStillPojo walkPojo = new WalkStillPojo();
                                behaviourPojo.WalkPojo = walkPojo;
                            }
                            else if (behaviour.Walk is WalkInput)
                            {
                                WalkInputPojo walkPojo = new WalkInputPojo();
                                behaviourPojo.WalkPojo = walkPojo;
                            }
                            else if (behaviour.Walk is WalkLook)
                            {
                                WalkLookPojo walkPojo = new WalkLookPojo();
                                walkPojo.LookTarget = ((WalkLook) behaviour.Walk).LookTarget;
                                walkPojo.SeeThrough = ((WalkLook)behaviour.Walk).SeeThrough;
                                behaviourPojo.WalkPojo = walkPojo;
                            }
                        }
                    }

                    // Hero-only fields are the sprint sound name, the texture pack choice, the
                    // equipped item and the glowstick colors. The color history is the stack's
                    // enumeration order reversed, and restore pushes entries in list order. So if
                    // the stack enumerates A, B, C, the list is C, B, A, and A is the last pushed.
                    if (actorPojo is HeroPojo)
                    {
                        ((HeroPojo) actorPojo).RunningSound = ((Hero) actor).SprintingSound.Name;
                        ((HeroPojo)actorPojo).TexturePackType = ((Hero) actor).TexturePackType;
                        ((HeroPojo)actorPojo).TexturePackOption = ((Hero) actor).TexturePackOption; 
                        // Failures in the equipped-item part are logged here, so the color history
                        // and the rest of the hero pojo are still saved.
                        try
                        {
                            EquipItem equippedItem = ((Hero) actor).PrimaryEquipedItem;
                            if (equippedItem != null)
                            {
                                ((HeroPojo)actorPojo).EquipedItem = equippedItem.ResName;
                                // The glowstick's hand color is saved only while the glowstick is
                                // the equipped item; otherwise GlowstickColor keeps its default.
                                if (equippedItem.ResName == ItemManager.GLOWSTICK)
                                {
                                    ((HeroPojo) actorPojo).GlowstickColor = ColorUtil.ExportColor(((Hero) actor).GlowstickLight.BaseColor);
                                }
                            }
                            else
                            {
                                ((HeroPojo) actorPojo).EquipedItem = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Error while saving hero pojo equipped item");
                        }

                        ((HeroPojo) actorPojo).GlowstickColorHistory = new List<string>(LightComponent.Instance.GlowstickColorsStack
                            .Select(color => ColorUtil.ExportColor(color)).Reverse());
                    }
                }
                else if (ActorType.CONTAINER == interactive.Type)
                {
                    ((ContentContainerPojo) actorPojo).Locked = ((InteractiveContainer) interactive).Locked;

                    // Only ContentItem interactions are saved. Restore clears the container's
                    // interactions before adding the saved items back, so any other interaction
                    // kind does not survive a save and restore.
                    foreach (Interaction interaction in ((InteractiveContainer) interactive).ContentContainer.Interactions)
                    {
                        if (interaction is ContentItem)
                        {
                            ContentItemPojo contentItemPojo = new ContentItemPojo();
                            contentItemPojo.Itemtype = ((ContentItem) interaction).ItemType;
                            contentItemPojo.Quantity = ((ContentItem) interaction).Quantity;
                            ((ContentContainerPojo) actorPojo).Items.Add(contentItemPojo);
                        }
                    }
                }
                else if (actor is GlowstickOnTheFloor)
                {
                    ((GlowstickPojo) actorPojo).Color = ColorUtil.ExportColor(actor.Lights[0].Color);
                }
            }
            catch (Exception ex)
            {
                // Returning null tells SaveActors to skip this interactive, or in the forced-hero
                // case to add a null entry.
                Logger.Error(ex, "Error while saving pojo");
                actorPojo = null;
            }


            return actorPojo;
        }

        /// <summary>
        /// Applies the current map's saved pojos and returns every actor it recreated or updated.
        /// Passing false for restoreHeroToo leaves the hero's entry untouched. The result is empty
        /// when records is null or empty, or when it holds no entry for this map, because the
        /// indexer returns null for an unknown id.
        /// </summary>
        internal static List<Actor> RestoreActors(Records<ActorPojos> records, bool restoreHeroToo)
        {
            Map map = LevelComponent.Instance.CurrentMap;
            List<Actor> restoredActor = new List<Actor>();
            Logger.Debug("Restoring actors for map {0}", map.ToString());
            if (records != null && records.Count() > 0)
            {
                InteractivesComponent interactivesComponent = InteractivesComponent.Instance;
                ActorPojos actorPojos = records[map.Name];
                if (actorPojos != null)
                {
                    Logger.Debug("- {0} actors to restore", actorPojos.Count);
                    foreach (var actorPojo in actorPojos)
                    {
                        if (actorPojo == null)
                        {
                            Logger.Warn("- null pojo");
                            continue;
                        }

                        // The hero's entry is skipped unless restoreHeroToo is set; every other id
                        // is always processed.
                        if (restoreHeroToo || Hero.ID != actorPojo.Id)
                        {
                            InteractiveObject interactive = null;
                            // Saved ids are matched against the interactives currently loaded. A
                            // null result means the level as loaded has no such interactive.
                            interactivesComponent.GetInteractives().TryGetValue(actorPojo.Id, out interactive);
                            
                            try
                            {
                                if (interactive == null)
                                {
                                    Logger.Debug(" - creating actor {0}", actorPojo.Id);
                                    // Only missing ids starting with the lower-cased glowstick
                                    // resource name are recreated; other missing ids are ignored.
                                    // The color falls back to GlowstickLight.GLOWSTICK_COLOR_BLUE.
                                    // If the entry is not a GlowstickPojo, the cast throws and the
                                    // catch logs it. Because interactive stays null, the update
                                    // block below is skipped for the new glowstick.
                                    if (actorPojo.Id.StartsWith(ItemManager.GLOWSTICK.ToLowerInvariant()))
                                    {
                                        TileGrid tileGrid = TileLayerComponent.Instance.GetTileLayer(actorPojo.TileLayer).GetTileGrid(actorPojo.TileGrid);
                                        Color color = ColorUtil.ImportColor(((GlowstickPojo) actorPojo).Color, GlowstickLight.GLOWSTICK_COLOR_BLUE);
                                        // The saved pixel position is truncated to int for the
                                        // constructor.
                                        GlowstickOnTheFloor glowstickOnTheFloor = new GlowstickOnTheFloor(tileGrid, (int) actorPojo.X, (int) actorPojo.Y, color);
                                        restoredActor.Add(glowstickOnTheFloor);
                                    }
                                }

                                // An entry whose interactive exists but is not permanent is
                                // ignored, matching SaveActors, which never writes such
                                // interactives.
                                if (interactive != null && interactive.Permanent)
                                {
                                    Logger.Debug(" - restoring actor {0} at position {1}:{2}({3}x{4}) with state : {5}", actorPojo.Id, actorPojo.TileX, actorPojo.TileY, actorPojo.X, actorPojo.Y, actorPojo.State);
                                    Actor actor = interactive.Actor;

                                    interactive.Animated = actorPojo.Animated;
                                    interactive.MovableWeight = MovableType.Get(actorPojo.MovableWeight);
                                    interactive.MovableMomentum = MovableType.Get(actorPojo.MovableMomentum);
                                    interactive.Opaque = actorPojo.Opaque;
                                    interactive.SetSolid(actorPojo.Solid);
                                    interactive.State = actorPojo.State;
                                    // If ExpressionType.Get throws, the exception is swallowed and
                                    // the interactive keeps its current activation expression
                                    // type.
                                    try
                                    {
                                        interactive.ActivationExpressionType = ExpressionType.Get(actorPojo.Icon);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    actor.Visible = actorPojo.Visible;
                                    actor.Enabled = actorPojo.Enabled;
                                    actor.TileX = actorPojo.TileX;
                                    actor.TileY = actorPojo.TileY;
                                    actor.X = actorPojo.X;
                                    actor.Y = actorPojo.Y;
                                    actor.WalkSpeed = actorPojo.WalkSpeed;
                                    actor.SetCurrentOrientation(Orientation.GetOrientationFromPositions(
                                        actorPojo.XOrientation, actorPojo.YOrientation));
                                    // A null saved texture keeps whatever texture the actor
                                    // already has, rather than clearing it.
                                    if (actorPojo.Texture != null)
                                    {
                                        actor.UseTexture(TextureManager.Instance.GetTexture(actorPojo.Texture));
                                    }

                                    // Being fields are restored only when both the interactive
                                    // type is CHARACTER and the actor is a Being. The cast to
                                    // BeingPojo assumes the entry was saved through the character
                                    // branch of CreatePojo.
                                    if (ActorType.CHARACTER == interactive.Type && actor is Being)
                                    {
                                        Logger.Debug(" - - actor is a being");
                                        ((Being) actor).Alive = ((BeingPojo) actorPojo).Alive;
                                        ((Being) actor).Health = ((BeingPojo) actorPojo).Health;
                                        ((Being) actor).Resistance = ((BeingPojo) actorPojo).Resistance;
                                        ((Being) actor).WalkingSound = SoundMusicComponent.Instance.GetSound(((BeingPojo) actorPojo).WalkingSound);

                                        BehaviourPojo behaviourPojo = ((BeingPojo) actorPojo).Behaviour;
                                        if (behaviourPojo != null)
                                        {
                                            Logger.Debug(" - - restoring behaviour");
                                            // A new behaviour is built with a STILL walk, and its
                                            // mood, sight and speed are parsed from the saved
                                            // strings. When a walk pojo was saved, its matching
                                            // walk class replaces the STILL walk.
                                            Behaviour behaviour = Behaviour.GetBehaviour((Being) actor, WalkType.STILL);
                                            behaviour.MoodType = EnumUtil.ParseEnum<MoodType>(behaviourPojo.MoodType, true);
                                            behaviour.SightType = EnumUtil.ParseEnum<SightType>(behaviourPojo.SightType, true);
                                            behaviour.SpeedType = SpeedType.Get(behaviourPojo.SpeedType);

                                            if (behaviourPojo.WalkPojo != null)
                                            {
                                                if (behaviourPojo.WalkPojo is WalkAroundPojo)
                                                {
                                                    WalkAround walk = new WalkAround();
                                                    behaviour.Walk = walk;
                                                    walk.WaitTime = ((WalkAroundPojo) behaviourPojo.WalkPojo).WaitTime;
                                                    walk.WalkArea = ((WalkAroundPojo) behaviourPojo.WalkPojo).WalkArea;
                                                    walk.WalkTime = ((WalkAroundPojo) behaviourPojo.WalkPojo).WalkTime;
                                                }
                                                else if (behaviourPojo.WalkPojo is WalkRandomPojo)
                                                {
                                                    WalkRandom walk = new WalkRandom();
                                                    behaviour.Walk = walk;
                                                    walk.WaitTime = ((WalkRandomPojo) behaviourPojo.WalkPojo).WaitTime;
                                                    walk.WalkArea = ((WalkRandomPojo) behaviourPojo.WalkPojo).WalkArea;
                                                    walk.WalkTime = ((WalkRandomPojo) behaviourPojo.WalkPojo).WalkTime;
                                                }
                                                else if (behaviourPojo.WalkPojo is WalkPathPojo)
                                                {
                                                    WalkPath walk = new WalkPath();
                                                    behaviour.Walk = walk;
                                                    walk.TargetPaths = ((WalkPathPojo) behaviourPojo.WalkPojo).TargetPaths;
                                                }
                                                else if (behaviourPojo.WalkPojo is WalkStillPojo)
                                                {
                                                    WalkStill walk = new WalkStill();
                                                    behaviour.Walk = walk;
                                                }
                                                else if (behaviourPojo.WalkPojo is WalkInputPojo)
                                                {
                                                    WalkInput walk = new WalkInput();
                                                    behaviour.Walk = walk;
                                                }
                                                else if (behaviourPojo.WalkPojo is WalkLookPojo)
                                                {
                                                    WalkLook walk = new WalkLook();
                                                    walk.LookTarget = ((WalkLookPojo) behaviourPojo.WalkPojo).LookTarget;
                                                    walk.SeeThrough = ((WalkLookPojo) behaviourPojo.WalkPojo).SeeThrough;
                                                    behaviour.Walk = walk;
                                                }
                                            }

                                            ((Being)actor).Behaviour = behaviour;

                                            // For beings other than the hero, the current
                                            // orientation is applied again with the second
                                            // argument set to true, but only once a texture pack
                                            // exists. A failure here is only a warning.
                                            if (actor is not Hero)
                                            {
                                                try
                                                {
                                                    // change orientation to restore correct direction, the texture pack should have already been restored 
                                                    if (actor.TexturePack != null)
                                                    {
                                                        actor.SetCurrentOrientation(actor.CurrentOrientation, true);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger.Warn(ex, "Error while trying to fix actor position");
                                                }
                                            }
                                        }
                                        
                                        // Clears the glowstick color stack and unequips whatever
                                        // is currently equipped, so only the saved item ends up
                                        // equipped and the stack holds only restored colors.
                                        if (actor is Hero && actorPojo is HeroPojo)
                                        {
                                            Logger.Debug(" - - actor is the hero");
                                            LightComponent.Instance.GlowstickColorsStack.Clear();

                                            ((Hero) actor).SprintingSound = SoundMusicComponent.Instance.GetSound(((HeroPojo) actorPojo).RunningSound);
                                            ((Hero)actor).TexturePackOption = ((HeroPojo) actorPojo).TexturePackOption;
                                            ((Hero)actor).TexturePackType = ((HeroPojo) actorPojo).TexturePackType;
                                            // When the hero has no primary item, OnUnequip is
                                            // called on every equip item in the inventory. Passing
                                            // false to GetEquipItems includes items whose count is
                                            // zero.
                                            if (((Hero) actor).PrimaryEquipedItem != null)
                                            {
                                                ((Hero) actor).PrimaryEquipedItem.OnUnequip();
                                                ((Hero) actor).PrimaryEquipedItem = null;
                                            }
                                            else
                                            {
                                                // when going from new game to continue no item is found
                                                PersistenceManager.Instance.InventoryPersistenceManager.GetEquipItems(false).ForEach(item => {
                                                    item.OnUnequip();
                                                });
                                            }
                                                
                                            // An empty or null saved name leaves the hero with
                                            // nothing equipped after the unequip step above.
                                            if (!string.IsNullOrEmpty(((HeroPojo) actorPojo).EquipedItem))
                                            {
                                                EquipItem item = (EquipItem) PersistenceManager.Instance.InventoryPersistenceManager.GetItem(((HeroPojo) actorPojo).EquipedItem);

                                                ((Hero) actor).PrimaryEquipedItem = item;
                                                if (item.ResName == ItemManager.GLOWSTICK)
                                                {
                                                    // The hand's current color is pushed onto the
                                                    // freshly cleared stack before the saved color
                                                    // replaces it. That color therefore sits below every
                                                    // history color pushed next.
                                                    GlowstickLight hand = ((Hero) actor).GlowstickLight;
                                                    LightComponent.Instance.PushGlowstickColor(hand.BaseColor);
                                                    hand.BaseColor = ColorUtil.ImportColor(((HeroPojo) actorPojo).GlowstickColor);
                                                }
                                            }

                                            ((HeroPojo) actorPojo).GlowstickColorHistory.ForEach(colorString =>
                                            {
                                                // History entries are pushed in list order; see
                                                // CreatePojo for how that order rebuilds the saved
                                                // stack. Unreadable entries fall back to
                                                // GLOWSTICK_COLOR_BLUE.
                                                LightComponent.Instance.GlowstickColorsStack.Push(
                                                    ColorUtil.ImportColor(colorString, GlowstickLight.GLOWSTICK_COLOR_BLUE));
                                            });
                                        }

                                        // Alive was restored above, but a dead being is also put
                                        // through Kill, so whatever Kill sets up for a dead being
                                        // is applied again after loading.
                                        if (!((Being) actor).Alive)
                                        {
                                            ((Being) actor).Kill(null, false);
                                        }
                                    }
                                    else if (ActorType.CONTAINER == interactive.Type)
                                    {
                                        // Restores the lock state and replaces the container's
                                        // contents wholesale with the saved item types and
                                        // quantities.
                                        Logger.Debug(" - - actor is a container");
                                        
                                        ((InteractiveContainer) interactive).Locked = ((ContentContainerPojo) actorPojo).Locked;
                                        ((InteractiveContainer) interactive).ContentContainer.Interactions.Clear();
                                        foreach (var contentItemPojo in ((ContentContainerPojo) actorPojo).Items)
                                        {
                                            ContentItem item = new ContentItem();
                                            item.ItemType = contentItemPojo.Itemtype;
                                            item.Quantity = contentItemPojo.Quantity;
                                            ((InteractiveContainer) interactive).ContentContainer.Interactions.Add(item);
                                        }
                                    }

                                    // disable updates to make this call quick and dirty
                                    bool enabledState = actor.ActorStateMachine.Enabled;
                                    // The actor's state machine, and for beings the behaviour
                                    // state machine, are disabled around a zero-time Update. Their
                                    // earlier Enabled values are put back afterwards.
                                    actor.ActorStateMachine.Enabled = false;
                                    bool beingState = false;
                                    if (actor is Being)
                                    {
                                        beingState = ((Being) actor).BehaviourStateMachine.Enabled;
                                        ((Being) actor).BehaviourStateMachine.Enabled = false;
                                    }
                                    actor.Update(0);
                                    actor.ActorStateMachine.Enabled = enabledState;
                                    if (actor is Being)
                                    {
                                        ((Being) actor).BehaviourStateMachine.Enabled = beingState;
                                    }

                                    // Only actors that got through every step are returned. An
                                    // actor that threw part-way keeps the fields already set but
                                    // is not listed.
                                    restoredActor.Add(actor);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logging here and continuing lets the remaining pojos still
                                // restore after one fails.
                                Logger.Error(ex, "Error while restoring actor");
                            }
                        }
                    }
                }
            }

            return restoredActor;
        }
    }
}
