/*
 * Shared base for the swimming states. While swimming, it shifts the hero's expression sprite by
 * an offset that depends on orientation. Moves between two swimming states keep the offsets and
 * move vectors. Leaving the water clears the hero's move vectors and restores the expression's
 * default offset. Every exit sets PixelPerfect back to true.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using game.component;
using game.expression;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.logger;
using game.sprite;

namespace game.fsm.move.hero
{
    public abstract class HeroStateSwimming : BeingState
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(HeroStateSwimming));

        private readonly Dictionary<OrientationType, Point> expressionOffset;
        private OrientationType previousOrientation;
        private ExpressionType previousExpressionType;

        protected HeroStateSwimming(BeingStateMachine stateMachine) : base(stateMachine)
        {
            // Only these four orientations have entries, so CurrentOrientation must be one of them
            // or the lookup in UpdateExpression throws.
            expressionOffset = new Dictionary<OrientationType, Point>(4);
            expressionOffset[OrientationType.UP] = new Point(0, 20);
            expressionOffset[OrientationType.RIGHT] = new Point(11, 20);
            expressionOffset[OrientationType.LEFT] = new Point(-11, 20);
            expressionOffset[OrientationType.DOWN] = new Point(0, -4);
        }

        /// <summary>
        /// Hides the base Parent and casts it to Hero, which gives access to the hero's expression
        /// and swim textures.
        /// </summary>
        protected internal new game.actor.Hero Parent
        {
            get { return (game.actor.Hero) base.Parent; }
        }


        public override bool OnEntry(IState previousState)
        {
            Parent.Loop = true;

            // Coming from another swimming state, the offset has already been applied, so it is
            // not applied again on entry.
            if (!(previousState is HeroStateSwimming))
                UpdateExpression();

            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            UpdateExpression();

            return base.OnUpdate(elapsedMilliseconds);
        }

        protected void UpdateExpression()
        {
            if (previousExpressionType == null || previousExpressionType != Parent.Expression.ExpressionType)
            {
                // Applies the offset for the current orientation. It then forces a quad position
                // update and flags the sprite for a clipping update, so the shift shows at once.
                Point offset = expressionOffset[Parent.CurrentOrientation];
                Parent.Expression.DefaultOffsetX = offset.X;
                Parent.Expression.DefaultOffsetY = offset.Y;
                Parent.Expression.ForceQuadPositionUpdate();
                TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent.Expression, true);
            }
        }

        public override bool OnExit(IState nextState)
        {
            // Set on every exit, including moves to another swimming state.
            Parent.PixelPerfect = true;

            if (!(nextState is HeroStateSwimming))
            {
                // Leaving the water drops every move vector, including any swim momentum vector
                // added by the moving state.
                Parent.MoveVectors.Clear();
                previousOrientation = null;

                Parent.Expression.ResetToDefaultOffset();
                TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent.Expression, true);
            }

            return base.OnExit(nextState);
        }
    }

}
