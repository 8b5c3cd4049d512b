/*
 * Sets the tint color of the actor behind the object found by id to the color attribute parsed at
 * import, then calls the base resolve even if no object matched.
 */
using game.interactive;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.interaction.action.actor
{
    public class ActorChangeColor : InteractionAction
	{
		
		public string Id;
		
		public Color Color;

        public ActorChangeColor()
			: base(InteractionActionType.ACTOR_CHANGE_COLOR)
		{
		}

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				Color color = Color;
				interactiveObject.Actor.Color = color;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// A missing color attribute yields default(Color), with all four channels zero
			// (transparent black), and that value is applied as-is.
			Color = node.GetColorAttribute("color", default(Color));
		}
	}
}
