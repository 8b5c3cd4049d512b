using System.Linq;
using game.actor;
using game.actor.spider;
using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.interaction.action.general;
using game.level;
using game.level.custo;
using game.persistence;
using game.sound;
using game.ui;
using Xunit;

namespace Game.Tests
{
    /// <summary>Each custom map runs in its level and keeps a rule of its own.</summary>
    [Collection("game")]
    public class CustomMapRuleTests
    {
        private readonly GameFixture _game;

        public CustomMapRuleTests(GameFixture game) => _game = game;

        [Fact]
        public void TheMouthPullsTheHeroWhileAttracting()
        {
            var map = _game.Load<Map_04_HHRR_Mouth>("04_HHRR_Mouth", 3, 3);
            var startY = _game.Run(() => InteractivesComponent.Instance.GetHero(true).Y);
            _game.Act(map, "MOUTH_ATTRACTION_START");
            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero(true).Y > startY + 16, 5000));
            _game.Act(map, "MOUTH_ATTRACTION_STOP");
        }

        [Fact]
        public void TheSpiderPlantsTheLibraryMines()
        {
            var map = _game.Load<Map_07_Archives_Old_Library>("07_Archives_Old_Library", 2, 3);
            _game.Act(map, "PLANT_MINES");
            Assert.Equal(2, _game.Run(() => InteractivesComponent.Instance.InteractiveObjects.Select(o => o.Actor).OfType<Spider>().Single().Mines.Count));
        }

        [Fact]
        public void TheToadSeesTheHeroAndTheManagementStartsAgain()
        {
            // loaded out of the toad's sight, where the level starts again, then brought in front of it
            var map = _game.Load<Map_10_Management>("10_Management", 2, 2);
            _game.Run(() =>
            {
                var toad = InteractivesComponent.Instance.GetInteractiveObject("toad").Actor;
                InteractivesComponent.Instance.GetHero(true).SetPosition(toad.X, toad.Y + 32, true);
                return 0;
            });
            Assert.True(_game.WaitFor(() => map.CustomEvents["ON_DETECT"].Test(), 10000), "the toad spots the hero");
            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap.CustomMap != map
                && InteractivesComponent.Instance.GetHero(true) is Hero hero && hero.TileX == 2 && hero.TileY == 2, 10000));
        }

        [Fact]
        public void TheSocketMacroNoLongerFreezesTheSecurityBossLevel()
        {
            _game.Load<Map_dlc1_03_Security_Boss>("dlc1_03_Security_Boss", 3, 3);
            Assert.Null(_game.Run(() => LevelComponent.Instance.CurrentMap.Macros.FindFirstChildrenInteraction(i => i is FreezeGameAll)));
        }

        [Fact]
        public void TheBuildingIsDamnedOnlyWhileAwakening()
        {
            _game.Run(() => { PersistenceManager.Instance.VariablePersistenceManager.SetVariable("Building", "normal"); return 0; });
            _game.Load<Map_dlc1_02_Chapman_game_Wakeup>("dlc1_02_Chapman_game_Wakeup", 3, 3);
            Assert.Equal("damned", _game.Run(() => PersistenceManager.Instance.VariablePersistenceManager.GetVarString("Building")));
            _game.Load<Map_08_Garden_River>("08_Garden_River", 3, 3);
            Assert.Equal("normal", _game.Run(() => PersistenceManager.Instance.VariablePersistenceManager.GetVarString("Building")));
            Assert.Equal(0.2f, _game.Run(() => ((SoundFx)SoundMusicComponent.Instance.GetSound("Flies noise")).MaxVolume));
        }

        [Fact]
        public void ScriptsAreMendedByTheirMaps()
        {
            _game.Load<Map_05_Office_Door_E>("05_Office_Door_E", 3, 3);
            Assert.Equal(game.interactive.InteractiveObject.SolidForObject, _game.Run(() =>
                ((ActorChangeSolid)LevelComponent.Instance.CurrentMap.Macros.FindFirstChildrenInteraction(i => i is ActorChangeSolid)).Solid));
        }
    }
}
