/*
 * Base for close-range weapons that hit a single target. The constructor builds attack and impact
 * zones per orientation from the HIT zones of the attack texture pack, and SetCurrentOrientation
 * picks the pair for the bearer's facing. OnStartUse takes the bearer's TargetBeing and marks it
 * attacked. Update calls OnHitFrame once each time the animation enters a frame that IsHitFrame
 * accepts, and OnHitFrame damages the target if it intersects the impact zones. OnEndUse, also
 * reached from OnBreakUse, clears the mark. Subclasses supply the hit frames, the fight callback
 * and any zone changes.
 */
using System.Collections.Generic;
using game.actor;
using game.fight.callback;
using game.interactive;
using game.logger;
using game.texture;
using game.zone;

namespace game.fight.weapon
{
    public abstract class Melee<T> : Weapon<T> where T : Being
    {
        /// <summary>
        /// Scratch list that subclasses pass to interactive lookups.
        /// </summary>
        protected readonly List<InteractiveObject> tmpInteractiveObjects;
        /// <summary>
        /// Reused by GetDamagedBeings, so its contents are replaced on each call.
        /// </summary>
        protected readonly HashSet<Being>          damagedBeings;

        protected Being attackedBeing;

        /// <summary>
        /// -1 is never a real frame, so the first Update after OnStartUse always sees a new frame.
        /// </summary>
        protected int  previousFrame = -1;
        protected bool hitTest;
        protected bool newFrame;

        protected Dictionary<sprite.OrientationType, Zones> attackZones;
        protected Dictionary<sprite.OrientationType, Zones> impactZones;

        protected Zones currentAttackZones;
        protected Zones currentImpactZones;

        /// <summary>
        /// Uses the open generic type, so every Melee instantiation shares one logger.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Melee<>));

        public Melee(T bearer) : base(bearer)
        {
            tmpInteractiveObjects = new List<InteractiveObject>();
            damagedBeings         = new HashSet<Being>();
            attackZones           = new Dictionary<sprite.OrientationType, Zones>();
            impactZones           = new Dictionary<sprite.OrientationType, Zones>();

            // Empty placeholder zones give every orientation an entry even when the texture pack
            // has no HIT zones.
            attackZones[sprite.OrientationType.LEFT]  = new Zones(bearer, new SquareZone(0, 0, 0, 0));
            attackZones[sprite.OrientationType.RIGHT] = new Zones(bearer, new SquareZone(0, 0, 0, 0));
            attackZones[sprite.OrientationType.UP]    = new Zones(bearer, new SquareZone(0, 0, 0, 0));
            attackZones[sprite.OrientationType.DOWN]  = new Zones(bearer, new SquareZone(0, 0, 0, 0));

            impactZones[sprite.OrientationType.LEFT]  = new Zones(bearer, new SquareZone(0, 0, 0, 0));
            impactZones[sprite.OrientationType.RIGHT] = new Zones(bearer, new SquareZone(0, 0, 0, 0));
            impactZones[sprite.OrientationType.UP]    = new Zones(bearer, new SquareZone(0, 0, 0, 0));
            impactZones[sprite.OrientationType.DOWN]  = new Zones(bearer, new SquareZone(0, 0, 0, 0));

            TexturePack tp = attackTexturePack;

            if (tp != null)
            {
                // HIT zones are taken out of the texture pack's orientation zone lists and handed
                // to the weapon, so they no longer stay among the sprite's own zones.
                foreach (sprite.OrientationType type in sprite.OrientationType.Values)
                {
                    Zones          zoneList = tp.OrientationZones[type];
                    List<Zone> hitZoneList = new List<Zone>();

                    foreach (Zone zone in zoneList)
                    {
                        if (zone.ZoneType == ZoneType.HIT)
                        {
                            hitZoneList.Add(zone);
                        }
                    }

                    tp.OrientationZones[type].RemoveAll(zone => hitZoneList.Contains(zone));

                    if (hitZoneList.Count > 0)
                    {
                        // Clear drops the impact placeholder only when real hit zones exist. The
                        // attack zones keep their placeholder and gain the clones.
                        impactZones[type].Clear();

                        sprite.OrientationType orientationType = type;
                        hitZoneList.ForEach(zone => attackZones[orientationType].Add(zone.Clone()));
                        hitZoneList.ForEach(zone => impactZones[orientationType].Add(zone.Clone()));
                    }
                }
            }

            // Selects the current zones so the reach and damage tests have non-null zones before
            // any orientation change.
            SetCurrentOrientation(bearer.CurrentOrientation);
        }

        public override bool OnUse()
        {
            Logger.Debug("Using this weapon for attack ({0}-{1})", bearer.Id, GetType());
            return base.OnUse();
        }

        public override void OnStartUse()
        {
            Logger.Debug("Start using weapon ({0}-{1})", bearer.Id, GetType());
            base.OnStartUse();

            previousFrame = -1;
            newFrame      = false;

            attackedBeing = GetAttackedBeing();

            if (attackedBeing != null)
            {
                attackedBeing.IsAttacked = true;
            }
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The hit fires at most once per frame change. With frames 4, 5, 5, 5, 6 and hit frame
            // 5, OnHitFrame runs once, when 5 first appears, and runs again only if the animation
            // leaves 5 and returns to it.
            newFrame = previousFrame != bearer.CurrentFrame;

            if (newFrame)
            {
                hitTest       = false;
                previousFrame = bearer.CurrentFrame;
            }

            if (!hitTest && IsHitFrame(bearer.CurrentFrame))
            {
                hitTest = true;
                OnHitFrame();
            }

            base.Update(elapsedMilliseconds);
        }

        public override void OnHitFrame()
        {
            Logger.Debug("Hit frame for weapon ({0}-{1})", bearer.Id, GetType());

            foreach (Being damaged in GetDamagedBeings())
            {
                OnDamage(damaged, bearer.CurrentOrientation);
            }
        }
        
        public override bool OnDamage(Being damaged, sprite.OrientationType hitOrientation)
        {
            Logger.Debug("Damaging using weapon ({0}-{1})", bearer.Id, GetType());
            
            // Damage is passed as a signed life change (Claws uses -20). The callback lets
            // subclasses add effects such as knockback.
            damaged.ChangeLife(bearer, Damage, FightCallback);
            new BloodSpill(damaged, hitOrientation);
            
            return true;
        }

        public override void OnEndUse()
        {
            Logger.Debug("End attack using weapon ({0}-{1})", bearer.Id, GetType());
            base.OnEndUse();

            if (attackedBeing != null)
            {
                attackedBeing.IsAttacked = false;
            }

            attackedBeing = null;
            newFrame      = false;
        }

        /// <summary>
        /// Routed through OnEndUse so an interrupted attack also releases the target mark and
        /// restores any state that subclasses reset there.
        /// </summary>
        public override void OnBreakUse()
        {
            Logger.Debug("Break attack using weapon ({0}-{1})", bearer.Id, GetType());
            OnEndUse();
        }


        /// <summary>
        /// Only the current attacked being is considered, so the set holds at most one entry. It is
        /// empty when there is no target or the target misses the impact zones.
        /// </summary>
        public HashSet<Being> GetDamagedBeings()
        {
            damagedBeings.Clear();

            if (IsBeingDamaged(attackedBeing))
            {
                damagedBeings.Add(attackedBeing);
            }

            return damagedBeings;
        }

        public Being GetAttackedBeing()
        {
            return bearer?.TargetBeing;
        }

        public            Zones         CurrentImpactZones => currentImpactZones;
        public override   void          SetCurrentOrientation(sprite.OrientationType orientation)
        {
            currentAttackZones = attackZones[orientation];
            currentAttackZones.UpdateCoordinates();

            currentImpactZones = impactZones[orientation];
            currentImpactZones.UpdateCoordinates();
        }

        /// <summary>
        /// Zone coordinates are refreshed first so the intersection uses up-to-date positions.
        /// </summary>
        public override bool IsBeingInReach(Being being)
        {
            if (being == null)
            {
                return false;
            }

            currentAttackZones.UpdateCoordinates();
            return Zones.Intersect(currentAttackZones, 0, 0, being.Zones);
        }

        public virtual bool IsBeingDamaged(Being being)
        {
            if (being == null)
            {
                return false;
            }

            currentImpactZones.UpdateCoordinates();

            return Zones.Intersect(currentImpactZones, 0, 0, being.Zones);
        }

        public override void DrawDebug()
        {
            currentAttackZones.VisualDebug();
            currentImpactZones.VisualDebug();
        }

        public abstract FightCallback FightCallback { get; }
    }
}
