/*
 * Base class for collision zones of one shape, storing integer position, size, center and extrema
 * that subclasses use for point, tile and zone tests. IntersectZone(Zone) picks a typed overload
 * by the other zone's runtime class. ComputeOccupiedTilesCoordinates turns the extrema into the
 * cells of a 32-unit tile grid that the zone covers, which Zones then merges for its whole group.
 */
using game.actor;
using game.common;
using game.util;
using Microsoft.Xna.Framework;

namespace game.zone
{
	public abstract class Zone
	{
		private readonly ZoneShape _zoneShape;
		
		/// <summary>
		/// Buffer reused by each tile computation; it is cleared at the start of every computation.
		/// </summary>
		private readonly ListArrayPoints _occupiedTilesCoordinates;
		
		private ZoneType _zoneType;
		
		private Zones _parentZones;

		// geometry position & size
		private int _x;
		private int _y;
		private int _width;
		private int _height;

		// center of the zone
		private int _centerX;
		private int _centerY;

		// extrema points
		private int _left;
		private int _right;
		private int _top;
		private int _bottom;

		// status
		private bool _enabled = true;

		protected Zone(ZoneShape zoneShape)
		{
			_zoneShape = zoneShape;
			_occupiedTilesCoordinates = new ListArrayPoints("zone_occupied_tiles", 64);
		}

		protected Zone(ZoneShape zoneShape, int x, int y, int width, int height) : this(zoneShape)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public abstract Zone Clone();

		public bool IntersectZone(float offsetX1, float offsetY1, Zone zone, float offsetCircleX = 0, float offsetCircleY = 0)
		{
			// A zone matching none of the three typed overloads makes the test false.
			if (zone is SquareZone squareZone)
			{
				return IntersectZone(offsetX1, offsetY1, squareZone, offsetCircleX, offsetCircleY);
			}

			if (zone is CircleZone circleZone)
			{
				return IntersectZone(offsetX1, offsetY1, circleZone, offsetCircleX, offsetCircleY);
			}
				
			if (zone is TriangleZone triangleZone)
			{
				return IntersectZone(offsetX1, offsetY1, triangleZone, offsetCircleX, offsetCircleY);
			}

			return false;
		}

		public void ComputeOccupiedTilesCoordinates(float offsetX, float offsetY)
		{
			// Left and Bottom give the first tile and Right-1 and Top-1 the last, so an edge lying
			// exactly on a tile border does not spill into the next tile. For example, Left 0 and
			// Right 64 cover tile columns 0 and 1, not 2.
			int minTileX = (int) ((_left + offsetX) / 32f);
			int minTileY = (int) ((_bottom + offsetY) / 32f);

			int maxTileX = (int) ((_right - 1 + offsetX) / 32f);
			int maxTileY = (int) ((_top - 1 + offsetY) / 32f);

			_occupiedTilesCoordinates.Clear();
			for (var x = minTileX; x <= maxTileX; x++)
			{
				// The extra y == minTileY test adds the first row of every column even when
				// maxTileY is below minTileY.
				for (var y = minTileY; y <= maxTileY || y == minTileY; y++)
				{
					_occupiedTilesCoordinates.Add(x, y);
				}
			}
		}

		public abstract void VisualDebug(int offsetX, int offsetY, bool outline, Color color);
		
		public abstract void UpdateCoordinates(float parentX, float parentY);

		/// <summary>
		/// Null when the zone has no parent set or its parent set has no actor.
		/// </summary>
		public Actor ParentActor => ParentZones?.ParentActor;

		public Zones ParentZones
		{
			set => _parentZones = value;
			get => _parentZones;
		}

		public int X
		{
			set => _x = value;
			get => _x;
		}

		public int Y
		{
			set => _y = value;
			get => _y;
		}

		public int Width
		{
			set => _width = value;
			get => _width;
		}

		public int Height
		{
			set => _height = value;
			get => _height;
		}

		public int CenterX
		{
			set => _centerX = value;
			get => _centerX;
		}

		public int CenterY
		{
			set => _centerY = value;
			get => _centerY;
		}

		public int Left
		{
			set => _left = value;
			get => _left;
		}

		public int Right
		{
			set => _right = value;
			get => _right;
		}

		public int Top
		{
			set => _top = value;
			get => _top;
		}

		public int Bottom
		{
			set => _bottom = value;
			get => _bottom;
		}

		public abstract bool ContainsPoint(float offsetZoneX, float offsetZoneY, float pointX, float pointY);

		public abstract bool IntersectTile(float offsetX, float offsetY, int tileX, int tileY);

		public abstract bool IntersectZone(float offsetX1, float offsetY1, SquareZone zone, float offsetCircleX, float offsetCircleY);

		public abstract bool IntersectZone(float offsetX1, float offsetY1, CircleZone zone, float offsetCircleX, float offsetCircleY);

		public abstract bool IntersectZone(float offsetX1, float offsetY1, TriangleZone zone, float offsetCircleX, float offsetCircleY);

		public ZoneShape ZoneShape => _zoneShape;

		public ListArrayPoints OccupiedTilesCoordinates => _occupiedTilesCoordinates;

		public ZoneType ZoneType
		{
			set => _zoneType = value;
			get => _zoneType;
		}

		public bool Enabled
		{
			set => _enabled = value;
			get => _enabled;
		}
	}
}
