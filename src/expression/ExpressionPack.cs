/*
 * A variant of the actor icon that draws from a texture pack keyed by the actor's orientation,
 * using per-orientation offsets instead of the fixed defaults. Its Update registers the sprite on
 * the first call and shows it whenever it isn't hidden. It reloads offsets and texture only when
 * the orientation changes.
 */
using game.actor;
using game.sprite;
using game.texture;

namespace game.expression
{
    public class ExpressionPack : Expression
    {
        private readonly TexturePack texturePack;
        private OrientationType previousOrientation;

        public ExpressionPack(Actor parentActor, TexturePack pack) : base(parentActor)
        {
            texturePack = pack;
            DefaultOffsetX = 0;
            DefaultOffsetY = 0;
            Color = HERO_EXPRESSION_COLOR;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (!init) Init();
            Visible = !hidden;
            // The base call positions the sprite with centering; X and Y are then set again below
            // without subtracting half the width.
            base.Update(elapsedMilliseconds);
            if (previousOrientation == null || previousOrientation != ParentActor.CurrentOrientation)
            {
                previousOrientation = ParentActor.CurrentOrientation;
                // Entry 0 of the offsets is X and entry 1 is Y. An empty texture list keeps the
                // current texture.
                var offsetsForOrientation = texturePack.OrientationOffsets[previousOrientation];
                DefaultOffsetX = offsetsForOrientation[0];
                DefaultOffsetY = offsetsForOrientation[1];
                var textures = texturePack.OrientationTextures[previousOrientation];
                if (textures.Length != 0)
                {
                    var texture = textures[0];
                    UseTexture(texture);
                }
            }

            X = ParentActor.X + DefaultOffsetX;
            Y = ParentActor.Y + DefaultOffsetY;
        }

        public override bool Hidden
        {
            get => base.Hidden;
            set
            {
                if (base.Hidden == value)
                    return;
                // Clearing the stored orientation forces the next Update to reload the offsets and
                // texture.
                previousOrientation = null;
                base.Hidden = value;
            }
        }
    }
}
