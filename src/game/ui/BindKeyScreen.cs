using System;
using System.Collections.Generic;
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.setting;
using game.sound;
using game.text;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui {
    public class BindKeyScreen : UiItem {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BindKeyScreen));

        private static readonly int DefaultZ = 1;
        private static readonly int MenuWidth = 330;
        private static readonly int MenuHeight = 220;
        private static readonly int MenuOffset = 4;

        private static readonly int ButtonWidth = 70;
        private static readonly int ButtonHeight = 14;
        private static readonly int ButtonSeparate = 8;

        private readonly Ninepatch _menu;
        private readonly Ninepatch _popup;
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Ninepatch _title;
        private readonly TextButton _exitButton;
        private readonly List<TextButton> _buttons = new List<TextButton>();
        private readonly int _buttonHeight;

        private bool _pollingKey;
        private SettingKeyboard? _bindingSetting;
        private int _indexSetting;
        private string? _pressedKey;
        private SettingKeyboard? _alreadyBoundSetting;
        private BitmapText _popupTextBind;
        private BitmapText _popupTextCurrent;
        private BitmapText? _popupTextUsed;

        private int _indexSelectedButton = -1;

        public BindKeyScreen() : base("bind-key-wizard", 0, 0, DefaultZ, 10000, 10000) {
            Visible = false;

            var pinkNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var testNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var blueNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            var uiBitmapFont = BitmapFontsManager.Instance.GetFont();
            var titleBitmapFont = BitmapFontsManager.Instance.GetBoldFont();
            var soundOptionIndex = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var soundAccept = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

            _buttonHeight = uiBitmapFont.UiHeight + testNinepatchData.InsetBottom + testNinepatchData.InsetTop;

            // Black Background
            _blackBackgroundImage = new Image("black-background",
                TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black, false);
            AddChildComponent(_blackBackgroundImage);

            // Background
            _backgroundImage = new Image("background",
                TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            // Menu
            _menu = new Ninepatch(
                "menu-ninepatch",
                NinepatchManager.Instance.GetNinepatchData("ui_container_blue"),
                0, 0,
                DefaultZ,
                MenuWidth, MenuHeight);
            AddChildComponent(_menu);

            for (var i = 0; i < SettingsKeyboard.Values.Length; i++) {
                var setting = SettingsKeyboard.Values[i];

                var height = MenuOffset + (SettingsKeyboard.Values.Length - i + 1) * (_buttonHeight + 1);
                var textBind =
                    new Label("label-" + setting.Key,
                        uiBitmapFont, TextManager.Instance.GetText(setting.Key),
                        MenuOffset, height);
                _menu.AddChildComponent(textBind);

                var textFront =
                    new Label("", uiBitmapFont,
                        ":",
                        156, height);
                _menu.AddChildComponent(textFront);

                var hardcoded = (int)setting.InputKey.KeycodeHardcoded != 0;

                var buttonFirst = new BindButton(this, setting, hardcoded ? 0 : 1) {
                    X = 166,
                    Y = height,
                    SoundHover = hardcoded ? null : soundOptionIndex,
                    SoundUse = hardcoded ? null : soundAccept
                };
                _menu.AddChildComponent(buttonFirst);

                // Hardcoded keys are not selectable when navigating
                if (!hardcoded) {
                    _buttons.Add(buttonFirst);
                }

                var buttonLast = new BindButton(this, setting, hardcoded ? 1 : 2) {
                    X = 242,
                    Y = height,
                    SoundHover = soundOptionIndex,
                    SoundUse = soundAccept
                };
                _menu.AddChildComponent(buttonLast);
                _buttons.Add(buttonLast);
            }
            
            _exitButton = new TextButton(
                "done",
                testNinepatchData,
                blueNinepatchData,
                TextManager.Instance.GetText("button.done"),
                uiBitmapFont,
                Color.White, Pink,
                MenuOffset, MenuOffset,
                0,
                ButtonWidth, _buttonHeight);
            _menu.AddChildComponent(_exitButton);
            _buttons.Add(_exitButton);
            _exitButton.Callback = () => Done();
            _exitButton.SoundHover = soundOptionIndex;
            _exitButton.SoundUse = soundAccept;

            var titleText = new Label("title-text",
                titleBitmapFont,
                TextManager.Instance.GetText("text.options.controls.keys").ToUpperInvariant(),
                0, 0,
                0);
            titleText.ColorSet(Blue, false);

            var titleImage = new Image("title-image",
                TextureManager.Instance.GetTexture("ui_ico_menu"),
                0, 0,
                0);

            var padding = 2;
            var contentWidth = titleImage.Width + titleText.Width + 12 + padding * 3;
            var contentHeight = titleImage.Height + pinkNinepatchData.InsetTop + pinkNinepatchData.InsetBottom;
            _title = new Ninepatch(
                "title-container",
                pinkNinepatchData,
                0, 0,
                0,
                contentWidth, contentHeight);
            _title.X = MenuOffset;
            _title.Y = _menu.Height - _title.Height - 14;
            _menu.AddChildComponent(_title);
            _title.AddChildComponent(titleText);
            _title.AddChildComponent(titleImage);

            var imageTextX = titleImage.Width + padding * 2;
            titleText.X = imageTextX + (_title.Width - imageTextX - titleText.Width) / 2;
            titleText.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
            titleImage.X = padding;
            titleImage.Y = 0;

            _popup = new Ninepatch(
                "popup-ninepatch",
                NinepatchManager.Instance.GetNinepatchData("ui_container_blue"),
                0, 0,
                DefaultZ,
                (int)(MenuWidth * 2f), MenuHeight / 2);
            AddChildComponent(_popup);
            _popup.Visible = false;

            _popupTextBind = new BitmapText("popup-text",
                uiBitmapFont,
                "",
                0, 0,
                DefaultZ,
                (int)(MenuWidth * .9f));
            _popupTextBind.SetAlignCenter();
            _popup.AddChildComponent(_popupTextBind);

            _popupTextCurrent = new BitmapText("popup-text",
                uiBitmapFont,
                "",
                0, 0,
                DefaultZ,
                (int)(MenuWidth * .9f));
            _popupTextCurrent.SetAlignCenter();
            _popup.AddChildComponent(_popupTextCurrent);

            _popupTextUsed = new BitmapText("popup-text",
                uiBitmapFont,
                "",
                0, 0,
                DefaultZ,
                (int)(MenuWidth * .9f));
            _popupTextUsed.SetAlignCenter();
            _popup.AddChildComponent(_popupTextUsed);

            // Adapters
            GamepadListener = new GamepadAdapter {
                ButtonPressedAction = e => { Done(); }
            };
            KeyListener = new KeyAdapter {
                KeyPressedAction = e => {
                    Logger.Debug("receiving key : {0}", e);

                    if (!e.AutoRepeat) {
                        if (_pollingKey) {
                            //Pressed Back
                            if (e.Key == Keys.Escape) {
                                ClosePopup();
                                e.Consumed = true;
                                return;
                            }

                            //Reset Used Keys
                            _alreadyBoundSetting = null;
                            _pressedKey = null;
                            foreach (var setting in SettingsKeyboard.Values) {
                                if (setting.InputKey.IsTriggeredFor(e)) {
                                    _alreadyBoundSetting = setting;
                                    break;
                                }
                            }

                            //Update Popup Key Used
                            if (_alreadyBoundSetting != null) {
                                _pressedKey = e.Key.ToString();
                                if (_alreadyBoundSetting == _bindingSetting) {
                                    ClosePopup();
                                    return;
                                }
                                UpdatePopupText();
                                return;
                            }

                            if (_bindingSetting.InputKey.KeycodeHardcoded != 0) {
                                _bindingSetting.Value = ((int)e.Key).ToString();
                            }
                            else {
                                var currentKey1 = _bindingSetting.InputKey.Keycode1;
                                var currentKey2 = _bindingSetting.InputKey.Keycode2;

                                if (_indexSetting == 1) {
                                    if ((int)currentKey2 == 0) {
                                        _bindingSetting.Value = ((int)e.Key).ToString();
                                    }
                                    else {
                                        _bindingSetting.Value = $"{(int)e.Key},{(int)currentKey2}";
                                    }
                                }
                                else if (_indexSetting == 2) {
                                    if ((int)currentKey1 == 0) {
                                        _bindingSetting.Value = ((int)e.Key).ToString();
                                    }
                                    else {
                                        _bindingSetting.Value = $"{(int)currentKey1},{(int)e.Key}";
                                    }
                                }
                            }

                            SettingsManager.Instance.SaveSettings();
                            SettingsManager.Instance.LoadKeySettings();

                            ClosePopup();
                        }
                        else {
                            //Pressed Back
                            if (e.Key == Keys.Escape) {
                                _exitButton.OnUse();
                                e.Consumed = true;
                                return;
                            }

                            //Navigate
                            if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up) {
                                PreviousButton();
                                e.Consumed = true;
                            }
                            else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down) {
                                NextButton();
                                e.Consumed = true;
                            }
                            else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter) {
                                if (_indexSelectedButton >= 0) {
                                    _buttons[_indexSelectedButton].OnUse();
                                }
                                e.Consumed = true;
                            }
                        }
                    }
                }
            };
        }

        public override void Display() {
            UpdateBindButtons();

            Update(0);

            base.Display();

            Inputable = true;
            UiComponent.Instance.SetEffectCrt();
        }

        public override void Update(int elapsedMilliseconds) {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = 0;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            _menu.X = (Width - _menu.Width) / 2;
            _menu.Y = (Height - _menu.Height) / 2;

            _popup.X = (Width - _popup.Width) / 2;
            _popup.Y = (Height - _popup.Height) / 2;
            base.Update(elapsedMilliseconds);
        }

        private void UpdateBindButtons() {
            foreach (var button in _buttons) {
                if (button is BindButton) {
                    ((BindButton)button).UpdateText();
                }
            }
        }

        private void OpenPopup() {
            _menu.Visible = false;
            _popup.Visible = true;
            _pollingKey = true;
            _alreadyBoundSetting = null;

            UpdatePopupText();
        }

        private void UpdatePopupText() {
            _popupTextBind.Text = string.Format(TextManager.Instance.GetText("input.wizard.key.bind"), TextManager.Instance.GetText(_bindingSetting.Key));
            
            _popupTextCurrent.Text = string.Format(TextManager.Instance.GetText("input.wizard.key.current"), TextManager.Instance.GetText(GetSettingText(_bindingSetting, _indexSetting)));

            if (_alreadyBoundSetting != null) {
                _popupTextUsed.Text = string.Format(TextManager.Instance.GetText("input.wizard.key.used"), _pressedKey, TextManager.Instance.GetText(_alreadyBoundSetting.Key));
                _popupTextUsed.Visible = true;
            }
            else {
                _popupTextUsed.Visible = false;
            }

            //Update Popup Text Position
            _popupTextBind.Update(0);
            _popupTextCurrent.Update(0);
            _popupTextUsed.Update(0);

            _popupTextBind.X = (_popup.Width - _popupTextBind.Width) / 2;
            _popupTextBind.Y = (_popup.Height - _popupTextBind.Height) / 2;

            _popupTextCurrent.X = (_popup.Width - _popupTextCurrent.Width) / 2;
            _popupTextCurrent.Y = _popupTextBind.Y - BitmapFontsManager.Instance.GetFont().LineHeight * 2;

            _popupTextUsed.X = (_popup.Width - _popupTextUsed.Width) / 2;
            _popupTextUsed.Y = _popupTextCurrent.Y - BitmapFontsManager.Instance.GetFont().LineHeight * 2;
        }

        private void ClosePopup() {
            _menu.Visible = true;
            _popup.Visible = false;
            _pollingKey = false;
            _bindingSetting = null;
            _alreadyBoundSetting = null;
            _pressedKey = null;

            UpdateBindButtons();
        }

        public override void Hide() {
            _indexSelectedButton = -1;
            Inputable = false;
            UiComponent.Instance.SetEffectNone();

            base.Hide();
        }

        private static string? GetSettingText(SettingKeyboard setting, int code) {
            return code switch {
                0 => setting.InputKey.KeycodeHardcoded.ToString(),
                1 => setting.InputKey.Keycode1.ToString(),
                2 => setting.InputKey.Keycode2.ToString(),
                3 => setting.InputKey.Keycode3.ToString(),
                _ => null
            };
        }

        public override TextureAtlas? TextureAtlas => UiComponent.UiAtlas;

        private void Done() {
            SettingsManager.Instance.SaveSettings();
            SettingsManager.Instance.LoadKeySettings();
            _indexSelectedButton = -1;
            if (_closeCallback != null) {
                _closeCallback.Invoke();
            }
            else {
                UiComponent.Instance.ShowInGameMenu();
            }
        }

        public void SelectButton(int num) {
            if (num >= 0 && num < _buttons.Count) {
                SelectButton(_buttons[num]);
            }
            else {
                SelectButton((TextButton)null);
            }
        }

        public void SelectButton(TextButton? selectedButton) {
            if (_buttons.Count > 0) {
                foreach (var button in _buttons) {
                    if (button == selectedButton) {
                        button.OnEnter();
                    }
                    else {
                        button.OnExit();
                    }
                }

                _indexSelectedButton = _buttons.IndexOf(selectedButton);
            }
        }

        public void PreviousButton() {
            if (_buttons.Count > 0) {
                if (_indexSelectedButton > 0) {
                    _indexSelectedButton--;
                }
                else {
                    _indexSelectedButton = _buttons.Count - 1;
                }

                SelectButton(_indexSelectedButton);
                if (_buttons[_indexSelectedButton].Visible == false) {
                    PreviousButton();
                }
            }
        }

        public void NextButton() {
            if (_buttons.Count > 0) {
                if (_indexSelectedButton != _buttons.Count - 1) {
                    _indexSelectedButton++;
                }
                else {
                    _indexSelectedButton = 0;
                }

                SelectButton(_indexSelectedButton);
                if (_buttons[_indexSelectedButton].Visible == false) {
                    NextButton();
                }
            }
        }

        public Action? CloseCallback {
            get => _closeCallback;
            set => _closeCallback = value;
        }

        private Action? _closeCallback;

        private class BindButton : TextButton {
            private readonly BindKeyScreen _screen;
            private readonly SettingKeyboard _setting;
            private readonly int _indexSetting;

            internal BindButton(BindKeyScreen screen, SettingKeyboard setting, int indexSetting) :
                base(
                    "button-" + setting.Key, 
                    NinepatchManager.Instance.GetNinepatchData("ui_box_pink"),
                    NinepatchManager.Instance.GetNinepatchData("ui_box_blue"),
                    GetSettingText(setting, indexSetting), 
                    BitmapFontsManager.Instance.GetFont(),
                    Color.White, UiItem.Pink,
                    0, 0, 0, 
                    ButtonWidth, ButtonHeight) {
                _screen = screen;
                _setting = setting;
                _indexSetting = indexSetting;

                if (indexSetting == 0) {
                    Inputable = false;
                    ColorSet(Color.Gray, true);
                }
                else {
                    Callback = () => {
                        _screen._bindingSetting = setting;
                        _screen._indexSetting = _indexSetting;
                        _screen.OpenPopup();
                    };
                }
            }

            internal void UpdateText() {
                SetText(GetSettingText(_setting, _indexSetting));
            }
        }
    }
}
