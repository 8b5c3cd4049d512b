/*
 * Passes when the resolved object stands exactly on tile (x, y). The coordinates come from the
 * integer x and y attributes.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorPosition : Condition
	{
		public string id;
		public int x;
		public int y;

		public ActorPosition() : base(ConditionType.ACTOR_POSITION)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			// Compares tile coordinates, so both must match exactly.
			return interactiveObject != null && interactiveObject.TileX == this.x && interactiveObject.TileY == this.y;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			x = node.GetIntAttribute("x");
			y = node.GetIntAttribute("y");
		}
	}
}
