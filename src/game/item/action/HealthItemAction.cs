/*
 * Eat or drink action for a HealthItem. The label is "drink" for a fixed list of resource names
 * and "eat" otherwise. At exactly 100 health it plays an error sound, closes the UI and schedules
 * a character dialog. Otherwise it exposes the item through ItemUsed while the map's item-eat
 * handler runs, plays a sound, removes one item from the inventory and heals the hero by
 * HealthRestore.
 */
using game.actor;
using game.component;
using game.interaction.condition.item;
using game.item.health;
using game.level;
using game.persistence;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.ui;
using System.Collections.Generic;

namespace game.item.action {

    public class HealthItemAction : ItemAction {

        protected HealthItem item;
        /// <summary>
        /// Matched exactly against ResName with List.Contains, so the comparison is case-sensitive.
        /// </summary>
        private static List<string> drinkableItems = new List<string> { "water", "soda", "coffee" };

        public HealthItemAction(HealthItem item) {
            this.item = item;
        }

        public override string Text {
            get {
                if (drinkableItems.Contains(this.item.ResName)) {
                    return TextManager.Instance.GetText("item.drink");
                } else {
                    return TextManager.Instance.GetText("item.eat");
                }
            }
        }

        /// <summary>
        /// Returns true only when the item was consumed. Both the full-health refusal and a zero
        /// count return false.
        /// </summary>
        public override bool ExecuteAction() {
            if (this.item.Count > 0) {
                // Only an exact value of 100 triggers the refusal.
                if (InteractivesComponent.Instance.GetHero().Health == 100) {
                    SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"));
                    UiComponent.Instance.HideCurrentComponent();
                    // The dialog is built inside a timer callback registered after
                    // HideCurrentComponent has run.
                    TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => {
                        string name = TextManager.Instance.GetText("name.Brian");
                        string text = TextManager.Instance.GetText("chat.full_life");
                        Texture portrait = TextureManager.Instance.GetTexture("people_brian_doubt_o");
                        // The broken-glasses portrait replaces the default. The devil check runs
                        // afterwards, so when both apply it overrides name, text and portrait
                        // together.
                        if (PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount("glasses_broken") > 0) {
                            portrait = TextureManager.Instance.GetTexture("people_brian_normal_noglasses_c");
                        }
                        if (PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("BRIANST", "devil")) {
                            name = TextManager.Instance.GetText("name.Devil");
                            text = TextManager.Instance.GetText("chat.ellipsis");
                            portrait = TextureManager.Instance.GetTexture("people_brian_devil_mask_no-glasses_c");
                        }
                        UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT, name, text, portrait, null, new[] { 0, 0 }, true, false, 0, null, () => {
                            UiComponent.Instance.HideCurrentComponent();
                        });
                    });
                } else {
                    // CurrentlyUsedItem is set only for the duration of OnItemEat, so map handlers
                    // can tell which item is being eaten. It is cleared immediately afterwards.
                    ItemUsed.CurrentlyUsedItem = this.item;
                    LevelComponent.Instance.CurrentMap.OnItemEat(InteractivesComponent.Instance.GetHeroInteractive().Actor);
                    ItemUsed.CurrentlyUsedItem = null;
                    SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("aaa_Use item Fx"));
                    // Removes one item from the inventory before the hero is healed.
                    PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(this.item, -1);
                    InteractivesComponent.Instance.GetHero().ChangeLife(InteractivesComponent.Instance.GetHero(), this.item.HealthRestore);
                    return true;
                }
            }
            return false;
        }
    }
}
