/*
 * Sets the Opaque flag of the object found by id from the opaque attribute, then calls the base
 * resolve whether or not the object was found.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeOpaque : InteractionAction
	{
		
		public string Id;
        public bool Opaque;

        public ActorChangeOpaque()
			: base(InteractionActionType.ACTOR_CHANGE_OPAQUE)
		{
		}

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Opaque = Opaque;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// An absent attribute makes the object non-opaque.
			Opaque = node.GetBoolAttribute("opaque", false);
		}
	}
}
