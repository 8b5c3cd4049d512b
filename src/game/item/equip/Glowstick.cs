/*
 * Equippable glowstick whose menu always offers equip or unequip. It adds a drop action only when
 * the hero's item equipping is not blocked and the hero reports that a glowstick can be placed.
 * Dropping first makes this glowstick the primary equipped item when no glowstick is equipped,
 * then asks the hero to place it and closes the UI.
 */
using game.actor;
using game.component;
using game.item.action;
using game.sprite;
using game.text;
using game.texture;
using game.ui;
using System.Collections.Generic;

namespace game.item.equip {
    
    public class Glowstick : EquipItem {

        public Glowstick() : base(0, 0) {
        }

        /// <summary>
        /// Rebuilt on every read, so the drop option reflects the hero's state at the moment the
        /// menu asks.
        /// </summary>
        public override List<item.action.ItemAction> ItemActions {
            get {
                List<item.action.ItemAction> actions = new List<item.action.ItemAction>();
                actions.Add(new EquipItemAction(this));
                var hero = InteractivesComponent.Instance.GetHero();
                if (!hero.ItemEquipBlocked && hero.CheckCanPutGlowstickOnTheFloor()) {
                    actions.Add(new GlowstickItemAction(hero, this));
                }
                return actions;
            }
        }


        public override string Description {
            get {
                string s = base.Description;
                // The base description is a text key, returned translated with no substitutions.
                s = TextManager.Instance.GetText(s);
                return s;
            }
        }

        internal class GlowstickItemAction : ItemAction {

            private readonly Hero _hero;
            private readonly Glowstick _glowstick;

            public GlowstickItemAction(Hero hero, Glowstick glowstick) {
                this._hero = hero;
                this._glowstick = glowstick;
            }

            public override string Text {
                get {
                    return TextManager.Instance.GetText("item.drop");
                }
            }

            public override bool ExecuteAction() {
                if (!_hero.GlowstickEquipped) {
                    _hero.PrimaryEquipedItem = _glowstick;
                }
                // Placement goes through the hero fetched from InteractivesComponent, not the
                // stored _hero.
                InteractivesComponent.Instance.GetHero().PutGlowstickOnTheFloor();
                UiComponent.Instance.HideCurrentComponent();
                return true;
            }
        }
    }
}
