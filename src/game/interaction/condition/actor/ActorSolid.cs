/*
 * Checks the resolved object's Solid bit flags against a mask read from the value attribute, with
 * an optional inversion.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorSolid : Condition
	{
		public string id;
		public int solidFlags;
		private bool notSolid;

		public ActorSolid() : base(ConditionType.ACTOR_SOLID)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			
			// Every bit of solidFlags must be set in Solid, and notSolid flips that outcome. So
			// value="false" passes when those bits are not all set. An object that does not
			// resolve fails either way.
			return interactiveObject != null && ((interactiveObject.Solid & this.solidFlags) == this.solidFlags) != this.notSolid;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			// A missing value defaults to "true". Both "true" and "false" use SolidTrue as the
			// mask. Any other text is parsed as an integer mask, so "3" requires bits 1 and 2, and
			// int.Parse throws on text that is not a number.
			string value = node.GetAttribute("value", "true");
			this.notSolid = value == "false";
			if (value == "true" || value == "false")
			{
				this.solidFlags = InteractiveObject.SolidTrue;
			}
			else
			{
				this.solidFlags = int.Parse(value);
			}
		}
	}
}
