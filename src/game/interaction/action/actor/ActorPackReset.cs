/*
 * Returns an actor to its normal animation after pack-driven playback. Resolve uses the STOP
 * transition when the current state allows it; otherwise it resets to the default state and runs
 * that state's entry step by hand. It then restores the default frame delay and endless looping
 * before calling the base resolve, which is skipped for a null id or an unknown object.
 */
using game.fsm.move.actor;
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorPackReset : InteractionAction
    {
        public string Id;

        private InteractiveObject _interactiveObject;
        
        public ActorPackReset()
            : base(InteractionActionType.ACTOR_PACK_RESET)
        {
        }

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
        {
            if (Id != null)
            {
                _interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
                if (_interactiveObject != null)
                {
                    global::game.actor.Actor parentActor = _interactiveObject.Actor;
                    // The STOP transition is preferred whenever the current state accepts it; the
                    // reset path is only the fallback.
                    if (parentActor.ActorStateMachine.CurrentState.CanTriggerTransition(ActorTransitions.STOP))
                    {
                        parentActor.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
                    }
                    else
                    {
                        parentActor.ActorStateMachine.ResetToDefaultState();
                        // The entry step is run on the state after the reset, and that same state
                        // is also passed as the previous one.
                        parentActor.ActorStateMachine.CurrentState.OnEntry(_interactiveObject.Actor.ActorStateMachine.CurrentState);
                    }
                    // Restores the shared AnimateSpeed delay and sets Loop on with LoopCount -1,
                    // the same encoding ActorAnimate uses for endless looping.
                    parentActor.TimeBetweenFrame = global::game.actor.Actor.AnimateSpeed;
                    parentActor.ResetStopAnimation();
                    parentActor.Loop = true;
                    parentActor.LoopCount = -1;

                    base.Resolve(activator, activated);
                }
            }
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Id = node.GetAttribute(Interaction.ID, null);
        }
    }
}
