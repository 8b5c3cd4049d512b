/*
 * Animation change for picking a glowstick up off the floor. It starts with USE and ends with
 * STOP, as passed to the base, and shows the pickup animation, or the swim animation while
 * swimming. When it ends, the floor glowstick is disabled and no longer interactive, and the
 * inventory count goes up by one. What happens to the light depends on what the hero has equipped:
 * a glowstick light takes the new colour, a flashlight keeps the new colour stored, and otherwise
 * the glowstick is equipped and the floor light becomes the hero's. The HUD item text is refreshed
 * last.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.fsm.move.hero;
using game.interactive;
using game.item;
using game.item.equip;
using game.light;
using game.persistence;
using game.sound;
using game.texture;

namespace game.fsm.move.hero
{
    public class PickGlowstickOnTheFloorChange : AnimationPackChange
    {
        public PickGlowstickOnTheFloorChange(Hero hero, InteractiveObject glowstickOnFloorInteractive) :
            base(hero.ActorStateMachine, hero, null, true, BeingTransitions.USE, null, ActorTransitions.STOP, null, null)
        {
            getAnimationTexturesCallback = () => !hero.Swimming ? hero.PickGlowstickTexturePack : hero.SwimmingMovingTexturePack;
            // No work is needed when the animation starts.
            innerInitialTransitionCallback = () => {};
            innerEndTransitionCallback = () =>
            {
                GlowstickOnTheFloor glowstickOnTheFloor = (GlowstickOnTheFloor) glowstickOnFloorInteractive.Actor;
                glowstickOnTheFloor.Enabled = false;
                InteractivesComponent.Instance.RemoveInteractive(glowstickOnFloorInteractive);
                Glowstick glowstick = (Glowstick) PersistenceManager.Instance.InventoryPersistenceManager.GetItem(ItemManager.GLOWSTICK);
                // If the inventory has no glowstick yet, it is added by id with a count of 1 and
                // the returned item is used. Otherwise the existing item goes up by one.
                if (glowstick == null)
                {
                    glowstick = (Glowstick) PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(ItemManager.GLOWSTICK, 1);
                }
                else
                {
                    PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(glowstick, 1);
                }

                GlowstickLight newGlowstickLight = glowstickOnTheFloor.GlowstickLight;
                if (hero.GlowstickEquipped)
                {
                    // With a glowstick already equipped, the hero's current colour is pushed onto
                    // the colour stack. The hero's light then switches to the picked glowstick's
                    // colour, and the picked light is removed.
                    LightComponent.Instance.PushGlowstickColor(hero.GlowstickLight.BaseColor);
                    LightComponent.Instance.SwitchGlowstickLightColor(hero.GlowstickLight, newGlowstickLight.BaseColor, true);
                    LightComponent.Instance.RemoveGlowstickLight(newGlowstickLight, true);
                }
                else if (hero.FlashlightEquipped)
                {
                    // With a flashlight equipped, only the picked colour is pushed onto the stack
                    // and the picked light is removed.
                    LightComponent.Instance.PushGlowstickColor(newGlowstickLight.BaseColor);
                    LightComponent.Instance.RemoveGlowstickLight(newGlowstickLight, true);
                }
                else
                {
                    if (glowstick.IsEquiped)
                    {
                        // The glowstick is unequipped before ChangeEquipItem equips it again.
                        glowstick.OnUnequip();
                    }
                    hero.ChangeEquipItem(glowstick);
                    LightComponent.Instance.RemoveGlowstickLight(hero.GlowstickLight, false);
                    // The floor light is detached from the floor actor's lights and then becomes
                    // the hero's active glowstick light.
                    glowstickOnTheFloor.Lights.Remove(newGlowstickLight);
                    hero.GlowstickLight = newGlowstickLight;
                    hero.GlowstickLight.On = true;
                }
                ui.UiComponent.Instance.GetHud().UpdatePrimaryItemText();
            };

        }
    }
}
