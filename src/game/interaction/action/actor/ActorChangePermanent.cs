/*
 * Sets the Permanent flag of the object found by id from the permanent attribute, then calls the
 * base resolve even when no object matched.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangePermanent : InteractionAction
	{
		
		public string Id;
		
		public bool Permanent;
		
		public ActorChangePermanent()
			: base(InteractionActionType.ACTOR_CHANGE_PERMANENT)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Permanent = Permanent;
			}
			base.Resolve(activator, activated);
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// Leaving the attribute out clears the flag.
			Permanent = node.GetBoolAttribute("permanent", false);
		}
	}
}
