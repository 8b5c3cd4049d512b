/*
 * Shared base for crouched hero states that moves the hero's expression sprite so it sits over the
 * crouched body. The offset comes from a per-orientation table and is applied on entry from a
 * non-crouched state and on every update. Leaving for a non-crouched state restores the
 * expression's default offset, while moving between crouched states keeps the offset in place.
 * Every exit turns pixel-perfect mode back on.
 */
using System.Collections.Generic;
using game.actor;
using game.component;
using game.expression;
using game.fsm.core;
using game.fsm.move.being;
using game.sprite;
using game.logger;
using Microsoft.Xna.Framework;
using Logger = game.logger.Logger;

namespace game.fsm.move.hero;

public abstract class HeroStateCrouched : BeingState
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(HeroStateCrouched));

    private readonly Dictionary<OrientationType, Point> expressionOffset;

    private OrientationType previousOrientation;
    private ExpressionType previousExpressionType;

    protected internal new Hero Parent => (Hero)base.Parent;
        
    protected HeroStateCrouched(BeingStateMachine stateMachine) : base(stateMachine)
    {
        // Offsets per facing: facing RIGHT sets the expression offset to (11, 20), and facing DOWN
        // uses (0, -4).
        expressionOffset = new Dictionary<OrientationType, Point>(4)
        {
            [OrientationType.UP] = new(0, 20),
            [OrientationType.RIGHT] = new(11, 20),
            [OrientationType.LEFT] = new(-11, 20),
            [OrientationType.DOWN] = new(0, -4)
        };
    }

    public override bool OnEntry(IState previousState)
    {
        // Like OnUpdate for initial state
        if (previousState is not HeroStateCrouched)
        {
            UpdateExpression();
        }

        return base.OnEntry(previousState);
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        UpdateExpression();
        return base.OnUpdate(elapsedMilliseconds);
    }
        
    protected void UpdateExpression()
    {
        // Move expression given orientation in order to keep it above hero
        if (previousExpressionType == null || previousExpressionType != Parent.Expression.ExpressionType)
        {
            // Indexing throws if the hero faces an orientation outside these four keys.
            Point point = expressionOffset[Parent.CurrentOrientation];
            Parent.Expression.DefaultOffsetX = point.X;
            Parent.Expression.DefaultOffsetY = point.Y;
            Parent.Expression.ForceQuadPositionUpdate();
                
            // The moved expression is flagged for a tile-grid clipping recalculation.
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent.Expression, true);
        }
    }

    public override bool OnExit(IState nextState)
    {
        Parent.PixelPerfect = true;
        // Switching between crouched idle and crouched moving skips the reset, so the expression
        // stays where it is.
        if (nextState is not HeroStateCrouched)
        {
            // Reset to nonfoot orientation
            previousOrientation = null;
                
            Parent.Expression.ResetToDefaultOffset();
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent.Expression, true);
        }
        return base.OnExit(nextState);
    }
}
