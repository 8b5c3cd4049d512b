/*
 * Sets the Enabled flag of the actor behind the object found by id to the value read from XML; the
 * base resolve follows whether or not a target was found.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeEnabled : InteractionAction
	{
		public string Id;

		public bool Enabled;
		
		public ActorChangeEnabled()
			: base(InteractionActionType.ACTOR_CHANGE_ENABLED)
		{
		}

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Actor.Enabled = Enabled;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// Without an enabled attribute the action disables the actor.
			Enabled = node.GetBoolAttribute("enabled", false);
		}
	}
}
