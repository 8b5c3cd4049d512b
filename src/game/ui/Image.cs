/*
 * Draws a texture as a single quad that can be mirrored horizontally and, when the texture has
 * several animation frames, cycles through them over time. Assigning Texture does the setup: it
 * creates or drops the quad, detects animation frames and resizes the image to the texture. Update
 * advances the frame, UpdateGeometry rebuilds the quad's size and texture coordinates, and
 * UpdatePosition only moves its vertices.
 */
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui;

public class Image : UiItem
{
    private Texture _texture;
    private Quad _imageQuad;
    private bool _reversed;

    /// <summary>
    /// Animation state is filled in by the Texture setter; frame timing uses a carried remainder so
    /// time between updates is never lost.
    /// </summary>
    private bool _animated;
    private bool _animationLoop;
    private Texture[] _animationTextures;
    private int _animationCurrentFrame, _animationFrameCount, _animationTimeBetweenFrames;
    private long _animationRemainingTime, _animationElapsedTime;

    /// <summary>
    /// A null texture gives a 0x0 image with no quad.
    /// </summary>
    public Image(string id, Texture texture, int x = 0, int y = 0, int z = 0)
        : this(id, texture, x, y, z, texture != null ? texture.Width : 0, texture != null ? texture.Height : 0)
    {
    }

    public Image(string id, Texture texture, int x, int y, int z, float zoom)
        : this(id, texture, x, y, z, texture != null ? (int)(texture.Width * zoom) : 0,
            texture != null ? (int)(texture.Height * zoom) : 0)
    {
    }

    public Image(string id, Texture texture, int x, int y, int z, int width, int height)
        : base(id, x, y, z, width, height, 1)
    {
        // The Texture setter resizes the image to the texture, so Width and Height are set after
        // it to keep the requested size; a 16x16 texture at zoom 2 ends up 32x32.
        Texture = texture;
        Width = width;
        Height = height;
        UpdateGeometry(0);
    }

    public override void Update(int elapsedMilliseconds)
    {
        if (_animated)
            UpdateFrame(elapsedMilliseconds);
        base.Update(elapsedMilliseconds);
    }

    public void UpdateFrame(int elapsedMilliseconds)
    {
        if (_animated)
        {
            // Leftover time is carried over: with 40 ms per frame, 30 ms carried and 25 ms
            // elapsed, the total is 55, 15 is kept and the frame advances by (55 - 15) / 40 = 1.
            _animationElapsedTime = elapsedMilliseconds + _animationRemainingTime;
            _animationRemainingTime = _animationElapsedTime % _animationTimeBetweenFrames;

            _animationCurrentFrame +=
                (int)(_animationElapsedTime - _animationRemainingTime) / _animationTimeBetweenFrames;
            if (_animationLoop)
            {
                // Looping wraps past the last frame; without looping the image stops on the last
                // frame and turns animation off.
                while (_animationCurrentFrame >= _animationFrameCount)
                    _animationCurrentFrame -= _animationFrameCount;
            }
            else
            {
                if (_animationCurrentFrame >= _animationFrameCount)
                {
                    _animationCurrentFrame = _animationFrameCount - 1;
                    _animated = false;
                }
            }

            Texture texture = _animationTextures[_animationCurrentFrame];
            if (texture != _texture)
                Texture = texture;
        }
    }

    public override void UpdateGeometry(int elapsedMilliseconds = 0)
    {
        // The quad list is rebuilt from scratch, so a null quad leaves the image with nothing to
        // draw.
        Quads.Clear();
        if (_imageQuad != null)
        {
            _imageQuad.Width = Width;
            _imageQuad.Height = Height;
            _imageQuad.ComputeTextureCoordinates();

            // Mirroring is applied after the texture coordinates are recomputed, so it acts on the
            // fresh coordinates.
            if (Reversed)
                _imageQuad.ReverseTextureHorizontally();

            _imageQuad.ComputeVerticesPosition();
            Quads.Add(_imageQuad);
        }

        base.UpdateGeometry(elapsedMilliseconds);
    }

    /// <summary>
    /// A move only updates the quad's origin and vertices, without recomputing its texture
    /// coordinates.
    /// </summary>
    public override void UpdatePosition(int elapsedMilliseconds)
    {
        if (_imageQuad != null)
        {
            _imageQuad.X = X;
            _imageQuad.Y = Y;
            _imageQuad.ComputeVerticesPosition();
        }

        base.UpdatePosition(elapsedMilliseconds);
    }

    public Texture Texture
    {
        get => _texture;
        set
        {
            _texture = value;
            // Every assignment resets animation; it is enabled again only when the texture name
            // has more than one animated frame, always looping at 40 ms per frame.
            _animated = false;

            if (_texture == null)
            {
                Quads.Clear();
                _imageQuad = null;
                return;
            }

            Texture[] animatedTextures = TextureManager.Instance.GetAnimatedTextures(_texture.Name);
            if (animatedTextures != null && animatedTextures.Length > 1)
            {
                _animated = true;
                _animationTextures = animatedTextures;
                _animationLoop = true;
                _animationTimeBetweenFrames = 40;
                _animationFrameCount = animatedTextures.Length;
            }

            // The quad is created once and then reused; a new quad also flags a position update so
            // its origin gets set.
            if (_imageQuad == null)
            {
                _imageQuad = new Quad(X, Y, Z, _texture);
                PositionChanged = true;
            }

            _imageQuad.Texture = _texture;
            GeometryChanged = true;

            // auto set width and height
            Width = _texture.Width;
            // Because of this, a later texture assignment drops any size given to the constructor.
            Height = _texture.Height;
        }
    }

    public bool Reversed
    {
        get => _reversed;
        set
        {
            // Setting the same value does nothing, so the geometry is not rebuilt for nothing.
            if (_reversed == value)
                return;
            _reversed = value;
            GeometryChanged = true;
        }
    }

    /// <summary>
    /// Null when no texture is set.
    /// </summary>
    public override TextureAtlas TextureAtlas => _texture?.TextureAtlas;
}
