/*
 * Stores the state string from XML on the object found by id, then calls the base resolve whether
 * or not the object was found.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeState : InteractionAction
	{
		public string Id;
		
		public string State;
		
		public ActorChangeState()
			: base(InteractionActionType.ACTOR_CHANGE_STATE)
		{
		}
		
		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.State = State;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// A missing state attribute leaves State null, and Resolve writes it as-is.
			State = node.GetAttribute("state", null);
		}
	}
}
