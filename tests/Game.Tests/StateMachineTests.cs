using game.actor.revil;
using game.item;
using game.persistence;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class StateMachineTests
    {
        private readonly GameFixture _game;

        public StateMachineTests(GameFixture game) => _game = game;

        [Fact]
        public void RevilLaughsAfterAStabThenEatsAGivenCandy()
        {
            var (laughing, idle, eating, candies) = _game.Run(() =>
            {
                var inventory = PersistenceManager.Instance.InventoryPersistenceManager;
                inventory.ChangeItem(ItemManager.CANDY, 2);
                var revil = new Revil("revil", 4, 4);
                revil.InitStateMachine();
                var machine = revil.RevilStateMachine;

                machine.TriggerTransition(RevilTransitions.LAUGH);
                var laughing = machine.CurrentState;
                machine.Update(1600);
                var idle = machine.CurrentState;
                machine.TriggerTransition(RevilTransitions.EAT);
                return (laughing, idle, machine.CurrentState, inventory.GetItemCount(ItemManager.CANDY));
            });

            Assert.IsType<RevilStateLaughing>(laughing);
            Assert.IsType<RevilStateIdle>(idle);
            Assert.IsType<RevilStateEating>(eating);
            Assert.Equal(1, candies);
        }
    }
}
