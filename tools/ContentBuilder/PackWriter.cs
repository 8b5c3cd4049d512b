using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ContentBuilder
{
    /// <summary>
    /// data/packs.xml and data/zones.xml in the field order of TexturePackContentReader and ZoneContentReader:
    /// &lt;packs&gt;&lt;pack id="" missing_vertical_textures="false"&gt;&lt;orientation name="left" offset_x="0" offset_y="0"&gt;
    /// &lt;texture name="part"&gt;zones of that frame&lt;/texture&gt;... zones of the orientation &lt;/orientation&gt;...
    /// &lt;zones&gt;&lt;texture name="part"&gt;zones&lt;/texture&gt;...
    /// A zone: &lt;zone shape="tile|square|circle" type="none|solid|collide|hit|defense" width="" height="" x="" y=""/&gt;,
    /// or shape="triangle" with ax ay bx by cx cy instead of x y.
    /// </summary>
    internal static class PackWriter
    {
        public static void WritePacks(string xmlPath, string xnbPath)
        {
            var packs = XDocument.Load(xmlPath).Root.Elements("pack").ToList();
            Xnb.Write(xnbPath, Xnb.PackReader, writer =>
            {
                writer.Write(packs.Count);
                foreach (var pack in packs)
                {
                    writer.Write(Attribute(pack, "id"));
                    writer.Write((bool?)pack.Attribute("missing_vertical_textures") ?? false);
                    var orientations = pack.Elements("orientation").ToList();

                    writer.Write(orientations.Count);
                    foreach (var orientation in orientations)
                    {
                        writer.Write(Attribute(orientation, "name"));
                        var textures = orientation.Elements("texture").ToList();
                        writer.Write(textures.Count);
                        textures.ForEach(texture => writer.Write(Attribute(texture, "name")));
                    }

                    writer.Write(orientations.Count);
                    foreach (var orientation in orientations)
                    {
                        writer.Write(Attribute(orientation, "name"));
                        var textures = orientation.Elements("texture").ToList();
                        writer.Write(textures.Count);
                        foreach (var texture in textures)
                        {
                            writer.Write(Attribute(texture, "name"));
                            WriteZones(writer, texture);
                        }
                    }

                    writer.Write(orientations.Count);
                    foreach (var orientation in orientations)
                    {
                        writer.Write(Attribute(orientation, "name"));
                        writer.Write((int?)orientation.Attribute("offset_x") ?? 0);
                        writer.Write((int?)orientation.Attribute("offset_y") ?? 0);
                    }

                    writer.Write(orientations.Count);
                    foreach (var orientation in orientations)
                    {
                        writer.Write(Attribute(orientation, "name"));
                        WriteZones(writer, orientation);
                    }
                }
            });
        }

        public static void WriteZones(string xmlPath, string xnbPath)
        {
            var textures = XDocument.Load(xmlPath).Root.Elements("texture").ToList();
            Xnb.Write(xnbPath, Xnb.ZoneReader, writer =>
            {
                writer.Write(textures.Count);
                foreach (var texture in textures)
                {
                    writer.Write(Attribute(texture, "name"));
                    WriteZones(writer, texture);
                }
            });
        }

        private static void WriteZones(BinaryWriter writer, XElement parent)
        {
            var zones = parent.Elements("zone").ToList();
            writer.Write(zones.Count);
            foreach (var zone in zones)
            {
                var shape = Attribute(zone, "shape").ToLowerInvariant();
                writer.Write(shape);
                writer.Write(Attribute(zone, "type"));
                writer.Write((int)zone.Attribute("width"));
                writer.Write((int)zone.Attribute("height"));
                var points = shape switch
                {
                    "tile" or "square" or "circle" => new[] { "x", "y" },
                    "triangle" => new[] { "ax", "ay", "bx", "by", "cx", "cy" },
                    _ => throw new InvalidDataException($"unknown zone shape '{shape}'")
                };
                foreach (var point in points)
                {
                    writer.Write((int)zone.Attribute(point));
                }
            }
        }

        private static string Attribute(XElement element, string name)
        {
            return (string)element.Attribute(name)
                ?? throw new InvalidDataException($"<{element.Name}> without {name}");
        }
    }
}
