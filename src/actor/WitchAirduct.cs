/*
 * A witch variant with two airduct still packs, a detection radius of 260 and hero-sighting
 * blocking on. Its NextWalkAction setter ignores the given value and always stores
 * WalkRightAction.
 */
using game.texture;

namespace game.actor
{
    public  class WitchAirduct : Witch
    {
        public WitchAirduct(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            StillTexturePacks = new[]
            {
                TexturePackManager.Instance.GetTexturePack("foe_witchair1_stand"),  
                TexturePackManager.Instance.GetTexturePack("foe_witchair2_stand")
            };
            LastStillTexturePack = StillTexturePacks[0];
            
            ShouldBeBlockedIfSeenByHero = true;

            _heroDetectArea = 260;
        }
        
        public override game.action.GameAction NextWalkAction { get => base.NextWalkAction; set => base.NextWalkAction = action.GameAction.WalkRightAction; }
    }
}
