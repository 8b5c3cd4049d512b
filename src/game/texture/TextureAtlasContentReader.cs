/*
 * Reads a list of atlases from a content stream: a count, then for each atlas its id, name,
 * Important and Manual flags and a part count. Each part is a name, an integer rectangle and four
 * integer UVs. Parts go into the atlas's TextureParts by name, and no Texture2D is attached here.
 */
using System.Collections.Generic;
using game.logger;
using game.sprite;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace game.texture;

public class TextureAtlasContentReader : ContentTypeReader<List<TextureAtlas>>
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TextureAtlasContentReader));

    protected override List<TextureAtlas> Read(ContentReader input, List<TextureAtlas> existingInstance)
    {
        Logger.Info("Loading textures...");

        var list = new List<TextureAtlas>();
        var size = input.ReadInt32();
        for (var i = 0; i < size; i++)
        {
            var id = input.ReadString();
            var name = input.ReadString();
            var atlas = new TextureAtlas(id, name);
            atlas.Important = input.ReadBoolean();
            atlas.Manual = input.ReadBoolean();

            var textures = new Texture[input.ReadInt32()];
            Logger.Trace(" - atlas {0}({1}) containing {2} parts", atlas.Name, atlas.Id, textures.Length);
            for (var j = 0; j < textures.Length; j++)
            {
                var textureName = input.ReadString();
                var x = input.ReadInt32();
                var y = input.ReadInt32();
                var width = input.ReadInt32();
                var height = input.ReadInt32();

                // The atlas has no image yet, so its size is 0 and ComputeUVs in this constructor
                // yields non-finite values. The four reads below replace them, in U0, V0, U1, V1
                // order.
                var texture = new Texture(textureName, atlas, x, y, width, height);
                texture.U0 = input.ReadInt32();
                texture.V0 = input.ReadInt32();
                texture.U1 = input.ReadInt32();
                texture.V1 = input.ReadInt32();

                textures[j] = texture;
            }

            foreach (var texture in textures)
            {
                // A repeated part name keeps the last one read.
                atlas.TextureParts[texture.Name] = texture;
            }

            list.Add(atlas);
        }

        Logger.Info("Loaded {0} atlases", list.Count);

        return list;
    }
}
