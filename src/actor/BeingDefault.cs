/*
 * BeingDefault finds a being's textures from one texture name. It locates the pack containing that
 * texture and derives the matching still or walk pack by swapping the "stand" and "walk" markers
 * in the pack id. Both packs are cloned for this being, and the still pack is shown first with the
 * orientation that the lookup reports.
 */
using game.logger;
using game.sprite;
using game.texture;
using game.util;

namespace game.actor
{
    public class BeingDefault : Being
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BeingDefault));

        /// <summary>
        /// These are marker substrings searched for in pack ids. Swapping one for the other pairs a
        /// still pack with its walk pack.
        /// </summary>
        public static readonly string TEXTURE_PACK_STILL = "stand";
        public static readonly string TEXTURE_PACK_WALK = "walk";

        private TexturePack _stillTexturePack;
        private TexturePack _walkingTexturePack;

        public override TexturePack StillTexturePack
        {
            get
            {
                return _stillTexturePack;
            }
            set
            {
                _stillTexturePack = value;
            }
        }

        public override TexturePack WalkingTexturePack
        {
            get
            {
                return _walkingTexturePack;
            }
            set
            {
                _walkingTexturePack = value;
            }
        }

        public BeingDefault(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
        }

        public override TexturePack InitTexturePack(string textureName, params int[] frames)
        {
            // A null name falls back to the name of the current texture.
            if (textureName == null && Texture != null)
            {
                Logger.Debug("> forcing texture name to default : {0} ", Texture.Name);
                textureName = Texture.Name;
            }

            var t = TexturePackManager.Instance.GetTexturePackContainingTexture(textureName);
            if (t != null)
            {
                TexturePack currentTexturePack = t.Item1;
                // "stand" is checked first, so an id that contains both markers is treated as a
                // still pack. For an id such as "guard_stand", the walk pack is looked up under
                // the id with the first "stand" replaced by "walk". A missing walk pack is allowed
                // and leaves that field null.
                if (currentTexturePack.Id.Contains(TEXTURE_PACK_STILL))
                {
                    _stillTexturePack = currentTexturePack.CloneFor(this);
                    _walkingTexturePack = TexturePackManager.Instance.GetTexturePack(StringUtil.ReplaceFirstOccurrence(currentTexturePack.Id, TEXTURE_PACK_STILL, TEXTURE_PACK_WALK));
                    if(_walkingTexturePack != null)
                    {
                        _walkingTexturePack = _walkingTexturePack.CloneFor(this);
                    }
                }
                else if (currentTexturePack.Id.Contains(TEXTURE_PACK_WALK))
                {
                    _walkingTexturePack = currentTexturePack.CloneFor(this);
                    _stillTexturePack = TexturePackManager.Instance.GetTexturePack(StringUtil.ReplaceFirstOccurrence(currentTexturePack.Id, TEXTURE_PACK_WALK, TEXTURE_PACK_STILL)).CloneFor(this);
                }

                // If the pack id contains neither marker, both fields keep their earlier values,
                // and the still pack is applied anyway.
                SetTexturePack(_stillTexturePack);
                SetCurrentOrientation(t.Item2, true);
            }
            else
            {
                // When no pack contains the texture, nothing is changed and the current pack is
                // returned.
                Logger.Warn("Can't create default NPC, texture is not recognized being used in a texture pack");
            }

            return TexturePack;

        }

    }
}
