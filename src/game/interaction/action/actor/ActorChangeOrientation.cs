/*
 * Turns the actor behind the object found by id, either to an absolute orientation name or by a
 * relative turn. Import upper-cases the orientation attribute. Resolve first tries it as an
 * absolute OrientationType and, failing that, as one of three turn constants applied to the
 * current orientation.
 */
using game.interactive;
using game.sprite;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeOrientation : InteractionAction
	{
		/// <summary>
		/// Relative turn names; they are matched only after the absolute lookup has failed.
		/// </summary>
		public const string Orientation180 = "TURN_180";
		public const string Orientation90Clockwise = "TURN_90_CLOCKWISE";
		public const string Orientation90CounterClockwise = "TURN_90_COUNTER_CLOCKWISE";
		
		public string Id;
		
		public string OrientationType;
		
		public ActorChangeOrientation()
			: base(InteractionActionType.ACTOR_CHANGE_ORIENTATION)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				game.sprite.OrientationType orientationType = null;
				// Lookup errors are swallowed so that relative names such as TURN_180 still reach
				// the switch below.
				try
				{
					orientationType = game.sprite.OrientationType.Get(OrientationType);
				}
				catch (System.Exception)
				{
				}
				if (orientationType == null) 
				{
					// Relative turns are computed from the orientation at resolve time, so firing
					// TURN_90_CLOCKWISE twice applies two successive quarter turns.
					switch (OrientationType) 
					{
						case Orientation180:
							orientationType = interactiveObject.Actor.CurrentOrientation.GetOpposedOrientation();
							break;
						case Orientation90Clockwise:
							orientationType = interactiveObject.Actor.CurrentOrientation.GetNextClockwiseOrientation();
							break;
						case Orientation90CounterClockwise:
							orientationType = interactiveObject.Actor.CurrentOrientation.GetNextCounterClockwiseOrientation();
							break;
					}
				}
				
				// A name that matches neither an orientation nor a turn constant leaves the
				// actor's orientation as it is.
				if (orientationType != null)
				{
					interactiveObject.Actor.SetCurrentOrientation(orientationType);
				}
			}
			base.Resolve(activator, activated);
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
            Id = node.GetAttribute(Interaction.ID, null);
            // Upper-casing makes the name case-insensitive against the upper-case turn constants.
            OrientationType = node.GetAttribute("orientation", null).ToUpperInvariant();
        }
	}
}
