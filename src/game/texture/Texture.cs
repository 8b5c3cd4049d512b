/*
 * Describes a named pixel rectangle inside a TextureAtlas and converts it to normalized texture
 * coordinates. Both non-empty constructors store the rectangle and then compute U0..V1 from the
 * atlas size; the two-argument form covers the whole atlas. The atlas therefore needs its Width
 * and Height set first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace game.texture;

public class Texture
{
    private const float Offset = 0f;

    public Texture()
    {
    }

    public Texture(String name, TextureAtlas textureAtlas) : this(name, textureAtlas, 0, 0, textureAtlas.Width,
        textureAtlas.Height)
    {
    }

    public Texture(String name, TextureAtlas textureAtlas, int x, int y, int width, int height) : this()
    {
        Name = name;
        TextureAtlas = textureAtlas;
        X = x;
        Y = y;
        Width = width;
        Height = height;
        ComputeUVs();
    }

    public string Name { get; set; }

    public TextureAtlas TextureAtlas { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public float U0 { get; set; }

    public float U1 { get; set; }

    public float V0 { get; set; }

    public float V1 { get; set; }

    public void ComputeUVs()
    {
        // Offset is a float, so these divisions are floating point; e.g. X 32 and Width 32 on a
        // 256-wide atlas give U0 0.125 and U1 0.25.
        U0 = (X - Offset) / TextureAtlas.Width;
        U1 = (X + Offset + Width) / TextureAtlas.Width;

        // V is flipped: V0 takes the bottom edge (Y + Height) and V1 the top edge Y.
        V0 = (Y + Offset + Height) / TextureAtlas.Height;
        V1 = (Y - Offset) / TextureAtlas.Height;
    }

    public override string ToString()
    {
        return Name;
    }
}
