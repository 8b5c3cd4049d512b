/*
 * Reads a list of texture packs from a content stream. Each pack is an id, the
 * MissingVerticalTextures flag and four sections in fixed order: textures, texture pack zones,
 * offsets and zones. Every section is a count followed by entries keyed by an orientation name,
 * resolved through OrientationType.Get. Textures are looked up by name in TextureManager, so
 * atlases must be loaded first; otherwise lookups yield null with warnings.
 */
using System.Collections.Generic;
using game.logger;
using game.sprite;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace game.texture;

public class TexturePackContentReader : ContentTypeReader<List<TexturePack>>
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TexturePackContentReader));

    protected override List<TexturePack> Read(ContentReader input, List<TexturePack> existingInstance)
    {
        Logger.Info("Loading texture packs...");
        var list = new List<TexturePack>();
        var size = input.ReadInt32();
        for (var i = 0; i < size; i++)
        {
            var id = input.ReadString();
            var missingVerticalTextures = input.ReadBoolean();
            Logger.Trace("- pack {0}/{1} : {2}", i, size, id);

            // A null base name skips texture lookup and leaves frames null.
            var texturePack = new TexturePack(null, true, (int[])null);
            texturePack.Id = id;
            texturePack.MissingVerticalTextures = missingVerticalTextures;

            // Orientations absent from a section keep the constructor defaults: null texture and
            // pack-zone arrays, a {0, 0} offset and an empty Zones.
            list.Add(texturePack);

            //orientationTextures
            {
                Logger.Trace("- - orientationTextures");
                int length;
                {
                    length = input.ReadInt32();
                    for (var j = 0; j < length; j++)
                    {
                        var orientation = OrientationType.Get(input.ReadString());
                        var subLength = input.ReadInt32();
                        var textures = new Texture[subLength];
                        // Each entry is a texture name, kept in stored order.
                        for (var k = 0; k < subLength; k++)
                        {
                            textures[k] = TextureManager.Instance.GetTexture(input.ReadString());
                        }

                        texturePack.OrientationTextures[orientation] = textures;
                    }
                }
            }

            //orientationTexturesPackZones
            {
                Logger.Trace("- - orientationTexturesPackZones");
                int length;
                {
                    length = input.ReadInt32();
                    for (var j = 0; j < length; j++)
                    {
                        var orientation = OrientationType.Get(input.ReadString());
                        var subLength = input.ReadInt32();
                        var texturePackZones = new TexturePackZones[subLength];
                        for (var k = 0; k < subLength; k++)
                        {
                            var texture = TextureManager.Instance.GetTexture(input.ReadString());
                            // ZoneContentReader.Read consumes the zone data that follows each
                            // texture name in the stream, so the two reads must stay in this
                            // order.
                            var zones = ZoneContentReader.Read(input);
                            var texturePackZone = new TexturePackZones(orientation, texture);
                            // The read zones are cloned and appended to the Zones that the pack
                            // zone's constructor created.
                            texturePackZone.Zones.AddRange(zones.Clone());
                            texturePackZones[k] = texturePackZone;
                        }

                        texturePack.OrientationTexturesPackZones[orientation] = texturePackZones;
                    }
                }
            }

            //orientationOffsets
            {
                Logger.Trace("- - orientationOffsets");
                int length;
                {
                    length = input.ReadInt32();
                    for (var j = 0; j < length; j++)
                    {
                        var orientation = OrientationType.Get(input.ReadString());
                        var offsetX = input.ReadInt32();
                        var offsetY = input.ReadInt32();
                        // A fresh {x, y} array per orientation, not shared with other packs.
                        texturePack.OrientationOffsets[orientation] = new int[] { offsetX, offsetY };
                    }
                }
            }

            //orientationZones
            {
                Logger.Trace("- - orientationZones");
                int length;
                {
                    length = input.ReadInt32();
                    for (var j = 0; j < length; j++)
                    {
                        var orientation = OrientationType.Get(input.ReadString());
                        var zones = ZoneContentReader.Read(input);
                        // Replaces the default empty Zones with a clone of the one read.
                        texturePack.OrientationZones[orientation] = zones.Clone();
                    }
                }
            }
        }

        Logger.Info("Loaded {0} texture packs", list.Count);

        return list;
    }
}
