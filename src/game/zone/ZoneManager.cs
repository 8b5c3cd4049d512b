/*
 * Keeps the shared table of template zones per texture and copies them onto actors. LoadContent
 * replaces the table with the compiled zones asset. CloneZones then looks up a texture and adds a
 * fresh copy of each template zone to a target set, so targets get new Zone instances rather than
 * the table's. ParseZone builds a single zone from an XML node instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using game.actor;
using game.common;
using game.logger;
using game.texture;
using game.xml;

namespace game.zone
{
	public class ZoneManager
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(ZoneManager));

		public static readonly string DescriptorPath = "{0}/data/zones.xml";

		/// <summary>
		/// Attribute and element names for zone XML; ParseZone reads the shape, type, x, y, width
		/// and height ones.
		/// </summary>
		public static readonly string ASSET   = "asset";
		public static readonly string ATLAS   = "atlas";
		public static readonly string TEXTURE = "texture";
		public static readonly string ZONES   = "zones";
		public static readonly string ZONE    = "zone";

		public static readonly string SHAPE  = "shape";
		public static readonly string TYPE   = "type";
		public static readonly string ID     = "id";
		public static readonly string X      = "x";
		public static readonly string Y      = "y";
		public static readonly string WIDTH  = "width";
		public static readonly string HEIGHT = "height";

		/// <summary>
		/// The manager is created on first access to Instance, and Lazy makes that first creation
		/// thread-safe.
		/// </summary>
		private static readonly Lazy<ZoneManager> Lazy = new Lazy<ZoneManager>(() => new ZoneManager());
		public static ZoneManager Instance => Lazy.Value;

		
		private Dictionary<Texture, Zones> _zones;
		public Dictionary<Texture, Zones> Zones => _zones;

		private ZoneManager()
		{
			_zones = new Dictionary<Texture, Zones>();
		}

		public void LoadContent(ContentManager contentManager)
		{
			Logger.Info("Loading zones content...");
			
			// Loads a dictionary of the type ZoneContentReader produces; the earlier table is
			// dropped, not merged.
			_zones = contentManager.Load<Dictionary<Texture, Zones>>($"{SettingsGlobal.ContentDirectory}/data/zones");

			Logger.Info("Loading zones content done");
		}

		public void CloneZones(Actor actor)
		{
			CloneZones(actor, actor.Texture);
		}
		
		public void CloneZones(Actor actor, Texture texture)
		{
			CloneZones(actor.Zones, texture);
		}

		public void CloneZones(Zones zonesToFill, Texture texture)
		{
			if (texture != null)
			{
				// A texture without an entry leaves zones null, and nothing is added.
				_zones.TryGetValue(texture, out var zones);

				if (zonesToFill != null && zones != null)
				{
					foreach (var zone in zones)
					{
						Zone newZone = null;
						// Type tests run in order and the first match picks the copy constructor;
						// a zone of any other class is skipped.
						if (zone is TileZone tileZone)
						{
							newZone = new TileZone(tileZone);
						}
						

						else if (zone is SquareZone squareZone)
						{
							newZone = new SquareZone(squareZone);
						}
						

						else if (zone is CircleZone circleZone)
						{
							newZone = new CircleZone(circleZone);
						}

						else if (zone is TriangleZone triangleZone)
						{
							newZone = new TriangleZone(triangleZone);
						}

						if (newZone != null)
						{
							// Zones.Add places the copy relative to the target set's actor and
							// base offset and re-sorts that set.
							zonesToFill.Add(newZone);
						}
					}
				}
			}
		}

		public static Zone ParseZone(Xmlnode node)
		{
			Zone zone = null;

			var shape = node.GetAttribute(SHAPE, null);

			try
			{
				// A missing shape attribute makes shape null, so this line throws, and the catch
				// below returns null with a warning.
				if (Enum.TryParse(shape.ToUpperInvariant(), out ZoneShape zoneShape))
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
					zone.Width = node.GetIntAttribute(WIDTH);
					zone.Height = node.GetIntAttribute(HEIGHT);

					if (ZoneShape.TILE == zoneShape || ZoneShape.SQUARE == zoneShape || ZoneShape.CIRCLE == zoneShape)
					{
						zone.X = node.GetIntAttribute(X);
						zone.Y = node.GetIntAttribute(Y);
					}

					else if (ZoneShape.TRIANGLE == zoneShape)
					{
						// Triangles list their three vertices as semicolon-separated coordinates:
						// x="0;32;16" and y="0;0;32" give A(0,0), B(32,0) and C(16,32). Fewer than
						// three parts or a non-number throws, and the zone becomes null.
						var strParts1 = node.GetAttribute(X, null).Split(';');
						var strParts2 = node.GetAttribute(Y, null).Split(';');

						var triangleZone = (TriangleZone) zone;
						triangleZone.A = new Point(int.Parse(strParts1[0]), int.Parse(strParts2[0]));
						triangleZone.B = new Point(int.Parse(strParts1[1]), int.Parse(strParts2[1]));
						triangleZone.C = new Point(int.Parse(strParts1[2]), int.Parse(strParts2[2]));
					}

					var type = node.GetAttribute(TYPE, null);
					if (type != null)
					{
						Enum.TryParse(type.ToUpperInvariant(), out ZoneType zoneType);
						zone.ZoneType = zoneType;
					}
					else
					{
						// A missing type defaults to COLLIDE, whereas an unparseable type gets the
						// enum's default value from TryParse.
						zone.ZoneType = ZoneType.COLLIDE;
					}
				}
			}
			catch (Exception e)
			{
				zone = null;
				Logger.Warn(e, "Error while parsing zone");
			}

			return zone;
		}
	}
}
