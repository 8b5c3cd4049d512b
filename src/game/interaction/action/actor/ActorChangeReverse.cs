/*
 * Sets the horizontal and vertical mirroring flags of the actor behind the object found by id from
 * reverse_x and reverse_y, then calls the base resolve.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeReverse : InteractionAction
	{
		
		public string Id;

        public bool ReverseX;

        public bool ReverseY;

        public ActorChangeReverse()
			: base(InteractionActionType.ACTOR_CHANGE_REVERSE)

        {
		}

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
                // Both flags are written together, so an action that names only one axis also
                // clears mirroring on the other, because absent attributes read as false.
                interactiveObject.Actor.ReverseX = ReverseX;
                interactiveObject.Actor.ReverseY = ReverseY;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
            Id = node.GetAttribute(Interaction.ID, null);
			ReverseX = node.GetBoolAttribute("reverse_x", false);
            ReverseY = node.GetBoolAttribute("reverse_y", false);
        }
	}
}
