using game.actor.revil;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class StateMachineTests
    {
        private readonly GameFixture _game;

        public StateMachineTests(GameFixture game) => _game = game;

        [Fact]
        public void RevilLaughsThenIdles()
        {
            var (laughing, idle) = _game.Run(() =>
            {
                var revil = new Revil("revil", 4, 4);
                revil.InitStateMachine();
                var machine = revil.RevilStateMachine;

                machine.TriggerTransition(RevilTransitions.LAUGH);
                var laughing = machine.CurrentState;
                machine.Update(1600);
                return (laughing, machine.CurrentState);
            });

            Assert.IsType<RevilStateLaughing>(laughing);
            Assert.IsType<RevilStateIdle>(idle);
        }
    }
}
