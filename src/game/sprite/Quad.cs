/*
 * Holds the four vertices of a textured, coloured rectangle using XNA framework vertex types.
 * Position, size, offsets, scale, texture and flip flags are stored in fields. Vertex positions
 * and texture coordinates are derived from those fields only in Init, ComputeVerticesPosition and
 * ComputeTextureCoordinates. Changing a property therefore has no effect on the vertices until the
 * matching Compute method runs again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.texture;
using Texture = game.texture.Texture;

namespace game.sprite
{
    public class Quad
    {
        /// <summary>
        /// VertexPositionColorTexture is a struct, so these fields are edited in place, while the
        /// Vertex properties below return copies.
        /// </summary>
        private VertexPositionColorTexture _vertex1;
        private VertexPositionColorTexture _vertex2;
        private VertexPositionColorTexture _vertex3;
        private VertexPositionColorTexture _vertex4;

        private float _x;
        private float _y; 
        private float _z;
        private float _width;
        private float _height;
        private Texture _texture; 
        private float _extraSize;
        private float _uvOffset;
        private float _offsetX;
        private float _offsetY;
        private float _offsetZ;
        /// <summary>
        /// Defaults to 1, so positions come out unscaled.
        /// </summary>
        private float _scale = 1;
        
        private bool _reverseX = false;
        private bool _reverseY = false;
        /// <summary>
        /// When set, vertex x and y are cut to whole numbers.
        /// </summary>
        private bool _pixelPerfect = true;

        /// <summary>
        /// Sizes the quad from the texture and tints it white.
        /// </summary>
        public Quad(float x, float y, float z, Texture texture) : this(x, y, z, texture, Color.White)
        {
            
        }
        
        /// <summary>
        /// A null texture gives a 0 by 0 quad.
        /// </summary>
        public Quad(float x, float y, float z, Texture texture, Color color) : this(x, y, z, texture != null ? texture.Width : 0, texture != null ? texture.Height : 0, texture, color)
        {
        }

        /// <summary>
        /// Left at its default, color is default(Color), which is all zeros, that is transparent
        /// black, unlike the white used by the texture constructors.
        /// </summary>
        public Quad(float x, float y, float z, float width, float height, Texture texture = null, Color color = default)
        {
            // Init is virtual, so an override in a derived class runs before that class's own
            // constructor body.
            Init(x, y, z, width, height, texture, color);
        }

        public virtual void Init(float x, float y, float z, Texture texture, Color color)
        {
            Init(x, y, z, texture != null ? texture.Width: 0, texture != null ? texture.Height : 0, texture, color);
        }

        public virtual void Init(float x, float y, float z, float width, float height, Texture texture, Color color)
        {
            _x = x;
            _y = y;
            _z = z;
            _width = width;
            _height = height;
            _texture = texture;

            // create the vertices only at creation
            InitVertices();

            // Colour is set apart from InitVertices, which computes only positions and texture
            // coordinates.
            SetVerticesColor(color);
        }

        private void InitVertices()
        {
            ComputeVerticesPosition();
            ComputeTextureCoordinates();
        }
        
        /// <summary>
        /// Each edge is the offset position pushed out by ExtraSize and then multiplied by Scale; z
        /// gets OffsetZ but is never scaled. Example: x 10.7, offset 0, ExtraSize 1, width 16 and
        /// scale 2 give a left edge of (int)19.4 = 19 and a right edge of (int)55.4 = 55.
        /// </summary>
        public void ComputeVerticesPosition()
        {
            // The int cast truncates toward zero, so -1.5 becomes -1, not -2.
            if (_pixelPerfect)
            {
                // vertices order : TL, TR, BL, BR
                _vertex1.Position = new Vector3((int)((_x + _offsetX - _extraSize) * _scale), (int)((_y + _offsetY - _extraSize) * _scale), _z + _offsetZ);
                _vertex2.Position = new Vector3((int)((_x + _offsetX + _width + _extraSize) * _scale), (int)((_y + _offsetY - _extraSize) * _scale), _z + _offsetZ);
                _vertex3.Position = new Vector3((int)((_x + _offsetX - _extraSize) * _scale), (int)((_y + _offsetY + _height + _extraSize) * _scale), _z + _offsetZ);
                _vertex4.Position = new Vector3((int)((_x + _offsetX + _width + _extraSize) * _scale), (int)((_y + _offsetY + _height + _extraSize) * _scale), _z + _offsetZ);
            }
            else
            {
                // vertices order : TL, TR, BL, BR
                _vertex1.Position = new Vector3((_x + _offsetX - _extraSize) * _scale, (_y + _offsetY - _extraSize) * _scale, _z + _offsetZ);
                _vertex2.Position = new Vector3((_x + _offsetX + _width + _extraSize) * _scale, (_y + _offsetY - _extraSize) * _scale, _z + _offsetZ);
                _vertex3.Position = new Vector3((_x + _offsetX - _extraSize) * _scale, (_y + _offsetY + _height + _extraSize) * _scale, _z + _offsetZ);
                _vertex4.Position = new Vector3((_x + _offsetX + _width + _extraSize) * _scale, (_y + _offsetY + _height + _extraSize) * _scale, _z + _offsetZ);
            }
        }
        
        /// <summary>
        /// Coordinates are normalised by the atlas size, so each texture is a sub-rectangle of its
        /// atlas.
        /// </summary>
        public void ComputeTextureCoordinates()
        {
            // vertices 1 => TL, 2 => TR, 3 => BL, 4 => BR
            float x = 0f;
            float xRight = 1f;
                
            float y = 0f;
            float yTop = 1f;
            // Without a texture, the quad maps the whole 0 to 1 range.
            if (_texture != null)
            {
                // Example: atlas width 256, X 32, Width 16 and UvOffset 0.5 give 32.5/256 and
                // 47.5/256, moving each edge half a texel inward.
                x = (_texture.X + _uvOffset) / _texture.TextureAtlas.Width;
                xRight = (_texture.X - _uvOffset + _texture.Width) / _texture.TextureAtlas.Width;

                // yTop holds the region's first row and y its far edge (Y + Height); vertices 1
                // and 2, at the smaller position y, take y, and ReverseY swaps that.
                yTop = (_texture.Y + _uvOffset) / _texture.TextureAtlas.Height;
                y = (_texture.Y - _uvOffset + _texture.Height) / _texture.TextureAtlas.Height;
            }
            // ReverseX and ReverseY decide which edge each vertex takes, and they are read only
            // here.
            _vertex1.TextureCoordinate = new Vector2(_reverseX ? xRight : x, _reverseY ? yTop : y);
            _vertex2.TextureCoordinate = new Vector2(_reverseX ? x : xRight, _reverseY ? yTop : y);
            _vertex3.TextureCoordinate = new Vector2(_reverseX ? xRight : x, _reverseY ? y : yTop);
            _vertex4.TextureCoordinate = new Vector2(_reverseX ? x : xRight, _reverseY ? y : yTop);
        }

        /// <summary>
        /// Swaps the UVs of the two top vertices and of the two bottom vertices in place. ReverseX
        /// is left untouched, so a later ComputeTextureCoordinates undoes the swap, and two calls
        /// cancel out.
        /// </summary>
        public void ReverseTextureHorizontally()
        {
            float xBackup = _vertex1.TextureCoordinate.X;
            float yBackup = _vertex1.TextureCoordinate.Y;
            
            _vertex1.TextureCoordinate.X = _vertex2.TextureCoordinate.X;
            _vertex1.TextureCoordinate.Y = _vertex2.TextureCoordinate.Y;
            
            _vertex2.TextureCoordinate.X = xBackup;
            _vertex2.TextureCoordinate.Y = yBackup;

            // keep the same for the bottom vertices
            xBackup = _vertex3.TextureCoordinate.X;
            yBackup = _vertex3.TextureCoordinate.Y;
            
            _vertex3.TextureCoordinate.X = _vertex4.TextureCoordinate.X;
            _vertex3.TextureCoordinate.Y = _vertex4.TextureCoordinate.Y;
            
            _vertex4.TextureCoordinate.X = xBackup;
            _vertex4.TextureCoordinate.Y = yBackup;
        }
        
        public void SetVerticesColor(Color color)
        {
            _vertex1.Color = color;
            _vertex2.Color = color;
            _vertex3.Color = color;
            _vertex4.Color = color;
        }

        /// <summary>
        /// XNA's float Color constructor reads each component in the 0 to 1 range.
        /// </summary>
        public void SetVerticesColor(float r, float g, float b, float a)
        {
            _vertex1.Color = new Color(r, g, b, a);
            _vertex2.Color = new Color(r, g, b, a);
            _vertex3.Color = new Color(r, g, b, a);
            _vertex4.Color = new Color(r, g, b, a);
        }

        public override string ToString()
        {
            return $"Quad {_x}, {_y}, {_z}";
        }

        /// <summary>
        /// Returns a copy; to change a vertex, assign the whole value back.
        /// </summary>
        public VertexPositionColorTexture Vertex1
        {
            get => _vertex1;
            set => _vertex1 = value;
        }

        public VertexPositionColorTexture Vertex2
        {
            get => _vertex2;
            set => _vertex2 = value;
        }

        public VertexPositionColorTexture Vertex3
        {
            get => _vertex3;
            set => _vertex3 = value;
        }

        public VertexPositionColorTexture Vertex4
        {
            get => _vertex4;
            set => _vertex4 = value;
        }

        /// <summary>
        /// The setter writes straight into the stored vertex, unlike editing the copy returned by
        /// Vertex1.
        /// </summary>
        public Vector2 Vertex1TextureCoordinates
        {
            get => _vertex1.TextureCoordinate;
            set => _vertex1.TextureCoordinate = value;
        }

        public Vector2 Vertex2TextureCoordinates
        {
            get => _vertex2.TextureCoordinate;
            set => _vertex2.TextureCoordinate = value;
        }

        public Vector2 Vertex3TextureCoordinates
        {
            get => _vertex3.TextureCoordinate;
            set => _vertex3.TextureCoordinate = value;
        }

        public Vector2 Vertex4TextureCoordinates
        {
            get => _vertex4.TextureCoordinate;
            set => _vertex4.TextureCoordinate = value;
        }

        /// <summary>
        /// This setter and the other size, offset and scale setters only store the value; call
        /// ComputeVerticesPosition afterwards.
        /// </summary>
        public virtual float X
        {
            get => _x;
            set => _x = value;
        }

        public virtual float Y
        {
            get => _y;
            set => _y = value;
        }

        public virtual float Z
        {
            get => _z;
            set => _z = value;
        }

        public virtual float Width
        {
            get => _width;
            set => _width = value;
        }

        public virtual float Height
        {
            get => _height;
            set => _height = value;
        }

        public virtual float Scale
        {
            get => _scale;
            set => _scale = value;
        }
        
        /// <summary>
        /// Changing the texture neither resizes the quad nor updates UVs; call
        /// ComputeTextureCoordinates afterwards.
        /// </summary>
        public virtual Texture Texture
        {
            get => _texture;
            set => _texture = value;
        }

        /// <summary>
        /// Grows the quad by this amount on every side, in units before scaling.
        /// </summary>
        public float ExtraSize
        {
            get => _extraSize;
            set => _extraSize = value;
        }

        /// <summary>
        /// Texels trimmed from each edge of the texture region when UVs are computed.
        /// </summary>
        public float UvOffset
        {
            get => _uvOffset;
            set => _uvOffset = value;
        }

        /// <summary>
        /// Read only by ComputeVerticesPosition.
        /// </summary>
        public bool PixelPerfect
        {
            get => _pixelPerfect;
            set => _pixelPerfect = value;
        }

        public virtual float OffsetX
        {
            get => _offsetX;
            set => _offsetX = value;
        }

        public virtual float OffsetY
        {
            get => _offsetY;
            set => _offsetY = value;
        }

        public virtual float OffsetZ
        {
            get => _offsetZ;
            set => _offsetZ = value;
        }

        public virtual bool ReverseX
        {
            get => _reverseX;
            set => _reverseX = value;
        }

        public virtual bool ReverseY
        {
            get => _reverseY;
            set => _reverseY = value;
        }
    }
}
