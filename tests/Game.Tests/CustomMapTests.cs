using System.IO;
using System.Linq;
using game.actor;
using game.component;
using game.input;
using game.interaction.action.actor;
using game.level;
using game.level.custo;
using game.persistence;
using game.sprite;
using game.ui;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>Custom maps with a rule of their own, each in its level loaded as a door loads it.</summary>
    [Collection("game")]
    public class CustomMapTests
    {
        private readonly GameFixture _game;

        public CustomMapTests(GameFixture game) => _game = game;

        [Fact]
        public void ElevatorShowsAndSelectsTheFloorOfTheVariable()
        {
            _game.Run(() => { PersistenceManager.Instance.VariablePersistenceManager.SetVariable("FLOOR", "5"); return 0; });
            var map = _game.Load<Map_elevator>("elevator", 5, 3);

            _game.Act(map, "DISPLAY_PANEL");
            var (five, zero, selected) = _game.Run(() =>
            {
                return (
                InteractivesComponent.Instance.GetInteractiveObject("number_5").Visible,
                InteractivesComponent.Instance.GetInteractiveObject("number_0").Visible,
                InteractivesComponent.Instance.InteractiveObjects.Select(i => i.Actor).OfType<ElevatorButton>().Single(b => b.Selected).Id);
            });
            Assert.True(_game.WaitFor(() => !InteractivesComponent.Instance.GetHero().Enabled, 5000), "the panel is shown");
            _game.Act(map, "HIDE_PANEL");
            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero().Enabled, 5000), "the panel is hidden");
            Assert.True(five);
            Assert.False(zero);
            Assert.Equal("button_5", selected);
        }

        [Fact]
        public void ReturnOnThePanelPressesTheFloorsButtonWithNoArrowFirst()
        {
            _game.Run(() => { PersistenceManager.Instance.VariablePersistenceManager.SetVariable("FLOOR", "5"); return 0; });
            var map = _game.Load<Map_elevator>("elevator", 5, 3);
            _game.Act(map, "DISPLAY_PANEL");
            Assert.True(_game.WaitFor(() => map.Inputable, 5000), "the panel listens");

            _game.Run(() => { map.KeyPressed(new KeyEvent { Key = Keys.Enter, Pressed = true }); return 0; });
            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap.Name == "05_Office_Bathroom" && InteractivesComponent.Instance.GetHero(true).Enabled
                && !ScreenFaderComponent.Instance.HasFadeListener(), 20000), "button_5 leads to the bathroom");
        }

        [Fact]
        public void UnderwaterAirTimerHurtsTheHeroOutOfTheAirPocketOnly()
        {
            var map = _game.Load<Map_02_Water_Hall>("02_Water_Hall", 2, 2);

            var (outOfAir, inAir) = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero();
                var before = hero.Health;
                map.Update(20001);
                var afterOutOfAir = hero.Health;
                var air = InteractivesComponent.Instance.GetInteractiveObject("air_pocket").Actor;
                hero.SetPosition(air.X + 20, air.Y + 20, true);
                hero.Zones.UpdateCoordinates();
                map.Update(30000);
                return (before - afterOutOfAir, afterOutOfAir - hero.Health);
            });
            Assert.Equal(10, outOfAir);
            Assert.Equal(0, inAir);
        }

        [Fact]
        public void InnerElevatorConditionsAnswerRopeUntilTheLadder()
        {
            var map = _game.Load<Map_00_Inner_Elevator>("00_Inner_Elevator", 8, 17);

            var (rope, ladder) = _game.Run(() => (map.CustomConditions["ON_ROPE"](null, null), map.CustomConditions["ON_LADDER"](null, null)));
            Assert.True(rope);
            Assert.False(ladder);
            // the level's ladder exit shows the hero again before the map changes
            _game.Run(() => InteractivesComponent.Instance.GetHero(true).Visible = true);
        }

        [Fact]
        public void CursedMirrorReflectsTheDevilUntilItIsReset()
        {
            var map = _game.Load<Map_05_Office_Bathroom>("05_Office_Bathroom", 4, 7);

            string Reflection() => _game.Run(() =>
            {
                map.Update(16);
                var mirror = InteractivesComponent.Instance.GetInteractiveObject("reflexion").Actor;
                var hero = InteractivesComponent.Instance.GetHero();
                return mirror.ParentGrid.SpriteList.OfType<AnimatedOrientedSprite>().Single(s => !(s is Actor)).TexturePack.Id.Replace(hero.TexturePack.Id, "hero");
            });
            Assert.StartsWith("hero_devil_", Reflection());
            _game.Act(map, "RESET_MIRROR_CURSED");
            Assert.Equal("hero", Reflection());
        }

        [Fact]
        public void ArtGalleryBringsSpaderToTheDoor()
        {
            _game.Load<Map_09_Art_Gallery>("09_Art_Gallery", 4, 64);

            var y = _game.Run(() => ((PositionAction)InteractivesComponent.Instance.GetInteractiveObject("spader_trig")
                .FindFirstChildrenInteraction(i => i is PositionAction)).Y);
            Assert.Equal(2090, y);
        }

        [Fact]
        public void SecurityBossLaysItsBloodSplatOnTheGroundDetailsFromItsFirstFrame()
        {
            _game.Load<Map_dlc1_03_Security_Boss>("dlc1_03_Security_Boss", 7, 5);

            var ground = _game.Run(() => InteractivesComponent.Instance.GetInteractiveObject("boss").Actor.ParentLayer.GroundDetailsGrid);
            Assert.True(_game.WaitFor(() => ground.SpriteList.OfType<AnimatedOrientedSprite>().Any(), 5000));
        }

        [Fact]
        public void InnerElevatorDeathOnTheRopeRunsTheRopeBranch()
        {
            _game.Load<Map_00_Inner_Elevator>("00_Inner_Elevator", 8, 17);

            var hero = _game.Run(() => InteractivesComponent.Instance.GetHero(true));
            _game.Run(() => hero.Alive = false);
            var died = _game.WaitFor(() => File.ReadAllText("logs/game.log").Contains("the hero died on the rope"), 5000);
            _game.Run(() => hero.Alive = hero.Visible = true);
            Assert.True(died);
        }

        [Fact]
        public void TheCorvoCodeReadInGameStartTakesTheElevatorDownToTheDevilsOffice()
        {
            _game.Load<Map_game_start>("game_start", 8, 12);
            var hero = _game.Run(() => InteractivesComponent.Instance.GetHero());
            _game.Run(() => { hero.ActivateObject(InteractivesComponent.Instance.GetInteractiveObject("elevator_call")); return 0; });
            Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(SubtitleDialog)), 5000), "the call panel is read");
            var code = _game.Run(() => ((SubtitleDialog)UiComponent.Instance.NextUiItem).TextBitmapText.Text).Where(char.IsDigit).ToArray();
            _game.Run(() => { ((SubtitleDialog)UiComponent.Instance.NextUiItem).HandleAction(); return 0; });

            _game.Run(() => { hero.ActivateObject(InteractivesComponent.Instance.GetInteractiveObject("door_elevator")); return 0; });
            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap.Name == "elevator" && InteractivesComponent.Instance.GetHero(true).Enabled, 20000), "the door leads to the elevator");
            var map = _game.Run(() => (Map_elevator)LevelComponent.Instance.CurrentMap.CustomMap);
            _game.Act(map, "DISPLAY_PANEL");
            Assert.True(_game.WaitFor(() => !InteractivesComponent.Instance.GetHero().Enabled, 5000), "the panel is shown");

            _game.Run(() =>
            {
                foreach (var id in new[] { "bell", "bell", "bell" }.Concat(code.Select(c => c.ToString())))
                    map.OnButtonActivated((ElevatorButton)InteractivesComponent.Instance.GetInteractiveObject("button_" + id).Actor);
                return 0;
            });
            // in the office once its fade is over: a fade listener left behind would hold back the next elevator panel
            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap.Name == "02_Water_Office" && InteractivesComponent.Instance.GetHero(true).Enabled
                && !ScreenFaderComponent.Instance.HasFadeListener(), 20000), "macro_secret_corvo");
        }
    }
}
