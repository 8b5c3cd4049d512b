/*
 * Abstract battery-powered light. Power is a percentage from 0 to 100, and Update drains it in
 * proportion to elapsed time and the subclass rate. When power runs out, Update takes one battery
 * from the inventory to refill to 100 and flags that update with batterySwitched. Power is loaded
 * from and saved to ExtraValue1 as a decimal string. Subclasses name the texture pack pattern that
 * the constructor registers with the walk, crawl and swim options.
 */
using game.component;
using game.input;
using game.logger;
using game.persistence;
using game.sound;
using game.text;
using game.texture;
using System;
using System.Collections.Generic;

namespace game.item.equip {

    public abstract class Flashlight: EquipItem {

        private static readonly Logger Logger = LogManager.GetLogger(typeof(Flashlight));

        protected readonly TexturePackLibrary texturePackLibrary;
        protected readonly List<string> options = new List<string> { "walk", "crawl", "swim" };
        /// <summary>
        /// One percent per 3000 ms at rate 1, so a full 100% lasts 300 seconds.
        /// </summary>
        protected static float POWER_FACTOR = 1.0f / 3000f;

        public int power = 0;
        public int batteryCount = 0;
        public bool batterySwitched = false;
        /// <summary>
        /// Drain multiplier. Lantern sets 1.5, which gives 2000 ms per percent.
        /// </summary>
        protected float rate = 1;
        /// <summary>
        /// Fractional drain not yet turned into whole percents. It carries across updates.
        /// </summary>
        protected float spentPower;

        public abstract string FlashlightOptionsName { get; }
        public abstract string TexturePackName { get; }

        public Flashlight() : base(0, 1) {
            texturePackLibrary = new TexturePackLibrary(null);
            texturePackLibrary.Add(TexturePackName, new List<List<string>> { options });
            // An empty or unparsable value leaves power at 0 rather than failing construction.
            if (!String.IsNullOrEmpty(extraValue1)) {
                try {
                    power = Int32.Parse(extraValue1);
                } catch (Exception) {
                    power = 0;
                }
            } else {
                power = 0;
            }
            Logger.Debug("Set flashlight to a power of {0}%", power);
        }

        public void Update(int elapsedMilliseconds) {
            // Cleared at the start of every update, so the flag is true only for the update that
            // swapped a battery.
            batterySwitched = false;
            // Nothing drains or reloads while input is disabled.
            if (InputComponent.Instance.Inputable) {
                if (power > 0) {
                    spentPower += (float)elapsedMilliseconds * POWER_FACTOR * rate;
                    // The test is strict. At rate 1, 7000 ms adds about 2.33, removes 2 percent
                    // and keeps 0.33. A single large step can push power below 0, which the next
                    // check clamps.
                    while (spentPower > 1) {
                        spentPower--; power--;
                        Logger.Trace("Draining flashlight power by 1% : now {0}%", power);
                    }
                }
                // At 0 power, each update rechecks the inventory. Without batteries, power stays 0
                // and batteryCount records 0.
                if (power <= 0) {
                    power = 0;
                    Logger.Trace("Drained flashlight power");
                    int batteriesLeft = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(ItemManager.BATTERIES);
                    // batteryCount mirrors the inventory count, reduced by one when a battery is
                    // consumed below.
                    batteryCount = batteriesLeft;
                    Logger.Trace("Having {0} batteries left", batteriesLeft);
                    if (batteriesLeft > 0) {
                        PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(ItemManager.BATTERIES, -1);
                        batteryCount--;
                        power = 100;
                        batterySwitched = true;
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("batteries reload"));
                        Logger.Debug("Battery consumed, power replenished");
                    }
                }
            }
        }

        public override persistence.pojo.ItemPojo CreatePojo() {
            var pojo = base.CreatePojo();
            pojo.ExtraValue1 = power.ToString() ?? "";
            return pojo;
        }

        public override void LoadFromPojo(persistence.pojo.ItemPojo pojo) {
            base.LoadFromPojo(pojo);
            // Reset before parsing, so a missing or malformed value leaves 0 and the error is only
            // logged.
            power = 0;
            try {
                if (!String.IsNullOrEmpty(pojo.ExtraValue1)) {
                    power = Int32.Parse(pojo.ExtraValue1);
                }
            } catch (Exception exception) {
                Logger.Warn(exception, "Error while trying to load power level of flashlight");
            }
        }

        public override string Description {
            get {
                string s = base.Description;
                // base.Description is used as a text key and translated before substitution.
                s = TextManager.Instance.GetText(s);
                // Every "%" is replaced by the power followed by "%". For example, "Battery: %" at
                // 75 becomes "Battery: 75%".
                s = s.Replace("%", power.ToString() + "%");
                return s;
            }
        }

        public TexturePackLibrary TexturePackLibrary {
            get {
                return texturePackLibrary;
            }
        }
    }
}
