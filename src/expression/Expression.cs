/*
 * Shows an icon sprite that follows an actor, drawn on the icons grid of the actor's tile layer.
 * The sprite is created hidden with the no-expression texture. Setting ExpressionType registers
 * the sprite with the tile layer on first use, swaps its texture and works out its visibility.
 * Update repositions it each frame from the actor's tile and pixel position plus the offsets.
 */
using game.actor;
using game.component;
using game.sprite;
using game.texture;
using game.tile;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.expression
{
    public class Expression : Sprite
    {
        /// <summary>
        /// This global switch is read only when ExpressionType is set, so changing it doesn't hide
        /// icons already shown until their type is set again.
        /// </summary>
        public static bool EXPRESSIONS_DISPLAYED = true;
        public static int DEFAULT_OFFSET_X = 0;
        public static int DEFAULT_OFFSET_Y = 40;

        public readonly Actor ParentActor;

        private int _defaultOffsetX;
        private int _defaultOffsetY;

        private ExpressionType expressionType = ExpressionType.NO_EXPRESSION;
        protected bool init;
        protected bool hidden;

        protected static readonly Color HERO_EXPRESSION_COLOR = Color.White;

        /// <summary>
        /// The parent actor's X and Y are truncated to int for the starting position.
        /// </summary>
        public Expression(Actor parentActor) : base((int) parentActor.X, (int) parentActor.Y,
            TextureManager.Instance.GetTexture(ExpressionType.NO_EXPRESSION.TextureName), null)
        {
            ParentActor = parentActor;
            // The Id combines the runtime class name with the current game time in milliseconds.
            Id = GetType().Name + GameTimer.TotalMilliseconds;
            ResetToDefaultOffset();
            Visible = false;
        }

        public void ResetToDefaultOffset()
        {
            _defaultOffsetX = DEFAULT_OFFSET_X;
            _defaultOffsetY = DEFAULT_OFFSET_Y;
        }

        /// <summary>
        /// Needs the actor to already sit in a grid, since it looks up the icons grid through the
        /// actor's tile layer.
        /// </summary>
        public void Init()
        {
            ParentGrid = ParentActor.ParentGrid.ParentTileLayer.GetTileGrid(TileGrid.GridIcons);
            TileLayerComponent.Instance.AddSprite(ParentGrid, this);
            TileLayerComponent.Instance.InitTile(ParentGrid, this);
            init = true;
        }

        public override void Update(int elapsedMilliseconds)
        {
            TileX = ParentActor.TileX;
            TileY = ParentActor.TileY;
            // Centers the icon horizontally on the actor: actor X 100, offset 0 and width 16 give
            // X 92. Y adds the vertical offset, which is 40 by default.
            X = ParentActor.X + _defaultOffsetX - Width / 2f;
            Y = ParentActor.Y + _defaultOffsetY;
            base.Update(elapsedMilliseconds);
        }

        public ExpressionType ExpressionType
        {
            get => expressionType;
            set
            {
                if (!init) Init();

                if (value == null)
                {
                    expressionType = ExpressionType.NO_EXPRESSION;
                }
                else
                {
                    expressionType = value;
                }

                var texture = TextureManager.Instance.GetTexture(expressionType.TextureName);
                UseTexture(texture);
                UpdateQuadTexture();
                // Setting Hidden alone doesn't change Visible; the flag only takes effect the next
                // time a type is set.
                Visible = EXPRESSIONS_DISPLAYED && !hidden && expressionType != ExpressionType.NO_EXPRESSION;
                Color = HERO_EXPRESSION_COLOR;
                TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
            }
        }

        public int DefaultOffsetX
        {
            get => _defaultOffsetX;
            set => _defaultOffsetX = value;
        }

        public int DefaultOffsetY
        {
            get => _defaultOffsetY;
            set => _defaultOffsetY = value;
        }

        public virtual bool Hidden
        {
            get => hidden;
            set => hidden = value;
        }
    }
}
