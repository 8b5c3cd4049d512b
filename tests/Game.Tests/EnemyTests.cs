using System.Collections.Generic;
using game.actor;
using game.actor.mine;
using game.actor.revil;
using game.interaction.behaviour;
using game.item;
using game.item.equip;
using game.persistence;
using game.component;
using game.fsm.behaviour;
using game.item.use;
using game.level;
using game.manager;
using game.sprite;
using game.ui;
using Xunit;

namespace Game.Tests
{
    /// <summary>The enemies' state machines in the enemies level, each against the hero.</summary>
    [Collection("game")]
    public class EnemyTests
    {
        private readonly GameFixture _game;

        public EnemyTests(GameFixture game) => _game = game;

        private T Load<T>(string id) where T : Actor
        {
            _game.LoadLevel("enemies", 3, 10);
            return _game.Run(() => (T)InteractivesComponent.Instance.GetInteractiveObject(id).Actor);
        }

        private static void Place(Hero hero, float x, float y)
        {
            hero.SetPosition(x, y, true);
            hero.Zones.UpdateCoordinates();
            SectorsManager.Instance.UpdateInteractiveZones();
        }

        private void RestoreHero() => _game.Run(() =>
        {
            var hero = InteractivesComponent.Instance.GetHero(true);
            Place(hero, 3 * 32, 10 * 32);
            hero.Health = 100;
            return 0;
        });

        [Fact]
        public void StaticMineDetectsWarnsAndExplodesOnTheHeroAndThePenDefusesIt()
        {
            var mine = Load<MineStatic>("mine_static");

            // the hero walks onto the mine from above, one pixel a frame
            var (states, health) = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero(true);
                var seen = new List<string>();
                for (var y = mine.Y + 96; y > mine.Y && !(mine.MineStateMachine.CurrentState is MineStateExploding); y--)
                {
                    Place(hero, mine.X + 2, y);
                    mine.Update(16);
                    var state = mine.MineStateMachine.CurrentState.GetType().Name;
                    if (seen.Count == 0 || seen[^1] != state) seen.Add(state);
                }
                return (seen, hero.Health);
            });
            Assert.Equal(new[] { "MineStateIdle", "MineStateDetect", "MineStateWarn", "MineStateExploding" }, states);
            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero(true).Health < health, 3000), "the blast hurts the hero");

            // back in the warning ring, facing the mine, the pen defuses it
            Assert.True(_game.WaitFor(() => mine.MineStateMachine.CurrentState is MineStateIdle || mine.MineStateMachine.CurrentState is MineStateDetect, 5000));
            var defused = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero(true);
                for (var y = mine.Y + 40; y > mine.Y && !(mine.MineStateMachine.CurrentState is MineStateWarn); y--)
                {
                    Place(hero, mine.X + 2, y);
                    mine.Update(16);
                }
                return new Pen().ExecuteUseItemAction();
            });
            Assert.True(defused);
            Assert.True(_game.WaitFor(() => mine.IsDeactivated, 5000), "deactivated");
            RestoreHero();
        }

        [Fact]
        public void FoeSpotsTheHeroInFrontAndTracksIt()
        {
            var cabinet = Load<Cabinet>("cabinet");
            var before = _game.Run(() => cabinet.BehaviourStateMachine.CurrentState);

            _game.Run(() => { Place(InteractivesComponent.Instance.GetHero(true), cabinet.X, cabinet.Y - 48); return 0; });
            Assert.True(_game.WaitFor(() => cabinet.BehaviourStateMachine.CurrentState is BehaviourStateSpotDetected
                || cabinet.BehaviourStateMachine.CurrentState is BehaviourStateTracking, 3000), "spotted");
            Assert.True(_game.WaitFor(() => cabinet.BehaviourStateMachine.TargetBeing is Hero, 3000), "tracks the hero");
            Assert.IsNotType<BehaviourStateSpotDetected>(before);
            RestoreHero();
        }

        [Fact]
        public void RevilStabReachesTheHeroBesideHimTakesItsDamageFromHisLifeThenRevilLaughsAndIdles()
        {
            var revil = Load<Revil>("revil");
            _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero(true);
                hero.Health = 100;
                Place(hero, revil.X, revil.Y - 20);
                return 0;
            });

            bool stabbed = _game.WaitFor(() => InteractivesComponent.Instance.GetHero(true).Health <= 100 - 8, 15000);
            bool laughs = _game.WaitFor(() => revil.RevilStateMachine.CurrentState is RevilStateLaughing, 5000);
            RestoreHero();
            bool idles = _game.WaitFor(() => revil.RevilStateMachine.CurrentState is RevilStateIdle, 5000);
            Assert.True(stabbed);
            Assert.True(laughs, "the stab ends in a laugh");
            Assert.True(idles, "the laugh ends");
        }

        [Fact]
        public void ACandyUsedNearRevilIsEatenByHim()
        {
            var revil = Load<Revil>("revil");
            var (state, left) = _game.Run(() =>
            {
                var inventory = PersistenceManager.Instance.InventoryPersistenceManager;
                inventory.ChangeItem(ItemManager.CANDY, 2 - inventory.GetItemCount(ItemManager.CANDY));
                new Candy().ExecuteUseItemAction();
                return (revil.RevilStateMachine.CurrentState, inventory.GetItemCount(ItemManager.CANDY));
            });

            Assert.IsType<RevilStateEating>(state);
            Assert.Equal(1, left);
        }

        [Fact]
        public void TheAirDuctWitchStopsWhileTheHeroLightsHerAndGoesOnAfter()
        {
            var witch = Load<WitchAirduct>("witch_air");
            _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero(true);
                if (!hero.FlashlightEquipped)
                {
                    hero.ChangeEquipItem((Flashlight)PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(ItemManager.FLASHLIGHT1, 1));
                }
                Place(hero, witch.X - 64, witch.Y);
                hero.SetCurrentOrientation(OrientationType.RIGHT, true);
                return 0;
            });
            bool stopped = _game.WaitFor(() => witch.SeenByHero && witch.SpeedType == SpeedType.STOP, 5000);
            _game.Run(() => { InteractivesComponent.Instance.GetHero(true).SetCurrentOrientation(OrientationType.LEFT, true); return 0; });
            bool goesOn = _game.WaitFor(() => !witch.SeenByHero && witch.SpeedType != SpeedType.STOP, 5000);
            RestoreHero();

            Assert.True(stopped, "seen, she stops");
            Assert.True(goesOn, "unseen, she goes on");
        }
    }
}
