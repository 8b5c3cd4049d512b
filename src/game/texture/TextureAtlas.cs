/*
 * Holds one atlas image with its size and a by-name table of the Texture regions cut from it.
 * Assigning a new Texture2D copies its pixel size into Width and Height, which Texture.ComputeUVs
 * divides by.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.texture;

public class TextureAtlas
{
    private Texture2D _texture;

    public TextureAtlas(string id, string name)
    {
        Id = id;
        Name = name;
        TextureParts = new Dictionary<string, Texture>();
    }

    public TextureAtlas(string id, string name, Texture2D texture2D = null) : this(id, name)
    {
        Texture = texture2D;
    }

    public string Id { get; set; }

    public string Name { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public bool Important { get; set; }

    public bool Manual { get; set; }

    public Texture2D Texture
    {
        get { return _texture; }
        set
        {
            // Assigning the current reference again returns early, including null while none is
            // set, so Width and Height stay as they were.
            if (ReferenceEquals(_texture, value))
            {
                return;
            }

            _texture = value;
            Width = _texture.Width;
            Height = _texture.Height;
        }
    }

    public Dictionary<string, Texture> TextureParts { get; set; }
}
