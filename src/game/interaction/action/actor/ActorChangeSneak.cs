/*
 * Turns sneaking on or off for the object found by id, using the sneak attribute, which defaults
 * to false.
 */
using game.expression;
using game.interactive;
using game.level;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeSneak : InteractionAction
	{
		
		public string Id;
		
		public bool Sneak;
		
		public ActorChangeSneak()
			: base(InteractionActionType.ACTOR_CHANGE_SNEAK)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			// Only InteractiveCharacter objects can sneak; the type test also rejects a null
			// result, so other objects and unknown ids are skipped while the base resolve still
			// runs.
			if (interactiveObject is InteractiveCharacter) 
			{
                ((InteractiveCharacter)interactiveObject).Sneaking = Sneak;
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			Sneak = node.GetBoolAttribute("sneak", false);
		}
	}
}
