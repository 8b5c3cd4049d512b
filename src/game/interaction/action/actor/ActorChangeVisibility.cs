/*
 * Shows or hides the object found by id according to the visible attribute, then calls the base
 * resolve even if nothing matched.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeVisibility : InteractionAction
	{
		
		public string Id;
		
		public bool Visible;
		
		public ActorChangeVisibility()
			: base(InteractionActionType.ACTOR_CHANGE_VISIBILITY)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Visible = Visible;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// Omitting visible hides the object.
			Visible = node.GetBoolAttribute("visible", false);
		}
	}
}
