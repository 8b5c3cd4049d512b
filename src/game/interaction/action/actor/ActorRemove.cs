/*
 * Removes the actor behind the object found by id, passing the activator to Remove, and then calls
 * the base resolve even if no object matched.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorRemove : InteractionAction
	{
		public string Id;

        public ActorRemove()
			: base(InteractionActionType.ACTOR_REMOVE)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				interactiveObject.Actor.Remove(activator);
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
		}
	}
}
