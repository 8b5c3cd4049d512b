/*
 * Reacts to a being seen in the warn zone: the foe walks toward the spotted being's tile while the
 * watch keeps updating. It escalates with DETECT once that being is in the detect zone, and it
 * drops the machine's target when leaving for a state that is not a spot state.
 */
using Microsoft.Xna.Framework;
using game.action;
using game.actor;
using game.component;
using game.expression;
using game.fsm.core;
using game.logger;

namespace game.fsm.behaviour;

public class BehaviourStateSpotWarned : BehaviourStateSpotBase
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateSpotWarned ) );

    public BehaviourStateSpotWarned( BehaviourStateMachine parentStateMachine ) : base( parentStateMachine )
    {
    }

    public override bool OnEntry( IState previousState )
    {
        if( Game.Debug )
        {
            Parent.Expression.ExpressionType = ExpressionType.SURPRISE;
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate( Parent, true );
        }

        // Set target tile only if comming from a non spot state
        if( !IsASpotState( previousState ) && StateMachine.Watch.SpottedBeing != null )
        {
            this.SetTargetTile( StateMachine.Watch.SpottedBeing.TileX, StateMachine.Watch.SpottedBeing.TileY );
        }

        return base.OnEntry( previousState );
    }

    public override bool OnUpdate( int elapsedMilliseconds )
    {
        // The watch is updated before the walk, so the detect test below sees this update's
        // result.
        StateMachine.Watch.Update( elapsedMilliseconds );

        base.OnUpdate( elapsedMilliseconds );

        if( StateMachine.Watch.SpottedBeing != null && StateMachine.Watch.IsInDetectZone )
        {
            StateMachine.TriggerTransition( BehaviourTransitions.DETECT );
            return true;
        }

        return false;
    }

    public override bool OnExit( IState nextState )
    {
        // A move to another spot state keeps the target being.
        if( !IsASpotState( nextState ) )
        {
            StateMachine.TargetBeing = null;
        }

        return base.OnExit( nextState );
    }

    public override string Name => "Warned";
}
