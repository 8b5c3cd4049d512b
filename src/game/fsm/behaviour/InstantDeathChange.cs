/*
 * Switches a fighting being straight to its dead look when the DIE transition fires. The callback
 * freezes the being on its last dead frame and moves its sprite into a ground details grid.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.tile;

namespace game.fsm.behaviour
{
	public class InstantDeathChange : Change
	{
		internal readonly FightingBeing being;

		public InstantDeathChange(FightingBeing being) : base(being.BehaviourStateMachine, BehaviourTransitions.DIE, null, null, null)
		{
			this.being = being;

			initialTransitionCallback = new InnerInitialTransitionCallback(this);
		}
	}

	internal class InnerInitialTransitionCallback : ChangeCallback
	{
		private InstantDeathChange _change;

		public InnerInitialTransitionCallback(InstantDeathChange change)
		{
			_change = change;
		}

		public override void OnSuccess()
		{
			base.OnSuccess();

			FightingBeing being = _change.being;

			being.SetTexturePack(being.DeadTexturePack);
			being.Animate = false;
			being.SetToLastFrame();
			being.UpdateTexture();

			TileLayerComponent.Instance.RemoveSprite(being);
			TileGrid tileGrid = null;
			if (being.ParentLayer != null && being.ParentLayer.GroundDetailsGrid != null)
			{
				tileGrid = being.ParentLayer.GroundDetailsGrid;
			}

			// Falls back to the first tile layer's grid when the being's own layer has none.
			if (tileGrid == null && TileLayerComponent.Instance.TileLayers.Count > 0 && TileLayerComponent.Instance.TileLayers[0] != null)
			{
				tileGrid = TileLayerComponent.Instance.TileLayers[0].GroundDetailsGrid;
			}

			// With no grid found, the sprite stays removed from the tile layers and is not added
			// back.
			if (tileGrid != null)
			{
				TileLayerComponent.Instance.AddSprite(tileGrid, being);
			}
		}
	}
}
