/*
 * Rewrites which facing directions can trigger the activation event of the object found by id.
 * Import reads four booleans, one per direction, each named by the lowercase text of an
 * OrientationType constant. Resolve copies them onto the object's ON_ACTIVATE event if it has one,
 * then calls the base resolve whether or not the object or the event was found.
 */
using game.expression;
using game.interaction.evnt;
using game.interaction.evnt.tile;
using game.interactive;
using game.level;
using game.sprite;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeActivate : InteractionAction
	{
		
		public string Id;
		
		public bool ActivateUp; 

		public bool ActivateDown;
		
		public bool ActivateLeft;
		
		public bool ActivateRight;
		
		public ActorChangeActivate()
			: base(InteractionActionType.ACTOR_CHANGE_ACTIVATE)
		{
		}

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				// The result is cast to OnActivate; a null result leaves the object's activation
				// directions unchanged.
				OnActivate onActivate = (OnActivate) interactiveObject.GetEventForType(TileEventType.ON_ACTIVATE);
				if (onActivate != null)
				{
					onActivate.ActivateDown = ActivateDown;
					onActivate.ActivateUp = ActivateUp;
					onActivate.ActivateLeft = ActivateLeft;
					onActivate.ActivateRight = ActivateRight;
				}
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// Each absent attribute means false, so every direction left out of the node is
			// disabled once Resolve runs.
			ActivateUp = node.GetBoolAttribute(OrientationType.UP.ToString().ToLowerInvariant(), false);
			ActivateLeft = node.GetBoolAttribute(OrientationType.LEFT.ToString().ToLowerInvariant(), false);
			ActivateRight = node.GetBoolAttribute(OrientationType.RIGHT.ToString().ToLowerInvariant(), false);
			ActivateDown = node.GetBoolAttribute(OrientationType.DOWN.ToString().ToLowerInvariant(), false);
		}
	}
}
