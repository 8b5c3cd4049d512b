using System.Collections.Generic;
using game.action;
using game.sprite;
using Xunit;

namespace Game.Tests
{
    public class GameActionTests
    {
        [Fact]
        public void WalkActionFollowsTheSignsWithYGrowingUpwards()
        {
            Assert.Same(GameAction.WalkUpRightAction, GameAction.GetWalkAction(40, 3));
            Assert.Same(GameAction.WalkDownAction, GameAction.GetWalkAction(0, -7));
            Assert.Same(GameAction.DummyAction, GameAction.GetWalkAction(0, 0));
            Assert.Same(GameAction.WalkUpAction, GameAction.GetWalkActionFromOrientation(OrientationType.UP));
        }

        [Fact]
        public void QuarterAndHalfActionsStayAroundTheTargetDirection()
        {
            var quarter = new HashSet<GameAction>();
            var half = new HashSet<GameAction>();
            for (int i = 0; i < 400; i++)
            {
                quarter.Add(GameAction.GetRandomQuarterWalkAction(5, 0));
                half.Add(GameAction.GetRandomHalfWalkAction(5, 0));
            }

            Assert.Equal(new HashSet<GameAction> { GameAction.WalkRightAction, GameAction.WalkUpRightAction, GameAction.WalkDownRightAction }, quarter);
            Assert.Equal(5, half.Count);
            Assert.Superset(quarter, half);
            Assert.DoesNotContain(GameAction.WalkLeftAction, half);
        }
    }
}
