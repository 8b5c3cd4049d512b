using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game.actor;
using game.component;
using game.fsm.core;
using game.fx;
using game.input;
using game.interaction;
using game.interaction.action;
using game.interaction.action.advanced;
using game.interaction.action.behaviour;
using game.interaction.action.effect;
using game.interaction.action.general;
using game.interaction.action.item;
using game.interaction.condition;
using game.interaction.condition.advanced;
using game.interaction.condition.item;
using game.interaction.evnt.tile;
using game.level;
using game.light;
using game.persistence;
using game.ui;
using game.video;
using game.xml;
using Microsoft.Xna.Framework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The scripting level as LevelParser builds it, run inside the game.</summary>
    [Collection("game")]
    public class ScriptingLevelTests
    {
        private readonly GameFixture _game;

        public ScriptingLevelTests(GameFixture game) => _game = game;

        private static IVariablePersistenceManager Variables => PersistenceManager.Instance.VariablePersistenceManager;

        private sealed class Record : InteractionAction
        {
            public int Count;
            public Record() : base(InteractionActionType.OUTPUT_LOG) { }
            public override void Resolve(Actor activator, Actor activated) => Count++;
        }

        private static T Parse<T>(string type, params (string Name, string Value)[] attributes) where T : Interaction
        {
            var node = new Xmlnode { Name = "action" };
            node.Attributes["type"] = type;
            foreach (var (name, value) in attributes) node.Attributes[name] = value;
            var interaction = (Interaction)InteractionAction.GetAction(type) ?? Condition.GetCondition(type);
            interaction.ImportData(node);
            return (T)interaction;
        }

        // the level loaded and its stages played to their end (the loop's three turns)
        private void Load()
        {
            _game.LoadLevel("scripting", 8, 5, () =>
            {
                Variables.SetVariable("scripting_loops", "0");
                CutsceneComponent.Instance.WatchedVideos.RemoveAll(id => id == "Tape_03" || id == "cutscene_01");
            });
            Assert.True(_game.WaitFor(() => Variables.IsVarHasValue("scripting_loops", "3"), 30000), "the stages end");
            _game.Run(() => { UiComponent.Instance.UnfreezeGame(); return 0; });
        }

        [Fact]
        public void AColourChangeStartsEndsAndLeavesItsActorAsAskedAndABlinkingLightNeedsNoLoopCount()
        {
            Load();
            // the crate's colour, set by the actor stage, is 255-120-120-255: its channels reach transparent at different steps
            var started = false;
            var (effect, effects) = _game.Run(() =>
            {
                var crate = InteractivesComponent.Instance.GetInteractiveObject("crate").Actor;
                var fx = new ColorChangingActorFx(crate) { Color1 = crate.Color, Color2 = Color.Transparent, Speed = 8f, Fps = 24, Loop = 1, Smooth = true,
                    On = true, RemoveOnLoopEnd = true, OnLoopStartCallback = () => started = true };
                fx.Init();
                crate.Fxs.Add(fx);
                return (fx, crate.Fxs);
            });
            Assert.True(_game.WaitFor(() => !effects.Contains(effect), 10000), "the effect reaches its colour and leaves the crate");
            Assert.True(started, "the effect's start is called");

            var node = new Xmlnode { Name = "light_fx" };
            node.Attributes["type"] = "blink";
            node.Attributes["fps"] = "10";
            node.Attributes["blinks"] = "1-0";
            var blink = (BlinkingLightFx)LightFx.GetLightFx(LightFxType.BLINK, null);
            blink.ImportAttributes(node);
            Assert.Equal(0, blink.Loop);
        }

        [Fact]
        public void StagesLeaveEveryConditionGroupOfTheLeverTrueWatchTheExtrasVideosBlockTheUiAndSwitchTheEffectsOn()
        {
            Load();
            var groups = _game.Run(() =>
            {
                var lever = InteractivesComponent.Instance.GetInteractiveObject("lever");
                var hero = InteractivesComponent.Instance.GetHero();
                var results = new List<string>();
                lever.FindFirstChildrenInteraction(i =>
                {
                    // each part is named when its group fails
                    if (i is MultipleCondition multiple) results.Add(multiple.Id + "=" + multiple.Test(hero, lever.Actor) + (multiple.Test(hero, lever.Actor) ? ""
                        : string.Concat(multiple.ConditionComponents.OfType<Condition>().Select(c => " " + c.Type + ":" + c.Test(hero, lever.Actor)))));
                    if (i is JavaCondition java) results.Add(java.Id + "=" + java.Test(hero, lever.Actor));
                    return false;
                });
                return results;
            });
            Assert.True(new[] { "actor_checks=True", "being_checks=True", "behaviour_checks=True", "container_checks=True",
                "item_checks=True", "light_checks=True", "IS_DLC1=True" }.SequenceEqual(groups), string.Join("\n", groups));

            // the media stage unlocked a tape and watched a cutscene of the extras lists
            Assert.Equal(2, _game.Run(() => CutsceneComponent.Instance.WatchedVideos.Intersect(new[] { "Tape_03", "cutscene_01" }).Count()));

            // the flow stage's blocks of the UI, then the effects stage's chromatic, heat and water, each resolved in turn
            bool Resolve(Predicate<Interaction> action) => _game.Run(() =>
            {
                ((InteractionAction)LevelComponent.Instance.CurrentMap.MapEvents.FindFirstChildrenInteraction(action)).Resolve(null, null);
                return InputComponent.Instance.HandleActionUi;
            });
            Assert.False(Resolve(i => i is BlockUi { Value: false }), "the UI is blocked");
            Assert.True(Resolve(i => i is BlockUi { Value: true }), "the UI is given back");
            var shown = new Predicate<Interaction>[] { i => i is GlitchChromatic { Value: true }, i => i is Heat { Value: true }, i => i is Water { Value: true } }
                .Select(on => { Resolve(on); return _game.Run(() => typeof(SceneComponent).GetField("_effect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SceneComponent.Instance).ToString()); });
            Assert.Equal(new[] { "Chromatic", "Heat", "Water" }, shown);
            Resolve(i => i is Water { Value: false });
        }

        [Fact]
        public void TheGroupOfTheLeverIsEnabledByItsIdAndItemUseUsesThePenItNames()
        {
            Load();
            var (disabled, enabled, ran, used) = _game.Run(() =>
            {
                var group = InteractivesComponent.Instance.Groups.First(g => g.Id == "second_visit");
                var wasEnabled = group.Enabled;
                ((InteractionAction)InteractivesComponent.Instance.GetInteractiveObject("lever").FindFirstChildrenInteraction(i => i is GroupChangeEnabled)).Resolve(null, null);
                var (inGroup, penUsed) = (new Record(), new Record());
                group.AddInteraction(inGroup);
                group.Resolve(null, null);

                // the map's on_item_use event runs with the pen a few frames after item_use
                var events = LevelComponent.Instance.CurrentMap.MapEvents;
                ((ItemUsed)events.FindFirstChildrenInteraction(i => i is ItemUsed)).AddInteraction(penUsed);
                ((InteractionAction)events.FindFirstChildrenInteraction(i => i is ItemUse)).Resolve(null, null);
                return (!wasEnabled, group.Enabled, inGroup.Count, penUsed);
            });
            Assert.True(disabled && enabled, "second_visit is off until enabled");
            Assert.Equal(1, ran);
            Assert.True(_game.WaitFor(() => used.Count == 1, 3000), "the pen is used");
        }

        [Fact]
        public void GotoLabelsAndLocalAndGlobalMacrosResolve()
        {
            Load();
            var (labels, viaGoto, viaMacros) = _game.Run(() =>
            {
                var labelIds = InteractivesComponent.Instance.GotoLabels.Select(l => l.Id).ToList();
                var label = Parse<LabelAction>("advanced_goto_label_action", ("id", "test_label"));
                var reached = new Record();
                label.AddInteraction(reached);
                InteractivesComponent.Instance.GotoLabels.Add(label);
                Parse<GotoAction>("advanced_goto_action", ("id", "test_label")).Resolve(null, null);
                InteractivesComponent.Instance.GotoLabels.Remove(label);

                // the local macro calls the global one of level/global
                var global = InteractionMacro.GetMacro("global_log");
                var called = new Record();
                global.AddInteraction(called);
                Parse<MacroAction>("advanced_macro_action", ("id", "scripting_local")).Resolve(null, null);
                global.Interactions.Remove(called);
                return (labelIds, reached.Count, called.Count);
            });
            Assert.Contains("stage_actor", labels);
            Assert.Contains("stage_flow", labels);
            Assert.Equal(1, viaGoto);
            Assert.Equal(1, viaMacros);
        }

        [Fact]
        public void VariablesSetAndIncrementedAreTested()
        {
            Load();
            var results = _game.Run(() =>
            {
                Parse<InteractionAction>("general_variable_set", ("name", "test_var"), ("value", "7")).Resolve(null, null);
                var isSeven = Parse<Condition>("general_test_variable", ("name", "test_var"), ("value", "7")).Test(null, null);
                var isEight = Parse<Condition>("general_test_variable", ("name", "test_var"), ("value", "8")).Test(null, null);
                Parse<InteractionAction>("general_variable_increment", ("name", "test_var"), ("value", "2")).Resolve(null, null);
                var isNine = Parse<Condition>("general_test_variable_int", ("name", "test_var"), ("value", "9")).Test(null, null);
                var overNine = Parse<Condition>("general_test_variable_int", ("name", "test_var"), ("value", "9"), ("operator", "superior")).Test(null, null);
                return new[] { isSeven, isEight, isNine, overNine };
            });
            Assert.Equal(new[] { true, false, true, false }, results);
            Assert.True(_game.Run(() => Variables.IsVarHasValue("scripting_visits", "1")), "the start event counts the visit");
        }

        [Fact]
        public void JavaActionOfTheCustomMapResolvesItsChildren()
        {
            Load();
            var count = _game.Run(() =>
            {
                var java = (JavaAction)LevelComponent.Instance.CurrentMap.MapEvents.FindFirstChildrenInteraction(i => i is JavaAction j && j.Id == "MINES_OFF");
                var child = new Record();
                java.AddInteraction(child);
                java.Resolve(null, null);
                java.Interactions.Remove(child);
                return child.Count;
            });
            Assert.Equal(1, count);
        }

        [Fact]
        public void HeroEnteringAndLeavingTheTriggerTileFiresItsEvents()
        {
            Load();
            var (enter, leave) = _game.Run(() =>
            {
                var plate = InteractivesComponent.Instance.GetInteractiveObject("plate");
                var (e, l) = (new Record(), new Record());
                plate.GetEventForType(TileEventType.ON_ENTER).AddInteraction(e);
                plate.GetEventForType(TileEventType.ON_LEAVE).AddInteraction(l);
                var hero = InteractivesComponent.Instance.GetHero();
                hero.SetPosition(plate.Actor.X, plate.Actor.Y, true);
                return (e, l);
            });
            Assert.True(_game.WaitFor(() => enter.Count == 1, 3000), "entered");
            _game.Run(() => { var hero = InteractivesComponent.Instance.GetHero(); hero.SetPosition(hero.X, hero.Y + 64, true); return 0; });
            Assert.True(_game.WaitFor(() => leave.Count == 1, 3000), "left");
        }

        [Fact]
        public void InputWalkingStopsListeningOnceTheBehaviourChanges()
        {
            Load();
            var stillListening = _game.Run(() =>
            {
                var nurse = (Being)InteractivesComponent.Instance.GetInteractiveObject("nurse").Actor;
                Parse<InteractionAction>("behaviour_change_to_walk_input", ("id", "nurse")).Resolve(null, null);
                var input = (State)nurse.BehaviourStateMachine.CurrentState;
                Parse<InteractionAction>("behaviour_change_to_still", ("id", "nurse")).Resolve(null, null);
                return input.IsActive;
            });
            Assert.False(stillListening);
        }

        [Fact]
        public void TheBloodTheBeingStageSpillsLiesOverTheFloorOnceItsAnimationEnds()
        {
            Load();
            Assert.True(_game.Run(() =>
            {
                // grids of a higher draw order are drawn after the floor
                var layer = InteractivesComponent.Instance.GetInteractiveObject("nurse").Actor.ParentLayer;
                return layer.GroundDetailsGrid.SpriteList.OfType<BloodSpill>().Any(spill => !spill.Animate && spill.Visible)
                    && layer.GroundDetailsGrid.DrawOrder > layer.GetTileGrid("ground").DrawOrder;
            }));
        }
    }
}
