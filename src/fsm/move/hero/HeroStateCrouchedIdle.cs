/*
 * Crouched idle state drawn with the crawling idle textures; a pending walk action switches it to
 * crouched moving, otherwise it just applies move vectors.
 */
using game.sprite;
using game.texture;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;

namespace game.fsm.move.hero;

public class HeroStateCrouchedIdle : HeroStateCrouched
{
    public HeroStateCrouchedIdle(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override TexturePack TexturePack => Parent.CrawlingIdleTexturePack;

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        // cf. ActorWalkActionBroadcaster
        if (Parent.NextWalkAction != null)
        {
            // WALK to crouched moving
            if (StateMachine.TriggerTransition(ActorTransitions.MOVE))
            {
                // Runs the new state's update in the same tick, so the walk action is consumed
                // without waiting a frame.
                StateMachine.CurrentState.OnUpdate(elapsedMilliseconds);
            }
        }
        else
        {
            HandleMoveVectors(elapsedMilliseconds);
        }

        return base.OnUpdate(elapsedMilliseconds);
    }
}
