using System;
using System.Collections.Generic;
using game.sprite;
using game.util;

namespace game.action
{
    /// <summary>
    /// An action sent to an actor: a walk in one of eight directions (y grows upwards), or an object action.
    /// Each action is a singleton, compared by reference.
    /// </summary>
    public class GameAction
    {
        public static readonly Dictionary<GameActionType, GameAction> ActionTypeMap = new Dictionary<GameActionType, GameAction>();

        public static readonly GameAction DummyAction = new GameAction(GameActionType.DUMMY);
        public static readonly GameAction ActivateObjectAction = new GameAction(GameActionType.ACTIVATE_OBJECT);
        public static readonly GameAction ActivateLongObjectAction = new GameAction(GameActionType.ACTIVATE_LONG_OBJECT);
        public static readonly GameAction NextObject1Action = new GameAction(GameActionType.NEXT_OBJECT_1);
        public static readonly GameAction PreviousObject1Action = new GameAction(GameActionType.PREVIOUS_OBJECT_1);
        public static readonly GameAction WalkUpAction = new GameAction(GameActionType.WALK_UP, 0, 1);
        public static readonly GameAction WalkDownAction = new GameAction(GameActionType.WALK_DOWN, 0, -1);
        public static readonly GameAction WalkLeftAction = new GameAction(GameActionType.WALK_LEFT, -1, 0);
        public static readonly GameAction WalkRightAction = new GameAction(GameActionType.WALK_RIGHT, 1, 0);
        public static readonly GameAction WalkUpLeftAction = new GameAction(GameActionType.WALK_UP_LEFT, -1, 1);
        public static readonly GameAction WalkUpRightAction = new GameAction(GameActionType.WALK_UP_RIGHT, 1, 1);
        public static readonly GameAction WalkDownLeftAction = new GameAction(GameActionType.WALK_DOWN_LEFT, -1, -1);
        public static readonly GameAction WalkDownRightAction = new GameAction(GameActionType.WALK_DOWN_RIGHT, 1, -1);

        // the eight walk actions, turning counter-clockwise from right
        private static readonly GameAction[] WalkActions =
        {
            WalkRightAction, WalkUpRightAction, WalkUpAction, WalkUpLeftAction,
            WalkLeftAction, WalkDownLeftAction, WalkDownAction, WalkDownRightAction
        };

        public readonly GameActionType Type;
        public readonly int XOrientation;
        public readonly int YOrientation;
        public readonly bool IsWalkAction;
        public readonly bool IsDiagonal;
        public readonly bool IsHorizontal;
        public readonly bool IsVertical;

        private GameAction(GameActionType type, int xOrientation = 0, int yOrientation = 0)
        {
            Type = type;
            XOrientation = xOrientation;
            YOrientation = yOrientation;
            IsWalkAction = xOrientation != 0 || yOrientation != 0;
            IsDiagonal = xOrientation != 0 && yOrientation != 0;
            IsHorizontal = xOrientation != 0 && yOrientation == 0;
            IsVertical = xOrientation == 0 && yOrientation != 0;
            ActionTypeMap[type] = this;
        }

        /// <summary>
        /// The walk action going towards the signs of the given differences, DummyAction when both are 0
        /// </summary>
        public static GameAction GetWalkAction(int xOrient, int yOrient)
        {
            int index = GetWalkActionIndex(xOrient, yOrient);
            return index < 0 ? DummyAction : WalkActions[index];
        }

        public static GameAction GetWalkActionFromOrientation(OrientationType orientation)
        {
            return GetWalkAction(orientation.GetXOrientation(), orientation.GetYOrientation());
        }

        public static GameAction GetRandomWalkAction()
        {
            return WalkActions[RandomUtil.Random(WalkActions.Length)];
        }

        /// <summary>
        /// A random walk action among the direction of (x, y) and its two neighbours
        /// </summary>
        public static GameAction GetRandomQuarterWalkAction(int x, int y)
        {
            return GetRandomWalkActionAround(x, y, 1);
        }

        /// <summary>
        /// A random walk action among the direction of (x, y) and its four nearest neighbours
        /// </summary>
        public static GameAction GetRandomHalfWalkAction(int x, int y)
        {
            return GetRandomWalkActionAround(x, y, 2);
        }

        private static GameAction GetRandomWalkActionAround(int x, int y, int spread)
        {
            int index = GetWalkActionIndex(x, y);
            if (index < 0)
            {
                return GetRandomWalkAction();
            }
            int shift = RandomUtil.Random(2 * spread + 1) - spread;
            return WalkActions[(index + shift + WalkActions.Length) % WalkActions.Length];
        }

        private static int GetWalkActionIndex(int x, int y)
        {
            x = Math.Sign(x);
            y = Math.Sign(y);
            for (int i = 0; i < WalkActions.Length; i++)
            {
                if (WalkActions[i].XOrientation == x && WalkActions[i].YOrientation == y)
                {
                    return i;
                }
            }
            return -1;
        }

        public override string ToString()
        {
            return Type.ToString();
        }
    }
}
