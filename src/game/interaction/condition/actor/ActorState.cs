/*
 * Compares the resolved object's State with the state attribute. A missing attribute matches only
 * an object whose State is also null.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorState : Condition
	{
		public string id;
		public string state;

		public ActorState() : base(ConditionType.ACTOR_STATE)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			
			// The object must also have an Actor attached, even though only its State is compared.
			return interactiveObject != null
				&& interactiveObject.Actor != null
				&& (this.state == null && interactiveObject.State == null 
					|| this.state != null && this.state == interactiveObject.State);
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			state = node.GetAttribute("state");
		}
	}
}
