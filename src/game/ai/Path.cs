/*
 * Holds a computed route as a list of node center points plus a found flag. Set appends the
 * centers in order, and DebugDrawPath draws each point as a red square joined to the previous
 * point by a blue line.
 */
using System.Collections.Generic;
using game.component;
using game.logger;
using game.util;
using Microsoft.Xna.Framework;

namespace game.ai;

public class Path : List<Point>
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Path));

    public bool PathFound;

    /// <summary>
    /// Points marked through SetNodeLocked; lookups compare by value through Contains.
    /// </summary>
    private readonly List<Point> _lockedNodes = new(1);

    public Path()
    {
    }

    /// <summary>
    /// Appends without clearing, so calling it twice concatenates the two paths.
    /// </summary>
    public Path Set(bool found, List<PathNode> nodes)
    {
        PathFound = found;
        for (var i = 0; i < nodes.Count; ++i)
        {
            var node = nodes[i];
            Add(new Point(node.CenterX, node.CenterY));
        }
        return this;
    }
    
    public void SetNodeLocked(Point node)
    {
        _lockedNodes.Add(node);
    }
    
    public bool IsNodeLocked(Point node)
    {
        return _lockedNodes.Contains(node);
    }

    public void DebugDrawPath()
    {
        var lastNode = MathUtils.PointNull;
        foreach (var pathNode in this)
        {
            if (lastNode != MathUtils.PointNull)
            {
                VisualDebugComponent.Instance.DrawLine(lastNode.X, lastNode.Y, pathNode.X, pathNode.Y, Color.Blue);
            }
            lastNode = pathNode;
            VisualDebugComponent.Instance.DrawRectSolid(
                pathNode.X - PathNode.ZoneSize, pathNode.Y - PathNode.ZoneSize, 
                pathNode.X + PathNode.ZoneSize, pathNode.Y + PathNode.ZoneSize, Color.Red);
        }
    }
}
