/*
 * Stops an interactive object's scripted movement by clearing every move vector on its actor.
 */
using game.actor;
using game.interactive;
using game.xml;

namespace game.interaction.action.vector
{
	public class VectorStop : InteractionAction
	{
		public string Id;
		//////////////////////////////////////////////////////////////////
		////////////////////// INSTANCE METHODS //////////////////////////
		//////////////////////////////////////////////////////////////////

		public VectorStop() : base(InteractionActionType.VECTOR_STOP)
		{
		}

		public override void Resolve(Actor activator, Actor activated)
		{
			InteractiveObject io = GetInteractiveObjectForId(Id, activator, activated);

			if (io != null)
			{
				// Clears all vectors, including those added by VectorActor and VectorDirection.
				// Base resolution runs only when the object is found.
				io.Actor.MoveVectors.Clear();
				base.Resolve(activator, activated);
			}
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
		}
	}
}
