using System.Collections.Generic;
using game.ai;
using Xunit;

namespace Game.Tests
{
    public class PathNodeTests
    {
        [Fact]
        public void AStarListsKnowANodeByItsTile()
        {
            // AStarPathFinder tests its closed and open lists, and the end node, with Equals on fresh nodes
            var closed = new List<PathNode> { new PathNode().Set(null, 4, 3, 9, 9, 4, 3) };
            var sameTile = new PathNode().Set(null, 4, 3, 1, 1, 0, 0);

            Assert.Contains(sameTile, closed);
            Assert.Equal(closed[0].GetHashCode(), sameTile.GetHashCode());
            Assert.DoesNotContain(new PathNode().Set(null, 3, 4, 9, 9, 4, 3), closed);
        }
    }
}
