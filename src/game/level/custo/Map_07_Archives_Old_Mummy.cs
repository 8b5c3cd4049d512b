/*
 * Explodes mine01 when the "cart" actor is moving and overlaps the mine's detection zones while
 * the mine is enabled and on. With debug drawing on, the detection zone is outlined in magenta
 * whenever those conditions hold. Init must run first to fetch both actors.
 */
#nullable enable

using game.actor;
using game.actor.mine;
using game.component;
using game.logger;
using game.zone;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace game.level.custo
{
	public class Map_07_Archives_Old_Mummy : CustomMap
	{
		private MineStatic? _mine;
		private Actor? _cart;
		private readonly List<string> _ids = new List<string> { "ladder01", "ladder02", "cart01", "cart02" };

		public override void InitCustomMap()
		{
			_mine = (MineStatic)InteractivesComponent.Instance.GetInteractiveObject("mine01").Actor;
			_cart = InteractivesComponent.Instance.GetInteractiveObject("cart").Actor;
			base.InitCustomMap();
		}

		public override void Update(int elapsedMilliseconds)
		{
			if (_mine != null && _mine.Enabled && _mine.On && _cart!.MoveVectors.Count > 0)
			{
				if (Game.DrawDebug)
				{
					_mine.ZonesDetect.VisualDebug(0, 0, true, Color.Magenta);
				}

				if (Zones.IsZonesColliding(_cart.Zones, 0, 0, _mine.ZonesDetect, 0, 0))
				{
					_mine.ForceExplode();
				}
			}
			base.Update(elapsedMilliseconds);
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_07_Archives_Old_Library));
	}
}
