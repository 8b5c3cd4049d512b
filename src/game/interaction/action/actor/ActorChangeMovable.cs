using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeMovability : InteractionAction
	{
		
		public string Id;
		
		/// THE MASSE (weight) of the object. Higher is the Movable and less it will be easily moved
		public MovableType MovableWeight;
		
		/// THE MOMENTEM of the object. Higher is the Movable and it will continue to move longer once moved if the movability allows it
		public MovableType MovableMomentum;

        public ActorChangeMovability()
			: base(InteractionActionType.ACTOR_CHANGE_MOVABLE)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				interactiveObject.MovableWeight = MovableWeight;
				interactiveObject.MovableMomentum = MovableMomentum;
			}
			base.Resolve(activator, activated);
		}
		
		/// <summary>
		/// State is either a "weight-momentum" pair, e.g. "MEDIUM-NONE", or a plain flag.
		/// </summary>
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			
			string state = node.GetAttribute("state", null);
			string[] states = state.Split('-');
			if(states.Length == 2)
			{
				MovableWeight = MovableType.Get(states[0]);
				MovableMomentum = MovableType.Get(states[1]);
			} 
			else
			{
				MovableWeight =  "true" == state ? MovableType.MEDIUM : MovableType.NONE;
				MovableMomentum = MovableType.NONE;
			}
		}
	}
}
