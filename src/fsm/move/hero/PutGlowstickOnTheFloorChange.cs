/*
 * Animation change for putting a glowstick on the floor. It starts with USE and ends with STOP,
 * and plays the put-down animation, or the swim animation while swimming. When it ends, a floor
 * glowstick is placed at a position offset by the hero's orientation, and it receives the hero's
 * light if that light is on. The hero gets a newly created light and the inventory count goes down
 * by one. If that was the last glowstick, the new light is switched off and the item unequipped;
 * otherwise the new light is coloured black.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.item;
using game.item.equip;
using game.light;
using game.persistence;
using game.sound;
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.fsm.move.hero
{
    public class PutGlowstickOnTheFloorChange : AnimationPackChange
    {
        public PutGlowstickOnTheFloorChange(Hero hero) :
            base(hero.ActorStateMachine, hero, null, true, BeingTransitions.USE, null, ActorTransitions.STOP, null, null)
        {
            getAnimationTexturesCallback = () => !hero.Swimming ? hero.PutGlowstickOnFloorTexturePack : hero.SwimmingMovingTexturePack;

            innerEndTransitionCallback = () =>
            {
                int x = 0;
                int y = 0;
                // While swimming, no offset is applied. Example: facing LEFT at X 100 and Y 50
                // places the glowstick at (87, 47).
                if (!hero.Swimming)
                {
                    if (hero.CurrentOrientation == OrientationType.UP)
                    {
                        x = -4;
                        y = 0;
                    }
                    else if (hero.CurrentOrientation == OrientationType.DOWN)
                    {
                        x = -5;
                        y = -7;
                    }
                    else if (hero.CurrentOrientation == OrientationType.LEFT)
                    {
                        x = -13;
                        y = -3;
                    }
                    else if (hero.CurrentOrientation == OrientationType.RIGHT)
                    {
                        x = 0;
                        y = -3;
                    }
                }
                // The new floor glowstick is not stored here. When the hero's light is off, it
                // receives null instead of the light.
                new GlowstickOnTheFloor(hero.GetGlowstickOnTheFloorGrid(), (int) hero.X + x, (int) hero.Y + y, hero.GlowstickLight.On ? hero.GlowstickLight : null);
                Glowstick glowstick = (Glowstick) PersistenceManager.Instance.InventoryPersistenceManager.GetItem(ItemManager.GLOWSTICK);
                // The hero's light reference is replaced, so any light passed to the floor
                // glowstick above now belongs to that glowstick.
                hero.GlowstickLight = LightComponent.Instance.CreateGlowstickLight(hero, Hero.GLOWSTICK_LIGHT_ID);
                // The count is read before the decrement below, so a value of 1 means this drop
                // uses the last glowstick.
                if (glowstick.Count == 1)
                {
                    hero.GlowstickLight.On = false;
                    hero.RemoveEquipItem();
                }
                else
                {
                    hero.GlowstickLight.Color = Color.Black;
                }

                PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(glowstick, -1);
                ui.UiComponent.Instance.GetHud().UpdatePrimaryItemText();
                // Called after the inventory and HUD have been updated.
                hero.UpdateGlowstickPicking();
            };
        }
    }
}
