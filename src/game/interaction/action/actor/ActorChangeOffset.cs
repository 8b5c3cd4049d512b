/*
 * Sets the drawing offset of the actor behind the object found by id to the X and Y values from
 * XML, replacing the current offset rather than adding to it, then calls the base resolve.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeOffset : InteractionAction
	{
		public string Id;
		
		public float X;
		
		public float Y;
		
		public ActorChangeOffset()
			: base(InteractionActionType.ACTOR_CHANGE_OFFSET)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Actor.OffsetX = X;
				interactiveObject.Actor.OffsetY = Y;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// A missing x or y attribute defaults to 0, resetting that axis.
			X = node.GetFloatAttribute("x", 0);
			Y = node.GetFloatAttribute("y", 0);
		}
	}
}
