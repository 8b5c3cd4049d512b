/*
 * Pushes one interactive object toward, or away from, another by adding an angle move vector to
 * its actor.
 */
using System;
using game.actor;
using game.interactive;
using game.physic;
using game.xml;

namespace game.interaction.action.vector
{
	public class VectorActor : InteractionAction
	{
		public string Id;
		public string TargetId;
		public bool Inverted;
		public int Duration;
		public int Speed;
		public int SlowFactor;
		//////////////////////////////////////////////////////////////////
		////////////////////// INSTANCE METHODS //////////////////////////
		//////////////////////////////////////////////////////////////////

		public VectorActor() : base(InteractionActionType.VECTOR_ACTOR)
		{
		}

		public override void Resolve(Actor activator, Actor activated)
		{
			// Both ids are resolved against the activator and activated pair. If either object is
			// missing, nothing moves and resolution stops here.
			InteractiveObject io = GetInteractiveObjectForId(Id, activator, activated);
			InteractiveObject target = GetInteractiveObjectForId(TargetId, activator, activated);

			if (io != null && target != null)
			{
				float direction;
				if (Inverted)
				{
					// Atan2 of target minus source gives the angle pointing at the target, and
					// inverted swaps the operands. Example: source at (0,0) and target at (10,0)
					// give 0; inverted gives π.
					direction = (float) Math.Atan2(io.Actor.CenterY - target.Actor.CenterY, io.Actor.CenterX - target.Actor.CenterX);
				}
				else
				{
					direction = (float) Math.Atan2(target.Actor.CenterY - io.Actor.CenterY, target.Actor.CenterX - io.Actor.CenterX);
				}

				// Speed and slow are stored in thousandths: speed 500 becomes 0.5 and slow 200
				// becomes 0.2, while slow 0 or negative gives 0.
				var moveVector = new AngleMoveVector(direction, Speed * 0.001f, Duration);
                moveVector.SlowFactor = SlowFactor > 0 ? SlowFactor / 1000f : 0;

				io.Actor.MoveVectors.Add(moveVector);
				base.Resolve(activator, activated);
			}
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			TargetId = node.GetAttribute("target", null);
			Inverted = node.GetBoolAttribute("inverted", false);
			Duration = node.GetIntAttribute("duration", 0);
			Speed = node.GetIntAttribute("speed", 0);
			SlowFactor = node.GetIntAttribute("slow", 0);
        }
	}
}
