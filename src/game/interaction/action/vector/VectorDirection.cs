/*
 * Pushes an interactive object along a walk direction by adding a move vector built from a game
 * action type.
 */
using game.action;
using game.actor;
using game.interactive;
using game.physic;
using game.util;
using game.xml;

namespace game.interaction.action.vector
{
	public class VectorDirection : InteractionAction
	{
		public string Id;
		public GameActionType Action;
		public int Duration;
		public int Speed;
		public int SlowFactor;
		//////////////////////////////////////////////////////////////////
		////////////////////// INSTANCE METHODS //////////////////////////
		//////////////////////////////////////////////////////////////////

		public VectorDirection() : base(InteractionActionType.VECTOR_DIRECTION)
		{
		}

		public override void Resolve(Actor activator, Actor activated)
		{
			InteractiveObject io = GetInteractiveObjectForId(Id, activator, activated);

			// If the object is not found, no vector is added and base resolution does not run.
			if (io != null)
			{
				// ActionTypeMap turns the configured action into the value the move vector takes.
				// Speed 250 becomes 0.25, and slow is scaled the same way.
				var moveVector = new game.physic.WalkActionMoveVector(GameAction.ActionTypeMap[Action], Speed / 1000.0f, Duration);
				moveVector.SlowFactor = SlowFactor > 0 ? SlowFactor / 1000.0f : 0;

				io.Actor.MoveVectors.Add(moveVector);
				base.Resolve(activator, activated);
			}
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// Without a direction attribute the push goes WALK_RIGHT.
			Action = EnumUtil.ParseEnum<GameActionType>(node.GetAttribute("direction", GameActionType.WALK_RIGHT.ToString()), true);
			Duration = node.GetIntAttribute("duration", 0);
			Speed = node.GetIntAttribute("speed", 0);
			SlowFactor = node.GetIntAttribute("slow", 0);
        }
	}
}
