using System.Linq;
using game.actor;
using game.actor.mimic;
using game.actor.printer;
using game.component;
using game.item;
using game.item.equip;
using game.level;
using game.light;
using game.persistence;
using game.sprite;
using game.ui;
using game.zone;
using Xunit;

namespace Game.Tests
{
    /// <summary>The mimic's state machine and the flashlight's cone, in the level that holds every enemy.</summary>
    [Collection("game")]
    public class GameplayClassTests
    {
        private readonly GameFixture _game;

        public GameplayClassTests(GameFixture game) => _game = game;

        private void LoadEnemies() => _game.LoadLevel("enemies", 3, 10);

        [Fact]
        public void AnAttackingMimicSearchesBackIntoHiding()
        {
            LoadEnemies();
            var searching = _game.Run(() =>
            {
                var machine = ((Mimic)InteractivesComponent.Instance.GetInteractiveObject("mimic").Actor).MimicStateMachine;
                machine.TriggerTransition(MimicTransitions.ATTACK);
                machine.TriggerTransition(MimicTransitions.SEARCH);
                return machine.CurrentState;
            });

            Assert.IsType<MimicStateHiddenStill>(searching);
            _game.Run(() => InteractivesComponent.Instance.GetHero(true).Health = 100);
        }

        [Fact]
        public void MimicAttacksTheHeroBelowItAndItsMacroHurtsHim()
        {
            LoadEnemies();
            _game.Run(() =>
            {
                var mimic = InteractivesComponent.Instance.GetInteractiveObject("mimic").Actor;
                InteractivesComponent.Instance.GetHero(true).SetPosition(mimic.X, mimic.Y - 8, true);
                return 0;
            });

            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero(true).Health == 80, 10000), "macro_mimic_attack hurts the hero");
            _game.Run(() => InteractivesComponent.Instance.GetHero(true).Health = 100);
        }

        [Fact]
        public void AClonedTileZoneKeepsItsType()
        {
            var zones = new Zones { new TileZone(0, 0, 32, 32) { ZoneType = ZoneType.HIT } }.Clone();
            Assert.Equal(ZoneType.HIT, zones[0].ZoneType);
        }

        [Fact]
        public void FlashlightConeTurnsWithTheHero()
        {
            LoadEnemies();
            var flashlight = _game.Run(() =>
            {
                var item = (Flashlight)PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(ItemManager.FLASHLIGHT1, 1);
                InteractivesComponent.Instance.GetHero(true).ChangeEquipItem(item);
                return item;
            });
            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero(true).Lights.OfType<FlashlightLight>().Any(), 5000));

            var (up, down, expectedUp, expectedDown) = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero(true);
                var light = hero.Lights.OfType<FlashlightLight>().Single();
                var pack = flashlight.TexturePackLibrary[string.Format(flashlight.TexturePackName, "walk")];
                hero.SetCurrentOrientation(OrientationType.UP, true);
                var upTexture = light.Texture;
                hero.SetCurrentOrientation(OrientationType.DOWN, true);
                return (upTexture, light.Texture, pack.OrientationTextures[OrientationType.UP][0], pack.OrientationTextures[OrientationType.DOWN][0]);
            });

            Assert.Same(expectedUp, up);
            Assert.Same(expectedDown, down);
            Assert.NotSame(up, down);
        }

        [Fact]
        public void PrinterGrabsTheHeroWhoComesByAndHurtsHimThenLetsHimGo()
        {
            LoadEnemies();
            int before = _game.Run(() =>
            {
                var printer = (Printer)InteractivesComponent.Instance.GetInteractiveObject("printer").Actor;
                var hero = InteractivesComponent.Instance.GetHero(true);
                hero.SetPosition(printer.X + 10, printer.Y + 20, true);
                return hero.Health;
            });

            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero(true).Health == before + PrinterGrabStateAttack.AttackDamage, 20000), "the printer's attack hurts the hero");
            Assert.True(_game.WaitFor(() => !InteractivesComponent.Instance.GetHero(true).IsAttacked, 10000), "the printer releases the hero");
            _game.Run(() => { var hero = InteractivesComponent.Instance.GetHero(true); hero.ChangeLife(hero, before - hero.Health); return 0; });
        }
    }
}
