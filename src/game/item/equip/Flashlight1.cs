/*
 * Flashlight variant that supplies the options name and the hero texture pattern registered by
 * Flashlight's constructor. It drains at the default rate of 1.
 */
namespace game.item.equip {
    
    public class Flashlight1 : Flashlight {

        public override string FlashlightOptionsName {
            get {
               return "flashlight_01";
            }
        }
        public override string TexturePackName {
            get {
                return "light_flashlight_01_hero_{0}";
            }
        }
    }
}
