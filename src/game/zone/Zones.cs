/*
 * Groups an actor's zones into one collection that positions them, tracks the tiles they cover and
 * tests collisions between groups. Every Add parents the zone, places it at the base offset plus
 * the actor's position, rebuilds the merged tile set and its bounding rectangle, and re-sorts the
 * list. IsZonesColliding first compares those tile rectangles and only then tests each zone pair
 * exactly. That is why Add and UpdateCoordinates keep the rectangle current.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using game.actor;
using game.component;
using game.logger;
using game.util;

namespace game.zone
{
	/**
	 * Set of Zone
	 */
	public class Zones : List<Zone>
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(Zones));

		private readonly ListArrayPoints _occupiedTilesCoordinates;
		/// <summary>
		/// Bounding box, in tile units, of every tile in _occupiedTilesCoordinates;
		/// IsZonesOccupiedTilesCollide reads it directly.
		/// </summary>
		private Rectangle                _occupiedTilesRectangle;

		private Actor _parentActor;
		private int _baseX;
		private int _baseY;

		/// <summary>
		/// Starts as a random number until UpdateCoordinates replaces it with one derived from
		/// position and zone geometry.
		/// </summary>
		private int _hash = RandomUtil.Random(int.MaxValue);

		/// <summary>
		/// SOLID zones get 1000 added to their Bottom, so they sort after the others: a non-solid
		/// zone at Bottom 50 scores 50 and a solid one at Bottom 10 scores 1010.
		/// </summary>
		private Comparison<Zone> zoneYSolidSorter = (zone1, zone2) =>
		{
			var zone1Value = (zone1.ZoneType == ZoneType.SOLID ? 1000 : 0) + zone1.Bottom;
			var zone2Value = (zone2.ZoneType == ZoneType.SOLID ? 1000 : 0) + zone2.Bottom;
			return zone1Value - zone2Value;
		};

		public Zones(Actor parentActor, int baseX = 0, int baseY = 0)
		{
			_baseX = baseX;
			_baseY = baseY;

			_parentActor = parentActor;
			_occupiedTilesCoordinates = new ListArrayPoints("zones_occupied_tiles", 64);
		}

		public Zones(Actor parentActor, params Zone[] zones) : this(parentActor, 0, 0)
		{
			foreach (var zone in zones)
			{
				Add(zone);
			}
		}

		public Zones(Actor parentActor, Zones zones) : this(parentActor, 0, 0)
		{
			foreach (var zone in zones)
			{
				Add(zone);
			}
		}

		public Zones(int baseX = 0, int baseY = 0) : this(null, baseX, baseY)
		{
		}

		/// <summary>
		/// The copy keeps this set's actor and base offset. Each zone is cloned and passed through
		/// Add, so the copies belong to the clone and are placed and sorted again.
		/// </summary>
		public Zones Clone()
		{
			Zones clone = new Zones(_parentActor, _baseX, _baseY);

			for (var idxZone = 0; idxZone < Count; idxZone++)
			{
				Zone zone = this[idxZone];

				if (zone != null)
				{
					clone.Add(zone.Clone());
				}
			}

			return clone;
		}

		/// <summary>
		/// Hides List.Add, so code holding the set as List&lt;Zone&gt; bypasses positioning, tile
		/// tracking and sorting. Always returns true.
		/// </summary>
		public new bool Add(Zone zone)
		{
			zone.ParentZones = this;

			float parentX = _baseX;
			float parentY = _baseY;

			if (_parentActor != null)
			{
				// With an actor, positions are the base offset plus the actor's coordinates,
				// passed through CeilPositive.
				parentX = MathUtils.CeilPositive(_baseX + _parentActor.X);
				parentY = MathUtils.CeilPositive(_baseY + _parentActor.Y);
			}

			zone.UpdateCoordinates(parentX, parentY);
			base.Add(zone);

			// compute occupied tiles coordinates
			ComputeOccupiedTilesCoordinates(0, 0);

			// sort zones for drawing order
			SortZonesForYOrdering();

			return true;
		}

		/// <summary>
		/// Calls Add for each zone, so the tiles and sort order are rebuilt after every element.
		/// </summary>
		public new bool AddRange(IEnumerable<Zone> zones)
		{
			foreach (var zone in zones)
			{
				Add(zone);
			}

			return true;
		}

		public void UpdateCoordinates()
		{
			float parentX = _baseX;
			float parentY = _baseY;

			if (_parentActor != null)
			{
				parentX = MathUtils.CeilPositive(_baseX + _parentActor.X);
				parentY = MathUtils.CeilPositive(_baseY + _parentActor.Y);
			}

			// Example: a parent at (10, 20) starts the hash at 10*919 + 20*1171 = 32610, before
			// each zone's size and center are folded in.
			var hash = (int) parentX * 919 + (int) parentY * 1171;
			for (var i = 0; i < Count; i++)
			{
				var zone = this[i];
				zone.UpdateCoordinates(parentX, parentY);
				hash += zone.Width * 13 + zone.Height * 17 + zone.CenterX * 67 + zone.CenterY * 127;
			}

			_hash = hash;

			// compute occupied tiles coordinates
			ComputeOccupiedTilesCoordinates(0, 0);
		}

		/// <summary>
		/// Merges every zone's tiles without duplicates and tracks their extremes. Tiles (2,3),
		/// (3,3) and (4,3) give Location (2,3) and Size (3,1).
		/// </summary>
		public void ComputeOccupiedTilesCoordinates(float offsetX, float offsetY)
		{
			_occupiedTilesCoordinates.Clear();
			int minTileX = int.MaxValue,
			    minTileY = int.MaxValue;
			int maxTileX = int.MinValue,
			    maxTileY = int.MinValue;
			for (var i = 0; i < Count; i++)
			{
				var zone = this[i];
				zone.ComputeOccupiedTilesCoordinates(offsetX, offsetY);

				var zoneOccupiedCoordinates = zone.OccupiedTilesCoordinates;

				for (var j = 0; j < zoneOccupiedCoordinates.Count; j++)
				{
					zoneOccupiedCoordinates.Get(j, out var zx, out var zy);
					if (!_occupiedTilesCoordinates.Contains(zx, zy))
					{
						_occupiedTilesCoordinates.Add(zx, zy);

						if (zx < minTileX)
						{
							minTileX = zx;
						}

						if (zx > maxTileX)
						{
							maxTileX = zx;
						}

						if (zy < minTileY)
						{
							minTileY = zy;
						}

						if (zy > maxTileY)
						{
							maxTileY = zy;
						}
					}
				}
			}

			_occupiedTilesRectangle.Location = new Point(minTileX, minTileY);
			_occupiedTilesRectangle.Size = new Point(maxTileX - minTileX + 1, maxTileY - minTileY + 1);
		}

		protected void SortZonesForYOrdering()
		{
			Sort(zoneYSolidSorter);
		}

		public void VisualDebug(int offsetX = 0, int offsetY = 0)
		{
			if (Game.DrawDebug)
			{
				VisualDebug(offsetX, offsetY, true, Color.Green);
			}
		}

		public void VisualDebug(int offsetX, int offsetY, bool outline, Color color)
		{
			if (Game.DrawDebug)
			{
				VisualDebugComponent.Instance.VisualDebugZones(this, offsetX, offsetY, outline, color);
			}
		}

		public Actor ParentActor
		{
			set => _parentActor = value;
			get => _parentActor;
		}

		public ListArrayPoints OccupiedTilesCoordinates => _occupiedTilesCoordinates;

		public int BaseX
		{
			set => _baseX = value;
			get => _baseX;
		}

		public int BaseY
		{
			set => _baseY = value;
			get => _baseY;
		}

		public int Hash => _hash;

		public static bool IsZonesColliding(Zones zones1, int offsetX1, int offsetY1,
		                                    Zones zones2, int offsetX2, int offsetY2)
		{
			// Offsets are divided by 32 for the coarse tile check, truncating toward zero; the
			// exact zone-pair test only runs when the tile rectangles meet.
			return IsZonesOccupiedTilesCollide(zones1, offsetX1 / 32, offsetY1 / 32,
				zones2, offsetX2 / 32, offsetY2 / 32, true)
			       && Intersect(zones1, offsetX1, offsetY1, zones2, offsetX2, offsetY2);
		}

		public static bool IsZonesOccupiedTilesCollide(Zones zones1, int offsetTileX1, int offsetTileY1,
			Zones zones2, int offsetTileX2, int offsetTileY2, bool useRange)
		{
			// Range mode is dropped when every offset is zero, since the plain rectangles then
			// already describe both sets.
			var useOffset = offsetTileX1 != 0 || offsetTileY1 != 0 || offsetTileX2 != 0 || offsetTileY2 != 0;
			useRange &= useOffset;
			
			if (useRange)
			{
				var rect1X = zones1._occupiedTilesRectangle.X;
				var rect1Y = zones1._occupiedTilesRectangle.Y;
				var rect1W = zones1._occupiedTilesRectangle.Width;
				var rect1H = zones1._occupiedTilesRectangle.Height;
				// The rectangle is stretched to cover both its current and its offset position: X
				// 5 and Width 2 with offset -3 become X 2 and Width 5, spanning tiles 2 to 6.
				if (offsetTileX1 < 0)
				{
					rect1X += offsetTileX1;
					rect1W -= offsetTileX1;
				}
				else
				{
					rect1W += offsetTileX1;
				}

				if (offsetTileY1 < 0)
				{
					rect1Y += offsetTileY1;
					rect1H -= offsetTileY1;
				}
				else
				{
					rect1H += offsetTileY1;
				}

				var rectangle1 = new Rectangle(rect1X, rect1Y, rect1W, rect1H);

				var rect2X = zones2._occupiedTilesRectangle.X;
				var rect2Y = zones2._occupiedTilesRectangle.Y;
				var rect2W = zones2._occupiedTilesRectangle.Width;
				var rect2H = zones2._occupiedTilesRectangle.Height;
				if (offsetTileX2 < 0)
				{
					rect2X += offsetTileX2;
					rect2W -= offsetTileX2;
				}
				else
				{
					rect2W += offsetTileX2;
				}

				if (offsetTileY2 < 0)
				{
					rect2Y += offsetTileY2;
					rect2H -= offsetTileY2;
				}
				else
				{
					rect2H += offsetTileY2;
				}

				var rectangle2 = new Rectangle(rect2X, rect2Y, rect2W, rect2H);

				return rectangle1.Intersects(rectangle2);	
			}
			else if (!useOffset)
			{
				return zones1._occupiedTilesRectangle.Intersects(zones2._occupiedTilesRectangle);	
			}
			else
			{
				// Without range mode each rectangle is only moved by its offset, so the test looks
				// at the destination alone.
				var newX1 = zones1._occupiedTilesRectangle.X + offsetTileX1;
				var newY1 = zones1._occupiedTilesRectangle.Y + offsetTileY1;
				var rectangle1 = new Rectangle(new Point(newX1, newY1), zones1._occupiedTilesRectangle.Size);

				var newX2 = zones2._occupiedTilesRectangle.X + offsetTileX2;
				var newY2 = zones2._occupiedTilesRectangle.Y + offsetTileY2;
				var rectangle2 = new Rectangle(new Point(newX2, newY2), zones2._occupiedTilesRectangle.Size);

				return rectangle1.Intersects(rectangle2);
			}
		}

		/// <summary>
		/// True as soon as any zone contains the point; an empty set gives false.
		/// </summary>
		public static bool ContainsPoint(Zones zones, int offsetZonesX, int offsetZonesY, int pointX, int pointY)
		{
			for (var i = 0; i < zones.Count; i++)
			{
				var zone = zones[i];

				if (zone.ContainsPoint(offsetZonesX, offsetZonesY, pointX, pointY))
				{
					return true;
				}
			}

			return false;
		}

		public static bool Intersect(Zones zones1, float offsetX1, float offsetY1, Zones zones2, float offsetX2 = 0, float offsetY2 = 0)
		{
			if (zones1 == null || zones2 == null)
			{
				Logger.Warn("Trying to intersect a null zone");
				return false;
			}

			// Each zone of the first set is tested against each zone of the second, stopping at
			// the first hit; the offsets go through CeilSmart before every test.
			for (var i = 0; i < zones1.Count; i++)
			{
				var zone1 = zones1[i];

				for (var j = 0; j < zones2.Count; j++)
				{
					var zone2 = zones2[j];

					if (zone1.IntersectZone(
						MathUtils.CeilSmart(offsetX1), MathUtils.CeilSmart(offsetY1),
						zone2,
						MathUtils.CeilSmart(offsetX2), MathUtils.CeilSmart(offsetY2)
					))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
