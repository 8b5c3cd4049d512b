/*
 * Switches named effects on or off on an actor. Here Id names the effect and actor_id selects the
 * target object, unlike the other actions, where Id is the target. Resolve runs over all of the
 * actor's effects, then calls the base resolve.
 */
using game.fx;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorFxChangeState : InteractionAction
    {
        public string Id;

        public string ActorId;

        public bool State;

        public ActorFxChangeState()
            : base(InteractionActionType.ACTOR_FX_CHANGE_STATE)
        {
        }

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
        {
            var actor = GetInteractiveObjectForId(ActorId, activator, activated);

            if (actor != null)
            {
                // Every effect whose Id matches is updated, so effects sharing an id all change
                // together.
                foreach (var actorFx in actor.Actor.Fxs)
                {
                    if (Id == actorFx.Id)
                    {
                        actorFx.On = State;
                        if (State)
                        {
                            // Init is called only when the effect is switched on, so each
                            // activation restarts it; switching off only clears On.
                            actorFx.Init();
                        }
                    }
                }
            }

            base.Resolve(activator, activated);
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Id = node.GetAttribute(Interaction.ID, null);
            ActorId = node.GetAttribute("actor_id", null);
            State = node.GetBoolAttribute("state", false);
        }
    }
}
