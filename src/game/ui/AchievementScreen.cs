/*
 * Shows a full-screen list of achievements inside a centered menu with a back button, a title, a
 * progress count and gamepad legends. The constructor builds the fixed widgets once and wires
 * keyboard, gamepad, mouse and wheel input to PreviousItem, NextItem and the close button. Display
 * then rebuilds the AchievementItem rows from AchievementManager, resets the scroll and selects
 * the first row, while Update recenters the layout to the parent's size. Selection is tracked by
 * _itemIndex, where -1 means no row is selected and focus can rest on the close button; Scroll
 * repositions the rows from _yScroll, which is kept from falling below _yBase.
 */
using System;
using System.Collections.Generic;
using game.font;
using game.input;
using game.ninepatch;
using game.sound;
using game.sprite;
using game.text;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.manager;

namespace game.ui
{
    public class AchievementScreen : UiItem
    {
        internal static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(AchievementScreen));

        List<AchievementItem> _achievementItems;
        BitmapFontData _simpleFont;
        BitmapFontData _boldFont;
        NinepatchData _menuNinepatchData;
        Ninepatch _achNinepatch;
        Label _progressLabel;
        ulong _timeDisplayed;

        Image _blackBackgroundImage;
        Image _backgroundImage;
        Ninepatch _menu;

        Ninepatch _title;
        Image _arrowDown;
        Image _arrowUp;
        TextButton _closeButton;

        Image _gamepadButtonOk;
        Label _gamepadTextOk;
        Image _gamepadButtonCancel;
        Label _gamepadTextCancel;

        /// <summary>
        /// Index of the selected row in _achievementItems, or -1 when none is; SelectItem keeps it
        /// in step with the rows' Selected flags.
        /// </summary>
        int _itemIndex;
        /// <summary>
        /// Y of the first row when the list is at its base position; Scroll clamps _yScroll so it
        /// does not go under this value.
        /// </summary>
        int _yBase;
        int _yScroll;
        /// <summary>
        /// Run by the close button; when it is null, closing does nothing here.
        /// </summary>
        Action _closeCallback;

        static readonly int DefaultZ = 1;

        static readonly int MenuWidth = 300;
        static readonly int MenuHeight = 224;
        static int _contentPadding = 4;
        static int _itemPadding = 1;

        ulong _timeInput = 100;

        public AchievementScreen() : base("achievements-container", 0, 0, DefaultZ, 1000, 1000)
        {
            base.Visible = false;

            NinepatchData in1 = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            NinepatchData out1 = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData out0 = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            _achievementItems = new List<AchievementItem>();

            _simpleFont = BitmapFontsManager.Instance.GetFont();
            _boldFont = BitmapFontsManager.Instance.GetBoldFont();

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_loadsoul"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MenuWidth, MenuHeight, false);
            AddChildComponent(_menu);

            { // create back button
                int paddingY = 2;
                String backText = "<   " + TextManager.Instance.GetText("button.back");
                // This label is only measured to size the button: the width is the text width plus
                // 8, and the height is one font line plus the pink box's insets.
                Label dummyLabel = new Label("dummy", _simpleFont, backText, 0, 0);
                _closeButton = new InnerCloseButton(this, "back", out1, out0, backText, _simpleFont, Color.White, Blue, _contentPadding + 1, 0, 0, dummyLabel.Width + paddingY * 4, _simpleFont.UiHeight + out1.InsetBottom + out1.InsetTop);
                // Starts with the close button focused; the override's SelectItem call has no
                // effect yet because no rows exist.
                _closeButton.OnEnter();
                _closeButton.Callback = delegate
                {
                    if (_closeCallback != null)
                    {
                        _closeCallback();
                    }
                };
                _menu.AddChildComponent(_closeButton);
            }

            {
                int width = _menu.ContentItem.Width - (_contentPadding * 2);
                int x = _contentPadding;
                int height = MenuHeight - 50;
                // The list panel is stacked after the close button along Y, and the title is later
                // stacked after the list.
                int y = _closeButton.Y + _closeButton.Height + _contentPadding;
                _achNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), x, y, DefaultZ, width, height, false);
                _menu.AddChildComponent(_achNinepatch);

                _arrowDown = new Image("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DefaultZ);
                _menu.AddChildComponent(_arrowDown);
                // Both arrows are centered on the list panel's edges, each half overlapping it:
                // the down arrow on the low-Y edge and the up arrow on the high-Y edge. They start
                // hidden, and Scroll toggles them.
                _arrowDown.X = (_achNinepatch.Width - _arrowDown.Width) / 2;
                _arrowDown.Y = _achNinepatch.Y - (_arrowDown.Height / 2);
                _arrowDown.UpdateGeometry();
                _arrowDown.Visible = false;

                _arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DefaultZ);
                _menu.AddChildComponent(_arrowUp);
                _arrowUp.X = (_achNinepatch.Width - _arrowDown.Width) / 2;
                _arrowUp.Y = _achNinepatch.Y + _achNinepatch.Height - (_arrowDown.Height / 2);
                _arrowUp.UpdateGeometry();
                _arrowUp.Visible = false;
            }

            Label title = new Label("title-text", _boldFont, TextManager.Instance.GetText("achievements.title").ToUpperInvariant());
            title.ColorSet(Blue);
            Image titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_load"));
            { // title
                int padX = 2;
                int containerWidth = titleImage.Width + title.Width + 12 + (padX * 3);
                int containerHeight = titleImage.Height + in1.InsetTop + in1.InsetBottom;
                _title = new Ninepatch("title-container", in1, 0, 0, 0, containerWidth, containerHeight, false);
                _title.X = _contentPadding + 1;
                _title.Y = _achNinepatch.Y + _achNinepatch.Height + _contentPadding;
                _menu.AddChildComponent(_title);
                _title.AddChildComponent(title);
                _title.AddChildComponent(titleImage);
                int titlePaddingX = titleImage.Width + (padX * 2);
                // The title text is centered in the space to the right of the icon. The container
                // is icon + text + 18 wide and the icon area is icon + 4, so the leftover is
                // always 14 and the text sits 7 px from each side.
                title.X = titlePaddingX + ((_title.Width - titlePaddingX - title.Width) / 2);
                title.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
                titleImage.X = padX;
                titleImage.Y = 0;
            }

            {
                BitmapFontData font = BitmapFontsManager.Instance.GetFont();
                _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
                AddChildComponent(_gamepadButtonOk);
                _gamepadTextOk = new Label("legend_ok_text", font, " : " + TextManager.Instance.GetText("button.select"));
                _gamepadTextOk.ColorSet(LegendTextColor, false);
                _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
                AddChildComponent(_gamepadTextOk);

                _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
                AddChildComponent(_gamepadButtonCancel);
                _gamepadTextCancel = new Label("legend_cancel_text", font, TextManager.Instance.GetText("button.back") + " : ");
                _gamepadTextCancel.ColorSet(LegendTextColor, false);
                _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
                AddChildComponent(_gamepadTextCancel);
                // Legend visibility is decided once here from whether a gamepad is present, not
                // again on each Display.
                if (GamepadManager.Instance.HasGamepad)
                {
                    _gamepadButtonOk.Visible = true;
                    _gamepadTextOk.Visible = true;
                    _gamepadButtonCancel.Visible = true;
                    _gamepadTextCancel.Visible = true;
                }
                else
                {
                    _gamepadButtonOk.Visible = false;
                    _gamepadTextOk.Visible = false;
                    _gamepadButtonCancel.Visible = false;
                    _gamepadTextCancel.Visible = false;
                }
            }

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    Logger.Trace("receiving key : {0}", e);

                    // Auto-repeated presses are ignored, so holding a key moves the selection by
                    // one step only.
                    if (!e.AutoRepeat)
                    {
                        if (e.Key == Keys.Escape)
                        {
                            _closeButton.OnUse();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                        {
                            PreviousItem();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                        {
                            NextItem();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter)
                        {
                            // Confirm uses the close button only while the mouse is over it.
                            // Otherwise, in debug mode with Ctrl, Alt and Shift held, it unlocks
                            // the selected row. The key is consumed in either case.
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else if (Game.Debug && e.AltDown && e.CtrlDown && e.ShiftDown && _itemIndex >= 0)
                            {
                                _achievementItems[_itemIndex].Unlock();
                            }
                            e.Consumed = true;
                        }
                    }
                }
            };
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    if (!gamepadEvent.AutoRepeat)
                    {
                        Logger.Trace("receiving button : {0}", gamepadEvent);
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                        {
                            PreviousItem();
                        }
                        else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextItem();
                        }
                        else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                        else if (InputComponent.BUTTON_ACTIVATE.IsTriggeredFor(gamepadEvent))
                        {
                            // Gamepad activate only acts in debug mode, where it unlocks the
                            // selected row; the index check skips it when nothing is selected.
                            if (Game.Debug && _itemIndex >= 0)
                            {
                                _achievementItems[_itemIndex].Unlock();
                            }
                        }
                    }
                }
            };

            // When this adapter runs its action, the row selection is cleared; Hide resets the
            // adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _itemIndex = -1;
                SelectItem(-1);
            });
            _arrowDown.MouseListener = new MouseAdapter
            {
                MouseClickedAction = evnt =>
                {
                    NextItem();
                }
            };
            _arrowUp.MouseListener = new MouseAdapter
            {
                MouseClickedAction = evnt =>
                {
                    PreviousItem();
                }
            };
            _menu.ContentItem.MouseListener = new MouseAdapter()
            {
                MouseScrolledAction = evnt =>
                {
                    // A positive vertical wheel difference steps to the next row and a negative
                    // one to the previous row.
                    if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
                    {
                        if (evnt.ScrollVDiff > 0)
                        {
                            NextItem();
                        }
                        else if (evnt.ScrollVDiff < 0)
                        {
                            PreviousItem();
                        }
                    }
                }
            };

            { // sound
                SoundFx soundFxSwitch = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
                SoundFx soundFxActivate = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
                _closeButton.SoundHover = soundFxSwitch;
                _closeButton.SoundUse = soundFxActivate;
            }
        }

        public override void Display()
        {
            // Update runs first so the screen and its layout match the parent's size before the
            // screen is shown.
            Update(0);

            Dictionary<String, bool> achievementsObtained = AchievementManager.Instance.ListAchievements();
            // Rows are rebuilt from scratch on every Display, and the old ones are removed from
            // the panel, so reopening shows the manager's current list without duplicate rows.
            _achievementItems.Clear();
            _achNinepatch.RemoveAllChildComponent();
            int unlockedCount = 0;
            if (achievementsObtained != null)
            {
                foreach (KeyValuePair<String, bool> keyValue in achievementsObtained)
                {
                    // Each row's content is three font lines tall and as wide as the panel's
                    // content area, with the description shown.
                    _achievementItems.Add(new AchievementItem(this, $"ach-item-{keyValue.Key}", keyValue.Key, keyValue.Value, BitmapFontsManager.Instance.GetFont().UiHeight * 3, _achNinepatch.ContentItem.Width, true));
                    if (keyValue.Value)
                    {
                        unlockedCount++;
                    }
                }
            }

            if (_achievementItems.Count > 0)
            {
                foreach (var loadItem in _achievementItems)
                {
                    _achNinepatch.AddChildComponent(loadItem);
                }
                // The first row's top edge meets the panel's top when its Y is the content height
                // minus the row height; e.g. 170 - 40 gives a _yBase of 130.
                _yBase = _achNinepatch.ContentItem.Height - _achievementItems[0].Height;
                _yScroll = _yBase;
                Scroll(0);
                // Scroll(0) lays the rows out at the base position before the first row is
                // selected.
                SelectItem(0);
            }

            // Any earlier progress label is removed first, so reopening does not stack labels.
            if(_progressLabel != null)
            {
                _menu.RemoveChildComponent(_progressLabel);
            }
            // With no achievements the label reads 0/0 and, because 0 equals 0, it is colored pink
            // like a fully completed list.
            _progressLabel = new Label("progress-text", _boldFont, $"{unlockedCount}/{_achievementItems.Count}");
            _progressLabel.ColorSet(unlockedCount == _achievementItems.Count ? Pink : Color.White);
            // Right-aligned with the list panel and bottom-aligned with the title box.
            _progressLabel.X = _achNinepatch.X +_achNinepatch.Width - _progressLabel.Width;
            _progressLabel.Y = _title.Y + _title.Height - _progressLabel.Height;
            _menu.AddChildComponent(_progressLabel);

            base.Display();
            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;
            UiComponent.Instance.SetEffectCrt();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The screen always fills its parent, so ParentItem must be set before Update runs,
            // including the call made from Display.
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            _menu.X = (Width - _menu.Width) / 2;
            // The menu is centered and then shifted by the container's top inset.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

            {
                // The legends sit 6 px beyond the menu's low-Y edge. The OK text follows its icon
                // at the left edge, and the cancel text ends where its icon starts at the right
                // edge.
                int y = _menu.Y - _gamepadButtonOk.Height - 6;
                _gamepadButtonOk.X = _menu.X;
                _gamepadButtonOk.Y = y;
                _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
                _gamepadTextOk.Y = y + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
                _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
                _gamepadButtonCancel.Y = _gamepadButtonOk.Y;
                _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
                _gamepadTextCancel.Y = _gamepadTextOk.Y;
            }

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Moves the list by y and lays every row out from _yScroll, each one row height plus 1 px
        /// lower than the previous. A move that would take _yScroll under _yBase is clamped to stop
        /// exactly at _yBase, and there is no upper limit. E.g. with a _yBase of 130 and a _yScroll
        /// of 135, Scroll(-29) becomes Scroll(-5), and 40 px rows then land at 130, 89, 48 and so
        /// on.
        /// </summary>
        void Scroll(int y)
        {
            if (_yScroll + y < _yBase)
            {
                y = _yBase - _yScroll;
            }
            _yScroll += y;
            y = _yScroll;
            foreach (AchievementItem loadItem in _achievementItems)
            {
                loadItem.Y = y;
                y -= loadItem.Height + _itemPadding;
            }

            // The up arrow shows once the list has moved off its base. The down arrow shows while
            // the position after the last row is more than 29 below zero; with five 40 px rows
            // starting at 130, y ends at 130 - 5 * 41 = -75, so it shows.
            _arrowUp.Visible = _yScroll != _yBase;
            _arrowDown.Visible = y < -29;
        }

        /// <summary>
        /// Out-of-range numbers, including -1, clear the selection.
        /// </summary>
        public void SelectItem(int num)
        {
            if (num >= 0 && num < _achievementItems.Count)
            {
                SelectItem(_achievementItems[num], true);
            }
            else
            {
                SelectItem(null, true);
            }
        }

        /// <summary>
        /// Marks only loadItem as selected, takes hover off the close button and records its index
        /// (-1 for null or a row not in the list). With autoScroll, a row whose Y is below 0 is
        /// raised until its Y is 0, and a row above _yBase is lowered in 29 px steps. That loop
        /// ends because clamping stops at _yBase, where the first row sits at _yBase and the others
        /// lower. Nothing happens when the list is empty.
        /// </summary>
        public void SelectItem(AchievementItem loadItem, bool autoScroll)
        {
            if (_achievementItems.Count > 0)
            {
                foreach (AchievementItem ach in _achievementItems)
                {
                    ach.Selected = ach == loadItem;
                    _closeButton.OnExit();
                }
                _itemIndex = _achievementItems.IndexOf(loadItem);
                if (autoScroll && loadItem != null)
                {
                    if (loadItem.Y < 0)
                    {
                        Scroll(-loadItem.Y);
                    }
                    while (loadItem.Y > _yBase)
                    {
                        Scroll(-29);
                    }
                }
            }
        }

        public void PreviousItem()
        {
            if (_achievementItems.Count > 0)
            {
                // From the close button, or with nothing selected, the index jumps past the end so
                // the decrement lands on the last row; e.g. with 5 rows, -1 becomes 5 and then 4.
                // At row 0 the selection stays on row 0.
                if (_closeButton.IsMouseOver() || _itemIndex < 0)
                {
                    _itemIndex = _achievementItems.Count;
                }
                if (_itemIndex != 0)
                {
                    _itemIndex--;
                }
                SelectItem(_itemIndex);
            }
        }

        public void NextItem()
        {
            if (_achievementItems.Count > 0)
            {
                // Advances one row unless the last row is selected. From the last row, or from
                // index 0 when row 0 is not actually selected, the selection is cleared and focus
                // moves to the close button. Since the index is then -1, the next call selects row
                // 0, so the cycle runs through the rows, then the close button, then the first
                // row.
                if (_itemIndex != 0 || _achievementItems[0].Selected)
                {
                    if (_itemIndex != _achievementItems.Count - 1)
                    {
                        SelectItem(++_itemIndex);
                        return;
                    }
                }
                SelectItem(-1);
                _closeButton.OnEnter();
            }
        }

        public override void Hide()
        {
            // Input is turned off and the CRT effect set by Display is removed before hiding; the
            // cast requires MouseListener to still be the InitialMoveMouseAdapter set in the
            // constructor.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        public Action CloseCallback { get => _closeCallback; set => _closeCallback = value; }

        /// <summary>
        /// Back button for this screen: when it gains focus, it first clears the row selection so a
        /// row and the button are not highlighted together.
        /// </summary>
        private class InnerCloseButton : TextButton
        {
            private AchievementScreen _screen;

            public InnerCloseButton(AchievementScreen screen, String back, NinepatchData buttonNormalNinepatchData, NinepatchData buttonHoverNinepatchData, String text, BitmapFontData BitmapFontData, Color white, Color blue, int contentPadding, int i, int i1, int dummyLabelWidth, int simpleFontUiHeight) : 
                base(back, buttonNormalNinepatchData, buttonHoverNinepatchData, text, BitmapFontData, white, blue, contentPadding, i, i1, dummyLabelWidth, simpleFontUiHeight)
            {
                _screen = screen;
            }

            public override void OnEnter()
            {
                _screen.SelectItem(null, true);
                base.OnEnter();
            }
        }
    }
}
