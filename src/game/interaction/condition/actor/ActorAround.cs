/*
 * Tests whether the object resolved from id lies near the activator, measured in tiles. With diag,
 * x and y bound a rectangle around the activator. Without it, only a tile in the activator's row
 * (within x) or column (within y) counts.
 */
using System;
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorAround : Condition
	{
		public string id;
		public int x;
		public int y;
		public bool diag;

		public ActorAround() : base(ConditionType.ACTOR_IS_AROUND)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);

			bool result = false;
			if (interactiveObject != null && activator != null)
			{
				int activatorTileX = activator.TileX;
				int activatorTileY = activator.TileY;

				int activatedtileX = interactiveObject.TileX;
				int activatedtileY = interactiveObject.TileY;

				if (this.diag)
				{

					// Rectangle check: with x=1 and y=1, an offset of (1,1) passes.
					result = Math.Abs(activatedtileX - activatorTileX) <= this.x && Math.Abs(activatedtileY - activatorTileY) <= this.y;

				}
				else
				{
					// With x=2 and y=2, offset (2,0) passes on the row and (0,2) passes on the
					// column. Offset (1,1) fails because it is in neither the same row nor the
					// same column.
					if (Math.Abs(activatedtileX - activatorTileX) <= this.x)
					{
						result = activatedtileY == activatorTileY || (activatedtileX == activatorTileX && Math.Abs(activatedtileY - activatorTileY) <= this.y);
					}
					else if (Math.Abs(activatedtileY - activatorTileY) <= this.y)
					{
						result = activatedtileX == activatorTileX;
					}
				}
			}
			return result;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			x = node.GetIntAttribute("x");
			y = node.GetIntAttribute("y");
			diag = node.GetBoolAttribute("diag");
		}
	}
}
