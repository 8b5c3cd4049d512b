/*
 * Singleton that manages the settings file, which stores one key=value pair per line. The
 * constructor picks a starting locale and the reserved keys. ReadSettings then loads the file into
 * the general, keyboard and gamepad setting values, writes a default file when none exists, pushes
 * volumes to the sound component, and binds inputs through LoadKeySettings and LoadButtonSettings.
 * SaveSettings writes the current values back in the same format. The typed properties parse
 * values and fall back to defaults.
 */
using System;
using game.storage;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using game.input;
using game.logger;
using game.sound;
using game.ui;
using game.manager;

namespace game.setting {
	public class SettingsManager {
		
		private static readonly Logger Logger = LogManager.GetLogger(typeof(SettingsManager));
		
		private static readonly Lazy<SettingsManager> Lazy =new Lazy<SettingsManager>(() => {
			return new SettingsManager();
		});

		public static SettingsManager Instance => Lazy.Value;

		private readonly string _settingsPath = "/settings.txt";
		/// <summary>
		/// Locale codes accepted by Locale; any other stored value falls back to the default.
		/// </summary>
		private List<string> _availableLocales;

		/// <summary>
		/// Fixed keys that LoadKeySettings assigns to each binding's KeycodeHardcoded, whatever
		/// codes the user has stored.
		/// </summary>
		public readonly List<Tuple<Keys, SettingKeyboard>> _reservedKeys;

		public SettingsManager() {
			_availableLocales = new List<string> { "en", "es", "gl", "fr", "de", "it", "ru", "pt_BR", "zh_CN", "zh_TW", "ja", "ko", "uk", "tr" };

			var twoLetterISOLanguageName = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
			Logger.Info("Initialize default locale : {0}", twoLetterISOLanguageName);
			Logger.Info("Initialize default locale sys : {0}", System.Globalization.CultureInfo.CurrentCulture);
			Logger.Info("Initialize default locale sys : {0}", System.Globalization.CultureInfo.CurrentUICulture);
			Logger.Info("Initialize default locale sys : {0}", System.Globalization.CultureInfo.CurrentUICulture.DisplayName);
			Logger.Info("Initialize default locale sys : {0}", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
			
			// The system language is used only if it is in the available list: for example, "fr"
			// stays "fr", while an unlisted code becomes "en". A LOCALE line read later by
			// ReadSettings replaces it.
			var localeToForceAtStart = _availableLocales.Contains(twoLetterISOLanguageName) ? twoLetterISOLanguageName : "en";
			SettingsGeneral.LOCALE.Value = localeToForceAtStart;
			Logger.Info("- Forced default language to {0} before the settings are read", localeToForceAtStart);

			_reservedKeys = new List<Tuple<Keys, SettingKeyboard>>(7);
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Up, SettingsKeyboard.KEY_UP));
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Down, SettingsKeyboard.KEY_DOWN));
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Left, SettingsKeyboard.KEY_LEFT));
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Right, SettingsKeyboard.KEY_RIGHT));
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Escape, SettingsKeyboard.KEY_MENU));
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Enter, SettingsKeyboard.KEY_ACTIVATE));
			_reservedKeys.Add(new Tuple<Keys, SettingKeyboard>(Keys.Tab, SettingsKeyboard.KEY_INVENTORY));
		}


		public void ReadSettings() {
			Logger.Debug("Reading settings ...");
			var forceRewriteSettings = false;
			Tuple<Stream, Action> readTuple = null;
			try {
				// Item1 is the stream, and a null stream is treated as a missing file. Item2 is a
				// cleanup action, invoked in the finally block in every case.
				readTuple = StorageManager.Instance.Read(_settingsPath, false, null);
				var stream = readTuple.Item1;
				if (stream == null) {
					Logger.Debug("> No settings : creating default settings file");
					forceRewriteSettings = true;
				} else {
					using (var streamReader = new StreamReader(stream)) {
						Logger.Debug("Parsing settings");
						while (streamReader.Peek() >= 0) {
							var line = streamReader.ReadLine();

							if (!string.IsNullOrWhiteSpace(line)) {
								Logger.Debug(" > " + line);
								try {
									// Only the text between the first and second '=' is kept as
									// the value, so "a=b=c" sets a to "b". A line with an empty
									// key or value is skipped with a warning.
									var split = line.Split('=');
									var key = split[0];
									var value = (split.Length > 1) ? split[1] : null;
									if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value)) {
										Logger.Warn("> Invalid setting");
									} else {
										Setting setting;
										// Lookup order is general, then keyboard, then gamepad;
										// the first group with a matching key takes the value, and
										// the remaining groups are not checked.
										setting = SettingsGeneral.Values.FirstOrDefault(setting => setting.Key == key);
										if (setting != null) {
											setting.Value = value;
											continue;
										}

										setting = SettingsKeyboard.Values.FirstOrDefault(setting => setting.Key == key);
										if (setting != null) {
											setting.Value = value;
											continue;
										}

										setting = SettingsGamepad.Values.FirstOrDefault(setting => setting.Key == key);
										if (setting != null) {
											setting.Value = value;
										}
									}
								} catch (Exception ex) {
									// A failure on one line is logged, and parsing continues with
									// the next line.
									Logger.Error(ex, "Error while reading setting");
								}
							}
						}
					}
				}

				Logger.Debug("Read settings - applying");
				// Values are applied only when DisplayManager.Instance is not null. A volume
				// setting of 50 becomes 0.5f.
				if (DisplayManager.Instance != null) {
					if (SoundMusicComponent.Instance != null) {
						SoundMusicComponent.Instance.MaxSoundVolume = SoundVolume / 100f;
						SoundMusicComponent.Instance.MaxMusicVolume = MusicVolume / 100f;
					}
					if (UiComponent.Instance != null) {
						UiComponent.Instance.InitializeDialogPool();
					}

				}

			} catch (Exception ex) {
				Logger.Error(ex, "Error while loading settings");
			} finally {
				if (readTuple != null && readTuple.Item2 != null) {
					readTuple.Item2.Invoke();
				}
			}

			// Runs after the finally block, so the read's cleanup action has already been invoked
			// before the default file is written.
			if (forceRewriteSettings) {
				Logger.Debug("Force saving vanilla settings");
				SaveSettings();
			}
			// Bindings are applied even when reading failed, using whatever values the settings
			// hold at this point.
			LoadKeySettings();
			LoadButtonSettings();
		}


		public void LoadKeySettings() {
			Logger.Debug("Binding keys to input manager");
			foreach (SettingKeyboard key in SettingsKeyboard.Values) {
				String value;
				try {
					// Reading Value can throw. The default is tried next, and if that also throws,
					// this binding keeps its current codes.
					value = key.Value;
				} catch (Exception) {
					Logger.Warn("Seems that binding {0} has a bad code, trying to use default", key.Key);
					try {
						value = key.DefaultValue;
					} catch (Exception) {
						Logger.Warn("Seems that binding {0} even has a bad default code, smelly thing here", key.Key);
						value = null;
					}
				}

				if (value != null) {
					// Up to three comma-separated integer codes fill Keycode1 to Keycode3. Split
					// always returns at least one element, so the first slot is always tried. For
					// example, "87,38" sets Keycode1 to 87 and Keycode2 to 38 and leaves Keycode3
					// unchanged. A code that fails to parse is logged and skipped.
					var keyBindings = value.Split(',');
					if (keyBindings.Length != 0) {
						try {
							key.InputKey.Keycode1 = (Keys)Int32.Parse(keyBindings[0]);
							Logger.Debug("-Binding key {0} to code {1}", key.InputKey, key.InputKey.Keycode1);
						} catch (Exception) {
							Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad key code : {2}", 0, key.Key, keyBindings[0]);
						}
					}
					if (keyBindings.Length > 1) {
						try {
							key.InputKey.Keycode2 = (Keys)Int32.Parse(keyBindings[1]);
							Logger.Debug("-Binding key {0} to code {1}", key.InputKey, key.InputKey.Keycode2);
						} catch (Exception) {
							Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad key code : {2}", 1, key.Key, keyBindings[1]);
						}
					}
					if (keyBindings.Length > 2) {
						try {
							key.InputKey.Keycode3 = (Keys)Int32.Parse(keyBindings[2]);
							Logger.Debug("-Binding key {0} to code {1}", key.InputKey, key.InputKey.Keycode3);
						} catch (Exception) {
							Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad key code : {2}", 2, key.Key, keyBindings[2]);
						}
					}
				}

				// Sets KeycodeHardcoded on each reserved binding. It runs once per keyboard
				// setting, with the same result each time.
				foreach (var reservedKey in _reservedKeys) {
					reservedKey.Item2.InputKey.KeycodeHardcoded = reservedKey.Item1;
				}
			}

		}

		public void LoadButtonSettings() {
			Logger.Debug("Binding buttons to input manager :");
			InputComponent.Button button;
			// Uses the same three-slot scheme as the keys, but names are parsed into GamepadButton
			// through EnumUtil. Settings with no InputButton are skipped. A failure outside the
			// slots, such as splitting a null Value, is caught by the outer handler for that
			// setting.
			foreach (SettingGamepad readSetting in SettingsGamepad.Values) {
				try {
					button = readSetting.InputButton;
					if (button != null) {

						var buttonBindings = readSetting.Value.Split(',');
						if (buttonBindings.Length != 0) {
							try {
								button.Button1 = EnumUtil.ParseEnum<GamepadButton>(buttonBindings[0], true);
								Logger.Debug("-Binding #{0} for key {1} to button {2}", 1, readSetting.Key, button.Button1);
							} catch (Exception) {
								Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad button code : {2}", 0, readSetting.Key, buttonBindings[0]);
							}
						}
						if (buttonBindings.Length > 1) {
							try {
								button.Button2 = EnumUtil.ParseEnum<GamepadButton>(buttonBindings[1], true);
								Logger.Debug("-Binding #{0} for key {1} to button {2}", 2, readSetting.Key, button.Button2);
							} catch (Exception) {
								Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad button code : {2}", 1, readSetting.Key, buttonBindings[1]);
							}
						}
						if (buttonBindings.Length > 2) {
							try {
								button.Button3 = EnumUtil.ParseEnum<GamepadButton>(buttonBindings[2], true);
								Logger.Debug("-Binding #{0} for key {1} to button {2}", 3, readSetting.Key, button.Button3);
							} catch (Exception) {
								Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad button code : {2}", 2, readSetting.Key, buttonBindings[2]);
							}
						}
					}
				} catch (Exception) {
					Logger.Warn("Seems that binding {0} is wrong", readSetting.Key);
				}
			}
		}


		public void SaveSettings() {
			Logger.Debug("Saving settings ...");
			try {
				// General, keyboard, then gamepad values are written as key=value lines joined by
				// newlines with no trailing newline, which is the format ReadSettings parses.
				var builder = new StringBuilder();
				foreach (var setting in SettingsGeneral.Values) {
					if (builder.Length > 0) {
						builder.Append("\n");
					}
					builder.Append(setting.Key).Append("=").Append(setting.Value);
				}
				foreach (var setting in SettingsKeyboard.Values) {
					builder.Append("\n").Append(setting.Key).Append("=").Append(setting.Value);
				}
				foreach (var setting in SettingsGamepad.Values) {
					builder.Append("\n").Append(setting.Key).Append("=").Append(setting.Value);
				}

				try {
					StorageManager.Instance.WriteBytes(_settingsPath, Encoding.UTF8.GetBytes(builder.ToString()), false, null);
				} catch (Exception e) {
					Logger.Error(e, "Error while saving settings");
				}
				Logger.Debug("Saved settings :");
				Logger.Debug(builder.ToString());
			} catch (Exception e) {
				Logger.Error(e, "Error while saving settings");
			}

		}

		public void ResetKeyboardMappingToDefault() {
			Logger.Debug("Resetting keyboard mapping to default");
			foreach (SettingKeyboard key in SettingsKeyboard.Values) {
				// Only keyboard values are reset and saved. The live InputKey codes change only
				// when LoadKeySettings runs again.
				key.Value = key.DefaultValue;
			}
			SaveSettings();
		}
		public int Gamma {
			get {
				try {
					// A missing or non-numeric value falls back to the default, which is parsed
					// without a guard.
					return int.Parse(SettingsGeneral.GAMMA.Value);
				} catch { }
				return int.Parse(SettingsGeneral.GAMMA.DefaultValue);
			}
		}
		public int MusicVolume {
			get {
				try {
					// The parsed value is passed to MathUtils.Constraint with bounds 0 and 99. The
					// default used after a parse failure is not passed through it.
					return MathUtils.Constraint(int.Parse(SettingsGeneral.MUSIC_VOLUME.Value), 0, 99);
				} catch { }
				return int.Parse(SettingsGeneral.MUSIC_VOLUME.DefaultValue);
			}
		}
		public int SoundVolume {
			get {
				try {
					return MathUtils.Constraint(int.Parse(SettingsGeneral.SOUND_VOLUME.Value), 0, 99);
				} catch { }
				return int.Parse(SettingsGeneral.SOUND_VOLUME.DefaultValue);
			}
		}
		public string Locale {
			get {
				try {
					if (_availableLocales.Contains(SettingsGeneral.LOCALE.Value)) {
						return SettingsGeneral.LOCALE.Value;
					}
				} catch { }
				return SettingsGeneral.LOCALE.DefaultValue;
			}
		}

		public bool TextReveal {
			get {
				try {
					// Matching ignores case: "TRUE" gives true and any other text gives false. A
					// null value throws into the catch and gives true.
					return "true".Equals(SettingsGeneral.TEXT_REVEAL.Value.ToLowerInvariant());
				} catch { }
				return true;
			}
		}

		/// <summary>
		/// Same rule as TextReveal: when the value cannot be read, the result is true.
		/// </summary>
		public bool FirstLaunch {
			get {
				try {
					return "true".Equals(SettingsGeneral.FIRST_LAUNCH.Value.ToLowerInvariant());
				} catch { }
				return true;
			}
		}

		public List<string> AvailableLocales => _availableLocales;
	}
}
