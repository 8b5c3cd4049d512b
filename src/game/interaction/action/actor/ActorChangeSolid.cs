/*
 * Sets the solidity value of the object found by id through SetSolid, where the value attribute is
 * either a true/false word or a raw integer.
 */
using game.interactive;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeSolid : InteractionAction
	{
		
		public string Id;
		
		public int Solid;
		
		public ActorChangeSolid()
			: base(InteractionActionType.ACTOR_CHANGE_SOLID)
		{
		}
		
		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.SetSolid(Solid);
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// An absent value means "true"; the words true and false map to SolidTrue and
			// SolidFalse, matched case-sensitively, and anything else is parsed as a number, so
			// "3" gives 3.
			string solid = node.GetAttribute("value", "true");
			if ("true" == solid || "false" == solid) 
			{
				Solid = "true" == solid ? InteractiveObject.SolidTrue : InteractiveObject.SolidFalse;
			} 
			else 
			{
				Solid = int.Parse(solid);
			}
		}
	}
}
