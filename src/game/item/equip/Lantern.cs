/*
 * Flashlight variant that drains 1.5 times faster: 2000 ms per percent, so a full charge lasts 200
 * seconds.
 */
namespace game.item.equip {
    public class Lantern : Flashlight {
        
        public Lantern() {
            rate = 1.5f;
        }
        
        public override string FlashlightOptionsName {
            get {
               return "lantern";
            }
        }
        public override string TexturePackName {
            get {
                return "light_lantern_hero_{0}";
            }
        }
    }
}
