/*
 * Reads the compiled zone table, mapping each texture to a Zones set. For each entry it reads the
 * texture name and resolves it through TextureManager.Instance, so that manager must be available.
 * It then reads the zone list in the per-zone layout that Read(ContentReader) handles.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using game.logger;
using game.texture;

namespace game.zone
{
	public class ZoneContentReader : ContentTypeReader<Dictionary<Texture, Zones>>
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(ZoneContentReader));

		protected override Dictionary<Texture, Zones> Read(ContentReader input, Dictionary<Texture, Zones> existingInstance)
		{
			Logger.Info("Loading texture zones...");

			var map = new Dictionary<Texture, Zones>();

			var count = input.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				var textureName = input.ReadString();
				Logger.Trace("- zones {0}/{1} : {2}", i, count, textureName);

				var texture = TextureManager.Instance.GetTexture(textureName);

				var zones = Read(input);

				// A texture appearing twice keeps the zones read last.
				map[texture] = zones;
			}
			
			Logger.Info("Loaded {0} texture zones", map.Count);

			return map;
		}

		/// <summary>
		/// Each zone is stored as shape name, type name, width and height. Then follows either an
		/// X/Y pair or, for triangles, three X/Y points for A, B and C.
		/// </summary>
		public static Zones Read(ContentReader input)
		{
			var zones = new Zones();

			var count = input.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				Zone zone = null;
				if (System.Enum.TryParse(input.ReadString().ToUpperInvariant(), out ZoneShape zoneShape))
				{
					if (ZoneShape.TILE == zoneShape)
					{
						zone = new TileZone();
					}

					else if (ZoneShape.SQUARE == zoneShape)
					{
						zone = new SquareZone();
					}

					else if (ZoneShape.CIRCLE == zoneShape)
					{
						zone = new CircleZone();
					}

					else if (ZoneShape.TRIANGLE == zoneShape)
					{
						zone = new TriangleZone();
					}
				}

				if (zone != null)
				{
					// An unrecognised type name leaves zoneType at the enum's default value.
					System.Enum.TryParse(input.ReadString().ToUpperInvariant(), out ZoneType zoneType);

					zone.ZoneType = zoneType;
					zone.Width = input.ReadInt32();
					zone.Height = input.ReadInt32();

					if (ZoneShape.TILE == zoneShape || ZoneShape.SQUARE == zoneShape || ZoneShape.CIRCLE == zoneShape)
					{
						zone.X = input.ReadInt32();
						zone.Y = input.ReadInt32();
					}

					else if (ZoneShape.TRIANGLE == zoneShape)
					{
						var x = input.ReadInt32();
						var y = input.ReadInt32();
						((TriangleZone) zone).A = new Point(x, y);

						x = input.ReadInt32();
						y = input.ReadInt32();
						((TriangleZone) zone).B = new Point(x, y);

						x = input.ReadInt32();
						y = input.ReadInt32();
						((TriangleZone) zone).C = new Point(x, y);
					}

					// Added through Zones.Add on a set with no actor and base 0,0, so coordinates
					// are computed against that origin.
					zones.Add(zone);
				}
			}

			return zones;
		}
	}
}
