/*
 * Shows a load screen: a scrollable list with one LoadMenuItem per saved state from
 * PersistenceManager, plus a back button and gamepad legends. Display rebuilds the list each time
 * it is shown, appends one extra entry whenever real saves exist, lays the entries out through
 * Scroll and selects the first. Keyboard, gamepad, mouse wheel and the arrow images all act
 * through PreviousItem, NextItem, SelectItem and DeleteItem. These share _itemIndex, where -1
 * means no entry is selected and the back button may hold focus. SelectItem keeps the chosen entry
 * in view by moving _yScroll.
 */
using game.component;
using game.font;
using game.input;
using game.level;
using game.logger;
using game.ninepatch;
using game.persistence;
using game.persistence.pojo;
using game.sound;
using game.story;
using game.text;
using game.texture;
using game.timer;
using game.util;
using System;
using System.Collections.Generic;

namespace game.ui
{
    public class LoadMenu : UiItem
    {
        internal static readonly Logger Logger = LogManager.GetLogger(typeof(LoadMenu));
        
        private static readonly int DefaultZ = 1;
        private static readonly int MenuWidth = 260;
        private static readonly int MenuHeight = 196;

        /// <summary>
        /// Inset of the close button and the list box from the menu's content edge, and the gap
        /// between the stacked parts.
        /// </summary>
        private static int _contentPadding = 4;
        /// <summary>
        /// Gap between consecutive entries when Scroll stacks them.
        /// </summary>
        private static int _itemPadding = 1;
        protected internal readonly BitmapFontData SimpleFont;
        protected readonly BitmapFontData BoldFont;
        protected internal readonly Ninepatch LoadNinepatch;

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;

        private readonly Ninepatch _menu;
        private readonly Ninepatch _title;
        private readonly NinepatchData _menuNinepatchData;
        private readonly Image _arrowDown;
        private readonly Image _arrowUp;
        private readonly TextButton _closeButton;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        /// <summary>
        /// Cleared and refilled in Display, so an entry obtained before a Display call is no longer
        /// in the list afterwards.
        /// </summary>
        private readonly List<LoadMenuItem> _menuItems;

        private readonly ulong _timeInput = 100;
        /// <summary>
        /// GameTimer.TotalMilliseconds at the last Display.
        /// </summary>
        private ulong _timeDisplayed;

        /// <summary>
        /// Index into _menuItems of the selected entry; -1 means no entry is selected, which is the
        /// state while the back button is focused.
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// _yBase is the first entry's Y when the list is not scrolled, set in Display. _yScroll is
        /// that entry's current Y, and Scroll never lets it go below _yBase.
        /// </summary>
        private int _yBase;
        private int _yScroll;
        private Action _closeCallback;

        public LoadMenu() : base("credits-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            // Starts hidden; Display fills the list and shows it.
            Visible = false;
            NinepatchData buttonBackgroundNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            NinepatchData buttonNormalNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData buttonHoverNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            // Must exist before _closeButton.OnEnter below, because InnerCloseButton.OnEnter calls
            // SelectItem, which reads this list. While the list is empty that call changes
            // nothing.
            _menuItems = new List<LoadMenuItem>();

            SimpleFont = BitmapFontsManager.Instance.GetFont();
            BoldFont = BitmapFontsManager.Instance.GetBoldFont();
            
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Microsoft.Xna.Framework.Color.Black);
            AddChildComponent(_blackBackgroundImage);
            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_loadsoul"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);
            
            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MenuWidth, MenuHeight, false);
            AddChildComponent(_menu);
            

            int buttonContentPadding = 2;
            string backButtonText = "<   " + TextManager.Instance.GetText("button.back");
            Label dummyButtonLabel = new Label("dummy", SimpleFont, backButtonText, 0, 0, 0);
            // An InnerCloseButton, so giving it focus also clears the list selection. Its width is
            // the measured back text plus 8 pixels, and its height is one font line plus the
            // ninepatch's vertical insets.
            _closeButton = new InnerCloseButton(this, "back", buttonNormalNinepatchData, buttonHoverNinepatchData, backButtonText, SimpleFont,
                Microsoft.Xna.Framework.Color.White, Blue, _contentPadding + 1, 0, 0,
                dummyButtonLabel.Width + buttonContentPadding * 4, SimpleFont.UiHeight + buttonNormalNinepatchData.InsetBottom + buttonNormalNinepatchData.InsetTop);
            // Starts highlighted so the back button has focus before any list exists.
            _closeButton.OnEnter();
            // With no owner callback, the screen asks UiComponent to hide the current component
            // instead.
            _closeButton.Callback = () =>
            {
                if (_closeCallback != null) _closeCallback();
                else UiComponent.Instance.HideCurrentComponent();
            };
            _menu.AddChildComponent(_closeButton);

            // The list box spans the menu's content width minus padding on both sides, is 146
            // pixels tall, and starts one padding past the close button.
            int lsWidth = _menu.ContentItem.Width - _contentPadding * 2;
            int lsX = _contentPadding;
            int lsHeight = 146;
            int lsY = _closeButton.Y + _closeButton.Height + _contentPadding;

            //************* LOAD
            LoadNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), lsX, lsY, DefaultZ, lsWidth, lsHeight, false);
            _menu.AddChildComponent(LoadNinepatch);
            // Scroll indicators are centred on the list box's width. _arrowDown is centred on the
            // box's Y edge and _arrowUp on the opposite edge. Both start hidden, and Scroll
            // decides when they show.
            _arrowDown = new Image("arrow-down-"+Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DefaultZ);
            _menu.AddChildComponent(_arrowDown);
            _arrowDown.X = (LoadNinepatch.Width - _arrowDown.Width) / 2;
            _arrowDown.Y = LoadNinepatch.Y - _arrowDown.Height / 2;
            _arrowDown.UpdateGeometry(0);
            _arrowDown.Visible = false;
            _arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DefaultZ);
            _menu.AddChildComponent(_arrowUp);
            _arrowUp.X = (LoadNinepatch.Width - _arrowDown.Width) / 2;
            _arrowUp.Y = LoadNinepatch.Y + LoadNinepatch.Height - _arrowDown.Height / 2;
            _arrowUp.UpdateGeometry(0);
            _arrowUp.Visible = false;

            Label titleLabel = new Label("title-text", BoldFont, TextManager.Instance.GetText("button.load").ToUpperInvariant(), 0, 0, 0);
            titleLabel.ColorSet(Blue);
            Image titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_load"), 0, 0, 0);

            int imagePadding = 2;
            // The title box fits the icon, the label, 12 extra pixels and three image paddings. It
            // is as tall as the icon plus the box insets and sits one padding past the list box.
            int titleContainerWidth = titleImage.Width + titleLabel.Width + 12 + imagePadding * 3;
            int titleContainerHeight = titleImage.Height + buttonBackgroundNinepatchData.InsetTop + buttonBackgroundNinepatchData.InsetBottom;
            _title = new Ninepatch("title-container", buttonBackgroundNinepatchData, 0, 0, 0, titleContainerWidth, titleContainerHeight, false);
            _title.X = _contentPadding + 1;
            _title.Y = (int)(LoadNinepatch.Y + LoadNinepatch.Height) + _contentPadding;
            _menu.AddChildComponent(_title);
            _title.AddChildComponent(titleLabel);
            _title.AddChildComponent(titleImage);
            int titleImagePaddedWidth = titleImage.Width + imagePadding * 2;
            // Centres the label in the space to the right of the padded icon. With a 16-pixel
            // icon, padding 2, a 100-pixel box and a 50-pixel label, X = 20 + (100 - 20 - 50) / 2
            // = 35.
            titleLabel.X = titleImagePaddedWidth + (_title.Width - titleImagePaddedWidth - titleLabel.Width) / 2;
            // CJK fonts are offset by 3 pixels instead of 1.
            titleLabel.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
            titleImage.X = imagePadding;
            titleImage.Y = 0;

            BitmapFontData gamepadGamepadFont = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", gamepadGamepadFont, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
            _gamepadTextOk.ColorSet(LegendTextColor);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", gamepadGamepadFont, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
            _gamepadTextCancel.ColorSet(LegendTextColor);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);
            // Legend visibility is decided here, once, from whether a gamepad is present; Display
            // and Update never change it.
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

            SoundFx soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            SoundFx soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            _closeButton.SoundHover = soundHover;
            _closeButton.SoundUse = soundUse;
            

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    // Auto-repeated presses are ignored. The fixed keys (Escape, Delete, End,
                    // Home, Page Down, Page Up) are tested before the configurable bindings, so a
                    // binding on one of those keys never reaches its own branch.
                    if (!e.AutoRepeat)
                    {
                        if (Microsoft.Xna.Framework.Input.Keys.Escape == e.Key)
                        {
                            _closeButton.OnUse();
                            e.Consumed = true;
                        } else if (Microsoft.Xna.Framework.Input.Keys.Delete == e.Key)
                        {
                            // Acts only when an entry is selected, not while the back button is
                            // focused.
                            if (_itemIndex >= 0 && _itemIndex < _menuItems.Count) DeleteItem(_menuItems[_itemIndex]);
                            e.Consumed = true;
                        } else if (Microsoft.Xna.Framework.Input.Keys.End == e.Key)
                        {
                            // With an empty list this passes -1, which selects nothing.
                            SelectItem(_menuItems.Count - 1);
                            e.Consumed = true;
                        } else if (Microsoft.Xna.Framework.Input.Keys.Home == e.Key)
                        {
                            SelectItem(0);
                            e.Consumed = true;
                        } else if (Microsoft.Xna.Framework.Input.Keys.PageDown == e.Key)
                        {
                            // Each page key repeats a single step five times, so it wraps through
                            // the back button exactly as five separate presses would.
                            for (int i = 0; i < 5; i++) NextItem();
                            e.Consumed = true;
                        } else if (Microsoft.Xna.Framework.Input.Keys.PageUp == e.Key)
                        {
                            for (int i = 0; i < 5; i++) PreviousItem();
                            e.Consumed = true;
                        } else if (InputComponent.KEY_UP.IsTriggeredFor(e) || Microsoft.Xna.Framework.Input.Keys.Up == e.Key)
                        {
                            PreviousItem();
                            e.Consumed = true;
                        } else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || Microsoft.Xna.Framework.Input.Keys.Down == e.Key)
                        {
                            NextItem();
                            e.Consumed = true;
                        } else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || Microsoft.Xna.Framework.Input.Keys.Enter == e.Key)
                        {
                            // Uses the back button when it is highlighted and otherwise loads the
                            // selected entry; with neither, nothing happens.
                            if (_closeButton.IsMouseOver()) _closeButton.OnUse();
                            else if (_itemIndex >= 0 && _itemIndex < _menuItems.Count) _menuItems[_itemIndex].Load();
                            e.Consumed = true;
                        }
                    }
                    
                }
            };

            // Mirrors the keyboard. Deleting needs a long press of X rather than a plain press.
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
                        } else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextItem();
                        } else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_closeButton.IsMouseOver()) _closeButton.OnUse();
                            else if (_itemIndex >= 0 && _itemIndex < _menuItems.Count) _menuItems[_itemIndex].Load();
                        } else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                },
                ButtonLongPressedAction = gamepadEvent =>
                {
                    if (gamepadEvent.Button == GamepadButton.X)
                    {
                        if (_itemIndex >= 0 && _itemIndex < _menuItems.Count) DeleteItem(_menuItems[_itemIndex]);
                    }
                }
            };
            // The callback clears the index and the list selection. Hide calls Reset on this
            // adapter through a cast, so MouseListener must stay an InitialMoveMouseAdapter or
            // Hide throws.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _itemIndex = -1;
                SelectItem(-1);
            });
            _arrowDown.MouseListener = new MouseAdapter
            {
                MouseClickedAction = evnt => NextItem()
            };
            _arrowUp.MouseListener = new MouseAdapter
            {
                MouseClickedAction = evnt => PreviousItem()
            };
            // A positive vertical wheel difference selects the next entry and a negative one the
            // previous; zero and non-scroll events are ignored.
            LoadNinepatch.MouseListener = new MouseAdapter
            {
                MouseScrolledAction = evnt =>
                {
                    if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
                    {
                        if (evnt.ScrollVDiff > 0) NextItem();
                        else if (evnt.ScrollVDiff < 0) PreviousItem();
                    }
                }
            };
        }


        /// <summary>
        /// Rebuilds everything on each call, which is also how DeleteItem refreshes the list after
        /// removing a save.
        /// </summary>
        public override void Display()
        {
            // before display
            Update(0);

            // savePojos is walked from its end, and entries are numbered down from the save count.
            // With three saves, savePojos[2] becomes entry 3, [1] entry 2 and [0] entry 1.
            List<SavePojo> savePojos = PersistenceManager.Instance.ListPojoByDate();
            _menuItems.Clear();
            LoadNinepatch.RemoveAllChildComponent();
            int c = 0;
            for (int i = savePojos.Count - 1; i >= 0; i --)
            {
                _menuItems.Add(new LoadMenuItem(this, savePojos[i], savePojos.Count - c++));
            }

            // A LoadMenuItemFake numbered 0 is appended only when real saves exist. Its action
            // does not read a save: it stops sound, resets interactives, persistence and story
            // state, then loads a fixed level.
            if (_menuItems.Count > 0)
            {
                SavePojo fakeSavePojo = new SavePojo();
                DateTime fakeDate = new DateTime(1972, 4, 2, 4, 18, 0);
                fakeSavePojo.Date = TimeUtil.ToUnixTimeMilliseconds(fakeDate);
                fakeSavePojo.GameId = "g l i t c h 0 1";
                fakeSavePojo.Map = "";
                fakeSavePojo.Name = "";
                fakeSavePojo.StoryId = "";
                fakeSavePojo.MapPojo = null;
                Action doLoad = () =>
                {
                    SoundMusicComponent.Instance.StopAll(false);
                    InteractivesComponent.Instance.Reset();
                    PersistenceManager.Instance.ResetCurrentState();

                    StoryManager.Instance.CurrentStoryId = null;
                    StoryManager.Instance.GameId = string.Empty;
                    StoryManager.Instance.TimePlayed = 0;
                    LevelComponent.Instance.ResetCurrentMap();
                    LevelComponent.Instance.LoadLevel("02_Glitch_Memory_Corridor", 5, 5, 0, 0, true, true, true);
                };
                _menuItems.Add(new LoadMenuItemFake(this, fakeSavePojo, doLoad, 0));
            }
            
            // _yBase places the first entry at the far end of the list box's content, using entry
            // 0's height. With content height 140 and 28-pixel entries, _yBase is 112. Scroll(0)
            // then stacks all entries from there, and SelectItem(0) picks the first.
            if (_menuItems.Count > 0)
            {
                foreach (LoadMenuItem loadItem in _menuItems)
                {
                    LoadNinepatch.AddChildComponent(loadItem);
                }
                _yBase = LoadNinepatch.ContentItem.Height - _menuItems[0].Height;
                _yScroll = _yBase;
                Scroll(0);
                SelectItem(0);
            }

            // display
            base.Display();
            // after display
            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Sizes the screen to the parent and centres the background and the menu, shifting the
        /// menu by its ninepatch top inset. Children inside _menu were placed in the constructor,
        /// so only the outer items move here.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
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
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

            // Legends sit 6 pixels before the menu's top edge. The select legend is at the menu's
            // left with its text to the right, and the back legend is at the menu's right with its
            // text to the left. Both texts are centred on the image height.
            int legendY = _menu.Y - _gamepadButtonOk.Height - 6;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = legendY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = legendY + (_gamepadButtonOk.Height - _gamepadTextOk.Height)/2;
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = legendY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;
            
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Moves the first entry's Y by y, clamped so _yScroll never falls below _yBase, then
        /// stacks the entries so each Y is less than the previous by its height plus _itemPadding.
        /// With _yBase 112 and 28-pixel entries, the entries sit at 112, 83, 54, 25 and -4. After
        /// five entries y is -33, which is below -29, so _arrowDown shows. _arrowUp shows whenever
        /// _yScroll is away from _yBase.
        /// </summary>
        private void Scroll(int y)
        {
            if (_yScroll + y < _yBase)
            {
                y = _yBase - _yScroll;
            }
            _yScroll += y;
            y = _yScroll;
            foreach (LoadMenuItem loadItem in _menuItems)
            {
                loadItem.Y = y;
                y -= (loadItem.Height + _itemPadding);
            }
            _arrowUp.Visible = (_yScroll != _yBase);
            _arrowDown.Visible = (y < -29);
        }

        public void SelectItem(int num)
        {
            if (num >= 0 && num < _menuItems.Count)
            {
                SelectItem(_menuItems[num], true);
            }
            else
            {
                SelectItem(null, true);
            }
        }

        /// <summary>
        /// Marks only loadItem as selected, unhighlights the back button, and stores the index (-1
        /// for null or an item not in the list). With autoScroll, an entry with a negative Y is
        /// scrolled until its Y is 0. An entry with a Y above _yBase is moved back in 29-pixel
        /// steps, each clamped by Scroll, until its Y is no more than _yBase.
        /// </summary>
        public void SelectItem(LoadMenuItem loadItem, bool autoScroll)
        {
            if (_menuItems.Count > 0)
            {
                foreach (LoadMenuItem item in _menuItems)
                {
                    item.Selected = item == loadItem;
                    // Runs once per entry, so the back button always ends unhighlighted when the
                    // list is non-empty.
                    _closeButton.OnExit();
                }
                _itemIndex = (_menuItems.IndexOf(loadItem));

                if (autoScroll && loadItem != null)
                {
                    int y = loadItem.Y;
                    if (y < 0)
                    {
                        // Y POSITION IS ABOVE VISIBLE AREA
                        Scroll(-y);
                    }
                    while (loadItem.Y > _yBase)
                    {
                        // Y POSITION IS BELOW VISIBLE AREA
                        Scroll(-29);
                    }
                }
            }
        }

        /// <summary>
        /// From the back button, or from no selection, it jumps to the last entry; at 0 it stays at
        /// 0 without wrapping. With four entries and the back button focused, the index goes to 4
        /// and then becomes 3.
        /// </summary>
        public void PreviousItem()
        {
            if (_menuItems.Count > 0)
            {
                if (_closeButton.IsMouseOver() || _itemIndex < 0)
                {
                    _itemIndex = _menuItems.Count;
                }
                if (_itemIndex != 0)
                {
                    _itemIndex--;
                }
                SelectItem(_itemIndex);
            }
        }

        /// <summary>
        /// Advances unless the last entry is selected. From the last entry, or from index 0 while
        /// entry 0 is not selected, it clears the list selection and focuses the back button. From
        /// -1 the increment lands on 0, so the entries and the back button form one loop.
        /// </summary>
        public void NextItem()
        {
            if (_menuItems.Count > 0)
            {
                if (_itemIndex != 0 || _menuItems[0].Selected)
                {
                    if (_itemIndex != _menuItems.Count - 1)
                    {
                        SelectItem(++_itemIndex);
                        return;
                    }
                }
                SelectItem(-1);
                _closeButton.OnEnter();
            }
        }

        /// <summary>
        /// Saves the index, deletes the save by its StateName and rebuilds through Display, which
        /// reselects entry 0. It then restores the old index, clamped to the new last entry, so
        /// deleting the last entry selects the one before it. If no entries remain, the index is -1
        /// and nothing is selected.
        /// </summary>
        public void DeleteItem(LoadMenuItem itemToDelete)
        {
            int oldItemIndex = _itemIndex;
            string stateName = itemToDelete.StateName;
            PersistenceManager.Instance.DeleteState(stateName);
            Display();
            _itemIndex = oldItemIndex;
            if (_itemIndex >= _menuItems.Count)
            {
                _itemIndex = _menuItems.Count - 1;
            }
            SelectItem(_itemIndex);
        }

        /// <summary>
        /// Turns off input and the screen effect and resets the mouse adapter before the base hides
        /// the item.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        /// <summary>
        /// When this is null, the back button hides the current UI component instead.
        /// </summary>
        public Action CloseCallback
        {
            set => _closeCallback = value;
            get => _closeCallback;
        }

        /// <summary>
        /// A back button that clears the list selection whenever it gains focus, so an entry and
        /// the button are never highlighted together.
        /// </summary>
        private class InnerCloseButton : TextButton
        {
            private LoadMenu _loadMenu;
            public InnerCloseButton(LoadMenu loadMenu, string back, NinepatchData buttonNormalNinepatchData, NinepatchData buttonHoverNinepatchData, string text, BitmapFontData bitmapFontData, Microsoft.Xna.Framework.Color white, Microsoft.Xna.Framework.Color blue, int contentPadding, int i, int i1, int dummyLabelWidth, int simpleFontUiHeight) : base(back, buttonNormalNinepatchData, buttonHoverNinepatchData, text, bitmapFontData, white, blue, contentPadding, i, i1, dummyLabelWidth, simpleFontUiHeight)
            {
                _loadMenu = loadMenu;
            }

            /// <summary>
            /// SelectItem calls OnExit on this button, so it must run before base.OnEnter;
            /// otherwise the button would end unhighlighted.
            /// </summary>
            public override void OnEnter()
            {
                _loadMenu.SelectItem(null, true);
                base.OnEnter();
            }
        }
    }
}
