/*
 * FightingBeing is a BeingDefault that must supply its hit and dead texture packs. Being.Kill
 * casts to this type when it triggers death.
 */
using game.texture;

namespace game.actor
{
    public abstract class FightingBeing : BeingDefault
    {
        public FightingBeing(string id, int tileX, int tileY, float z) : base(id, tileX, tileY, z)
        {
        }

        public abstract TexturePack HitTexturePack { get; }

        public abstract TexturePack DeadTexturePack { get; }
    }
}
