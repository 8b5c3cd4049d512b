/*
 * Flashlight variant sharing Flashlight1's options name and default drain rate. Only its hero
 * texture pattern differs.
 */
namespace game.item.equip {
    
    public class Flashlight2 : Flashlight {

        public override string FlashlightOptionsName {
            get {
               return "flashlight_01";
            }
        }
        public override string TexturePackName {
            get {
                return "light_flashlight_02_hero_{0}";
            }
        }
    }
}
