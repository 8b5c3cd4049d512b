/*
 * Interaction action of type ACTOR_ADD: its import stores the node's id attribute in Id, and its
 * Resolve does nothing beyond calling the base implementation.
 */
using game.level;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorAdd : InteractionAction
	{
		public string Id;
		
		public ActorAdd()
			: base(InteractionActionType.ACTOR_ADD)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
		}
	}
}
