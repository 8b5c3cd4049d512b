/*
 * Finds the actor resolved from actorId and reports the on state of its effect whose Id equals id.
 * Here id names the effect, not the actor.
 */
using game.actor;
using game.fx;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorFxOn : Condition
	{
		public string id;
		public string actorId;
		

		public ActorFxOn() : base(ConditionType.ACTOR_FX_ON)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.actorId, activator, activated);
			
			if (interactiveObject != null)
			{
				// Only the first matching effect counts. No match, or no resolved object, gives
				// false.
				foreach (ActorFx actorFx in interactiveObject.Actor.Fxs)
				{
					if (id == actorFx.Id)
					{
						return actorFx.On;
					}
				}
			}
			return false;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			actorId = node.GetAttribute("actor_id");
		}
	}
}
