/*
 * A light sprite attached to an actor: a Quad whose position follows its parent actor, whose color
 * and texture can change, and which drives a list of LightFx effects. Setters record changes in
 * three dirty flags (texture, position, color) instead of rebuilding the quad. Update then
 * recomputes only the flagged parts, in texture, position, color order, and then runs every
 * effect. Init must run after the texture and size are set; it computes the first position and
 * color and flags texture coordinates for the next Update.
 */
using game.actor;
using game.effect;
using game.light;
using game.logger;
using game.sprite;
using game.texture;
using game.xml;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace game.light;

    public class Light : Quad
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Light));

        /// <summary>
        /// Effects owned by this light. They are updated in list order each frame, and callers add
        /// to the list directly through LightFxs.
        /// </summary>
        private readonly List<LightFx> _lightFxs;
        private Color _color;
        protected bool NeedQuadTextureUpdate;
        protected bool NeedQuadPositionUpdate;
        protected bool NeedQuadColorUpdate;

        // Id
        private string _id;

        // State
        private bool _on;
        private bool _displayed;
        private int _index;

        // Alignment
        private bool _horizontalAlignLeft;
        private bool _horizontalAlignCenter;
        private bool _horizontalAlignRight;
        private bool _verticalAlignTop;
        private bool _verticalAlignMiddle;
        private bool _verticalAlignBottom;
        private int _offsetX;
        private int _offsetY;

        // Tile coordinates
        private int _tileX;
        private int _tileY;
        private int _tileSurface;

        // Parent values
        private Actor _parentActor;
        /// <summary>
        /// These start at -1 so the first Update sees the parent as moved and flags a position
        /// update, unless the parent sits exactly at (-1, -1).
        /// </summary>
        private float _parentLastX = -1.0f;
        private float _parentLastY = -1.0f;

        /// <summary>
        /// Color defaults to white. The actor may be null, as for LightComponent's ambient light,
        /// but CalculatePosition and CalculateIndex read it without a null check.
        /// </summary>
        public Light(Actor actor) : base(0, 0, 0, null)
        {
            _parentActor = actor;
            _lightFxs = new List<LightFx>();
            _color = Color.White;
        }

        public void Init()
        {
            Init(true);
        }

        public void Init(bool reinitFxs)
        {
            _tileSurface = (int)(Width * Height);
            _displayed = true;
            // Passing the current Texture does nothing apart from the null warning, which is why
            // the next line sets the texture flag explicitly.
            UseTexture(Texture);
            NeedQuadTextureUpdate = true;
            UpdateQuadPosition();
            UpdateQuadColor();

            // Pass false to rebuild the quad without restarting effects that are already running.
            if (reinitFxs)
            {
                for (int i = 0; i < _lightFxs.Count; ++i)
                {
                    _lightFxs[i].Init();
                }
            }
        }

        public virtual void Update(int elapsedMilliseconds)
        {
            if (_parentActor != null)
            {
                if (_parentActor.X != _parentLastX || _parentActor.Y != _parentLastY)
                {
                    NeedQuadPositionUpdate = true;
                    _parentLastX = _parentActor.X;
                    _parentLastY = _parentActor.Y;
                }
            }

            // Update texture
            if (NeedQuadTextureUpdate)
            {
                UpdateQuadTexture();
            }

            if (NeedQuadPositionUpdate)
            {
                UpdateQuadPosition();
            }

            if (NeedQuadColorUpdate)
            {
                UpdateQuadColor();
            }

            // Update each light FX
            for (int i = 0; i < _lightFxs.Count; ++i)
            {
                _lightFxs[i].Update(elapsedMilliseconds);
            }
        }

        public void UpdateQuadTexture()
        {
            ComputeTextureCoordinates();
            NeedQuadTextureUpdate = false;
        }

        public void UpdateQuadPosition()
        {
            CalculatePosition();
            ComputeVerticesPosition();
            // The flag is cleared after CalculatePosition because assigning X inside it sets the
            // flag again. Clearing it earlier would force a second recompute next frame.
            NeedQuadPositionUpdate = false;
        }

        public void UpdateQuadColor()
        {
            SetVerticesColor(_color);
            NeedQuadColorUpdate = false;
        }

        /// <summary>
        /// Places the light relative to its parent. Center puts the light's middle over the
        /// parent's middle, right adds the parent's width, and left or no flag leaves the offset at
        /// 0. Example: a light 64 wide over a parent 32 wide, centered, gives offsetX = -(64 - 32)
        /// / 2 = -16. Center wins over right, and middle over top, when both are set.
        /// HorizontalAlignLeft and VerticalAlignBottom are not read here.
        /// </summary>
        public virtual void CalculatePosition()
        {
            var offsetX = 0.0f;
            if (_horizontalAlignCenter)
            {
                offsetX = -(Width - _parentActor.Width) / 2.0f;
            }
            else if (_horizontalAlignRight)
            {
                offsetX = _parentActor.Width;
            }

            // The parent's own OffsetX and this light's LightOffsetX are both added on top of the
            // alignment offset.
            X = _parentActor.X + _parentActor.OffsetX + offsetX + _offsetX;

            var offsetY = 0.0f;
            if (_verticalAlignMiddle)
            {
                offsetY = -(Height - _parentActor.Height) / 2.0f;
            }
            else if (_verticalAlignTop)
            {
                offsetY = _parentActor.Height;
            }

            Y = _parentActor.Y + _parentActor.OffsetY + offsetY + _offsetY;
        }

        public virtual void UseTexture(Texture texture)
        {
            // A different non-null texture replaces the current one and flags texture coordinates;
            // the same texture changes nothing.
            if (texture != null && Texture != texture)
            {
                Texture = texture;
                NeedQuadTextureUpdate = true;
            }
            else if (texture == null)
            {
                Logger.Warn(" Trying to use a null texture");
            }
        }

        public void UseTexture()
        {
            if (Texture != null)
            {
                NeedQuadTextureUpdate = true;
            }
        }

        /// <summary>
        /// Builds the sort key for LightComponent: layer index in the ten-thousands, grid draw
        /// order in the thousands, then layer height minus tile row, so smaller TileY values give
        /// larger keys. Example: layer 2, draw order 3, layer height 100 and TileY 40 give 20000 +
        /// 3000 + 60 = 23060. The parent's ParentLayer and ParentGrid must be set.
        /// </summary>
        public void CalculateIndex()
        {
            _index = (_parentActor.ParentLayer.Index * 10000)
               + (_parentActor.ParentGrid.DrawOrder * 1000)
               + (_parentActor.ParentLayer.Height - _parentActor.TileY);
        }

        public bool On
        {
            get
            {
                return _on;
            }
            set
            {
                // Turning the light on also makes it displayed. Turning it off leaves Displayed
                // unchanged, but LightComponent skips lights that are off.
                _on = value;
                if (_on)
                {
                    Displayed = true;
                }
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;

                // Only ColorChangingLightFx entries react to a new color; other effects keep their
                // state.
                foreach (LightFx lightFx in _lightFxs)
                {
                    if (lightFx is ColorChangingLightFx)
                    {
                        ((ColorChangingLightFx)lightFx).ResetToLightColor();
                    }
                }

                NeedQuadColorUpdate = true;
            }
        }

        /// <summary>
        /// Changes the stored color without flagging a quad color update or resetting effects. The
        /// vertices keep their old color until something else flags an update.
        /// </summary>
        public void ForceColor(Color color)
        {
            _color = color;
        }

        public int TileX
        {
            get
            {
                return _tileX;
            }
            set
            {
                _tileX = value;
            }
        }

        public int TileY
        {
            get
            {
                return _tileY;
            }
            set
            {
                _tileY = value;
            }
        }

        public Actor ParentActor
        {
            get
            {
                return _parentActor;
            }
            set
            {
                _parentActor = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public bool HorizontalAlignLeft
        {
            get
            {
                return _horizontalAlignLeft;
            }

            set
            {
                _horizontalAlignLeft = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public bool HorizontalAlignCenter
        {
            get
            {
                return _horizontalAlignCenter;
            }

            set
            {
                _horizontalAlignCenter = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public bool HorizontalAlignRight
        {
            get
            {
                return _horizontalAlignRight;
            }

            set
            {
                _horizontalAlignRight = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public bool VerticalAlignBottom
        {
            get
            {
                return _verticalAlignBottom;
            }

            set
            {
                _verticalAlignBottom = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public bool VerticalAlignMiddle
        {
            get
            {
                return _verticalAlignMiddle;
            }

            set
            {
                _verticalAlignMiddle = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public bool VerticalAlignTop
        {
            get
            {
                return _verticalAlignTop;
            }

            set
            {
                _verticalAlignTop = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public int LightOffsetX
        {
            get
            {
                return _offsetX;
            }
            set
            {
                _offsetX = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public int LightOffsetY
        {
            get
            {
                return _offsetY;
            }

            set
            {
                _offsetY = value;
                NeedQuadPositionUpdate = true;
            }
        }

        /// <summary>
        /// Any X change flags a position update, including the one CalculatePosition makes.
        /// </summary>
        public override float X
        {
            get
            {
                return base.X;
            }

            set
            {
                base.X = value;
                NeedQuadPositionUpdate = true;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public List<LightFx> LightFxs
        {
            get
            {
                return _lightFxs;
            }
        }

        /// <summary>
        /// Starts at 0, and LightComponent calls CalculateIndex only for lights whose Index has
        /// been set to -1.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }

            set
            {
                _index = value;
            }
        }

        public void ForceQuadTextureUpdate()
        {
            NeedQuadTextureUpdate = true;
        }

        public void ForceQuadPositionUpdate()
        {
            NeedQuadPositionUpdate = true;
        }

        public void ForceQuadColorUpdate()
        {
            NeedQuadColorUpdate = true;
        }

        /// <summary>
        /// A scale change flags a position update so the vertices are recomputed on the next
        /// Update.
        /// </summary>
        public override float Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
                NeedQuadPositionUpdate = true;
            }
        }

        /// <summary>
        /// LightComponent reads this to decide whether an updated light is drawn; Init sets it to
        /// true.
        /// </summary>
        public bool Displayed
        {
            get
            {
                return _displayed;
            }

            set
            {
                _displayed = value;
            }
        }
    }
