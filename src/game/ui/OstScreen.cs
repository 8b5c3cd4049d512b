/*
 * Implements a full-screen soundtrack player: a centred menu panel with a back button, a buy
 * button, a scrolling list of OstItem rows and a title, drawn over a black fill and background
 * art, with gamepad legends. Keyboard, gamepad, mouse wheel and arrow clicks all move one shared
 * selection index, and stepping past either end of the list lands on the back button, then
 * continues from the other end. Playing a row stops the first music channel and starts that track
 * once, without looping. Update polls about once a second and, when the channel has gone quiet,
 * moves on to the next row, wrapping to the first. Display attaches the rows, sets the scroll base
 * and selects the first row, so it must run before the screen is used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.font;
using game.input;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using game.util;
using System;
using System.Collections.Generic;
using game.logger;
using game.timer;

namespace game.ui
{
    public class OstScreen : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(OstScreen));

        /// <summary>
        /// Read by each OstItem constructor, as ContentNinepatch is, so both are assigned before
        /// the rows are built.
        /// </summary>
        protected internal readonly BitmapFontData SimpleFont;
        protected readonly BitmapFontData BoldFont;
        protected internal readonly Ninepatch ContentNinepatch;
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Ninepatch _menu;
        private readonly Ninepatch _title;
        private readonly NinepatchData _menuNinepatchData;
        private readonly ImageButton _arrowDown;
        private readonly ImageButton _arrowUp;
        private readonly TextButton _closeButton;
        private readonly TextButton _buyButton;
        private readonly List<OstItem> _items;
        /// <summary>
        /// Time of the last autoplay check or playback change; Update compares it with
        /// _timeAutoplay, so starting or stopping a track pushes the next check back by a full
        /// interval.
        /// </summary>
        private ulong _timeAutoPlayChecked;
        private readonly ulong _timeAutoplay = 1000;
        private readonly ulong _timeInput = 100;
        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;
        private ulong _timeDisplayed;
        /// <summary>
        /// Index of the selected row, or -1 when no row is selected, which includes the case where
        /// the back button has focus.
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// _yBase is the first row's Y when the list is at its start; _yScroll is the first row's
        /// current Y and Scroll never lets it fall below _yBase.
        /// </summary>
        private int _yBase;
        private int _yScroll;
        
        private static readonly int DEFAULT_Z = 1;
        private static readonly int MENU_WIDTH = 280;
        private static readonly int MENU_HEIGHT = 196;
        private static int _contentPadding = 4;
        private static int _itemPadding = 1;
        
        private Action _closeCallback;

        public OstScreen() : base("menu-container", 0, 0, DEFAULT_Z, 1000, 1000, 1)
        {
            Visible = false;
            var ninepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var ninepatchData2 = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var ninepatchData3 = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            SimpleFont = BitmapFontsManager.Instance.GetFont();
            BoldFont = BitmapFontsManager.Instance.GetBoldFont();
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DEFAULT_Z);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);
            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DEFAULT_Z);
            AddChildComponent(_backgroundImage);
            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, MENU_WIDTH, MENU_HEIGHT);
            AddChildComponent(_menu);
            var i = 2;
            var text = "<   " + TextManager.Instance.GetText("button.back");
            var label = new Label("dummy", SimpleFont, text, 0, 0, 0);
            // The width is the measured text width plus 8 (i is 2, times 4); the "dummy" label
            // exists only to measure the text.
            _closeButton = new TextButton("back", ninepatchData2, ninepatchData3, text, SimpleFont, Color.White, Blue, _contentPadding + 1, 0, 0, label.Width + i * 4, SimpleFont.UiHeight + ninepatchData2.InsetBottom + ninepatchData2.InsetTop)
            {
                Callback = () =>
                {
                    // A callback set through CloseCallback replaces the default, which hides the
                    // current UI component.
                    if (_closeCallback != null)
                    {
                        _closeCallback();
                    }
                    else
                    {
                        UiComponent.Instance.HideCurrentComponent();
                    }
                }
            };
            _menu.AddChildComponent(_closeButton);
            var text2 = "> " + TextManager.Instance.GetText("ost.buy");
            label = new Label("dummy", SimpleFont, text2, 0, 0, 0);
            _buyButton = new TextButton("buy", ninepatchData2, ninepatchData3, text2, SimpleFont, Color.White, Blue, 0, 0, 0, label.Width + 12, _closeButton.Height);
            // The button is updated once before its Width is read, then right-aligned in the menu
            // with the padding plus 13 pixels.
            _buyButton.Update(0);
            _buyButton.X = _menu.Width - _buyButton.Width - _contentPadding - 13;
            _buyButton.Callback = () =>
            {
                OSUtil.OpenWebpage("https://music.example/album/yuppie-psycho-original-soundtrack");
            };
            _menu.AddChildComponent(_buyButton);
            var content_width = _menu.ContentItem.Width - _contentPadding * 2;
            var x = (_contentPadding);
            var y = 146;
            // With a 14-pixel back button at Y 0, content_y works out to 4 + 7 + 0 + 7 = 18.
            var content_y = _contentPadding + _closeButton.Height / 2;
            content_y += _closeButton.Y + _closeButton.Height / 2;
            // The list area has a fixed height of 146 (held in y) and spans the menu's inner width
            // minus padding on both sides.
            ContentNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), x, content_y, DEFAULT_Z, content_width, y);
            _menu.AddChildComponent(ContentNinepatch);
            _arrowDown = new ImageButton("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), default(Color), new Color(255, 140, 0, 255), new Color(255, 140, 0, 255), 0, 0, DEFAULT_Z);
            _menu.AddChildComponent(_arrowDown);
            _arrowDown.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
            // arrow-down is centred on the content area's edge at its Y, arrow-up on the edge at Y
            // plus Height; both start hidden and Scroll turns them on and off.
            _arrowDown.Y = ContentNinepatch.Y - _arrowDown.Height / 2;
            _arrowDown.UpdateGeometry(0);
            _arrowDown.Visible = false;
            _arrowUp = new ImageButton("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), default(Color), new Color(255, 140, 0, 255), new Color(255, 140, 0, 255), 0, 0, DEFAULT_Z);
            _menu.AddChildComponent(_arrowUp);
            _arrowUp.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
            _arrowUp.Y = ContentNinepatch.Y + ContentNinepatch.Height - _arrowDown.Height / 2;
            _arrowUp.UpdateGeometry(0);
            _arrowUp.Visible = false;
            List<string> soundtrack = new List<string>()
            {
                "Meet_and_greet_01",
                "A Great Place to Work",
                "Meet and Greet_New_01",
                "somethings not right",
                "scary talk - serious",
                "Tooth and Nail",
                "Sintranet_01",
                "10 Hall of Records",
                "Library",
                "Mummy",
                "Spider",
                "Kitchen",
                "Hive Hall",
                "The Girl",
                "Groam",
                "Tabla",
                "Pleasure No Vapor",
                "Hunter Boy",
                "Forest Elf",
                "Malone",
                "Graveyard",
                "It Hurts Do You Look Like The Devil",
                "Pleasure Swing",
                "Crossing Over",
                "Dark Place",
                "Witch Theme",
                "Purge by Fire",
                "Dance of the Dead",
                "Dont Look Rip Them Out",
                "Office Rumor",
                "Damned company",
                "A Sheep in Wolfs Clothing",
                "For Them I Will",
                "Admiration",
                "Water Office",
                "Snake appears",
                "Whole Again",
                "Rei Boss",
                "Collagues",
                "Still",
                "Starry Eyes"
            };
            // Each row gets its list position as Index, which AutoplayNextItem uses to find the
            // following track.
            _items = new List<OstItem>(soundtrack.Count);
            for (var ii = 0; ii < soundtrack.Count; ii++)
            {
                var name = soundtrack[ii];
                _items.Add(new OstItem(this, name, ii));
            }
            var titleLabel = new Label("title-text", BoldFont, TextManager.Instance.GetText("button.ost").ToUpperInvariant());
            titleLabel.ColorSet(Blue);
            var iconImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_ost"));
            i = 2;
            // The title box fits the icon, the label and the spacing: icon width + label width +
            // 12 + 6.
            var titleWidth = iconImage.Width + titleLabel.Width + 12 + i * 3;
            var titleHeight = iconImage.Height + ninepatchData.InsetTop + ninepatchData.InsetBottom;
            _title = new Ninepatch("title-container", ninepatchData, 0, 0, 0, titleWidth, titleHeight);
            _title.X = (_contentPadding + 1);
            _title.Y = ContentNinepatch.Y + ContentNinepatch.Height + _contentPadding;
            _menu.AddChildComponent(_title);
            _title.AddChildComponent(titleLabel);
            _title.AddChildComponent(iconImage);
            var x2 = iconImage.Width + i * 2;
            // Centres the label in the space to the right of the icon, which starts at icon width
            // plus 4; CJK fonts get a different vertical offset.
            titleLabel.X = x2 + (_title.Width - x2 - titleLabel.Width) / 2;
            titleLabel.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
            iconImage.X = i;
            iconImage.Y = 0;
            var font = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", font, " : " + TextManager.Instance.GetText("button.select"));
            _gamepadTextOk.ColorSet(LegendTextColor);
            _gamepadTextOk.SetShadow(LegendTextShadowColor);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", font, TextManager.Instance.GetText("button.back") + " : ");
            _gamepadTextCancel.ColorSet(LegendTextColor);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor);
            AddChildComponent(_gamepadTextCancel);
            // Legend visibility is set once here, from whether a gamepad is present at
            // construction, and this class does not check it again.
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
            var soundHover = SoundMusicComponent.Instance.GetSound(SoundConstants.FX_UI_SWITCH_OPTIONS);
            var soundUse = SoundMusicComponent.Instance.GetSound(SoundConstants.FX_UI_ACCEPT);
            _closeButton.SoundHover = soundHover;
            _closeButton.SoundUse = soundUse;
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    // Auto-repeat events are ignored, so a held key acts only once; each handled
                    // key is marked consumed.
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
                            // Confirm activates the back button when it has focus and otherwise
                            // plays the selected row; with no selection (-1), PlayItem(int) falls
                            // back to row 0.
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else
                            {
                                PlayItem(_itemIndex, false);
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
                    // Mirrors the key handler. Back goes through _closeButton.OnUse, so
                    // CloseCallback or the default hide applies in the same way; gamepad events
                    // are not marked consumed.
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
                        else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else
                            {
                                PlayItem(_itemIndex, false);
                            }
                        }
                        else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                }
            };
            // The callback given to InitialMoveMouseAdapter clears the keyboard or gamepad
            // selection and leaves highlighting to mouse hover; Hide resets this adapter.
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
            ContentNinepatch.MouseListener = new MouseAdapter()
            {
                MouseScrolledAction = evnt =>
                {
                    // A positive vertical scroll moves to the next row and a negative one to the
                    // previous row, one row per event whatever its size.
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
        }

        public override void Display()
        {
            // Sizes and centres everything against the parent first; this Update(0) may also run
            // the autoplay check.
            Update(0);
            // Rows are removed and added again on each display, so repeated displays never attach
            // them twice.
            ContentNinepatch.RemoveAllChildComponent();
            if (_items.Count > 0)
            {
                foreach (var item in _items)
                {
                    ContentNinepatch.AddChildComponent(item);
                }
                // For example, a content height of 140 with 20-pixel rows gives _yBase 120.
                _yBase = ContentNinepatch.ContentItem.Height - _items[0].Height;
                _yScroll = _yBase;
                // Scroll(0) only lays the rows out from _yScroll and refreshes the arrows;
                // SelectItem(0) then highlights the first row and resets the scroll.
                Scroll(0);
                SelectItem(0);
            }
            base.Display();
            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;
            UiComponent.Instance.SetEffectCrt();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Re-run on each update: the screen fills its parent and every part is centred again,
            // so a resized parent is handled without rebuilding anything.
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
            _menu.Y = (Height - _menu.Height) / 2;
            _menu.Y += _menuNinepatchData.InsetTop;
            // The legend row sits at the menu's Y minus the legend button height minus 6. The OK
            // text follows the OK button, and the Cancel text ends where the Cancel button starts
            // at the menu's right edge.
            var yLegend = _menu.Y - _gamepadButtonOk.Height - 6;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = yLegend;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = yLegend + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = yLegend;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;
            // Checks at most once per 1000 ms; for example, with the last check at 5000, the first
            // update after 6000 checks again.
            if (GameTimer.TotalMilliseconds > _timeAutoPlayChecked + _timeAutoplay)
            {
                _timeAutoPlayChecked = GameTimer.TotalMilliseconds;
                AutoplayNextItem();
            }
            base.Update(elapsedMilliseconds);
        }

        private void ResetScroll()
        {
            // Scroll clamps any large negative amount to _yBase, so this call returns the list to
            // its start.
            Scroll(-100000);
        }

        private void Scroll(int y)
        {
            // Clamp example: with _yBase 120 and _yScroll 150, Scroll(-100) becomes Scroll(-30)
            // and _yScroll lands on 120.
            if (_yScroll + y < _yBase)
            {
                y = _yBase - _yScroll;
            }
            _yScroll += y;
            y = _yScroll;
            // Rows are stacked from the first row's Y, each one lower by its height plus 1; for
            // example, 20-pixel rows starting at 120 get 120, 99 and 78.
            foreach (var bandItem in _items)
            {
                var fg = bandItem;
                fg.Y = y;
                y -= bandItem.Height + _itemPadding;
            }
            // arrow-up shows once the list has scrolled away from its start; arrow-down shows
            // while the position after the last row is below -29.
            _arrowUp.Visible = _yScroll != _yBase;
            _arrowDown.Visible = y < -29;
        }

        private void ScrollTo(OstItem ostItem)
        {
            // A null item (no selection) leaves the scroll as it is.
            if (ostItem != null)
            {
                int ostItemY = ostItem.Y;
                // A row with Y below 0 is moved by exactly that distance, so a row at -15 scrolls
                // by 15 and lands at 0.
                if (ostItemY < 0)
                {
                    Scroll(-ostItemY);
                }
                // A row above _yBase is moved back by a single 29-pixel step, not by its full
                // distance.
                if (ostItem.Y > _yBase)
                {
                    Scroll(-29);
                }
            }
        }

        public void SelectItem(int num)
        {
            // Out-of-range numbers, including -1, clear the selection instead of throwing.
            if (num >= 0 && num < _items.Count)
            {
                SelectItem(_items[num]);
            }
            else
            {
                SelectItem(null);
            }
        }

        public void SelectItem(OstItem ostItem, bool autoScroll = true)
        {
            if (_items.Count > 0)
            {
                foreach (var it in _items)
                {
                    // At most one row stays selected, and none when the argument is null; each
                    // row's setter plays the switch sound only when the row turns on.
                    it.Selected = it == ostItem;
                }
                // Selecting a row takes focus away from the back button; IndexOf returns -1 for
                // null, so _itemIndex tracks "no selection" as well.
                _closeButton.OnExit();
                _itemIndex = _items.IndexOf(ostItem);
                if (autoScroll)
                {
                    // The first row resets the scroll to the start instead of going through
                    // ScrollTo.
                    if (_itemIndex == 0)
                    {
                        ResetScroll();
                    }
                    else
                    {
                        ScrollTo(ostItem);
                    }
                }
            }
        }

        public void PreviousItem()
        {
            if (_items.Count > 0)
            {
                // When the back button has focus, previous wraps to the last row; from the first
                // row it moves onto the back button, so the button sits between the two ends of
                // the list.
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = _items.Count-1;
                    SelectItem(_itemIndex);
                }
                else if (_itemIndex > 0)
                {
                    SelectItem(--_itemIndex);
                }
                else
                {
                    SelectItem(-1);
                    _closeButton.OnEnter();
                }
            }
        }

        public void NextItem()
        {
            if (_items.Count > 0)
            {
                // Mirrors PreviousItem: the back button leads to row 0, and the last row (index 40
                // in this list) leads to the back button.
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = 0;
                    SelectItem(_itemIndex);
                }
                else if (_itemIndex != _items.Count - 1)
                {
                    SelectItem(++_itemIndex);
                }
                else
                {
                    SelectItem(-1);
                    _closeButton.OnEnter();
                }
            }
        }

        public void PlayItem(int indexItem, bool autoscroll = true)
        {
            // Any out-of-range index becomes 0, including -1 when nothing is selected and one past
            // the last row during autoplay, so autoplay wraps to the first track.
            if (indexItem>=_items.Count || indexItem<0)
            {
                indexItem = 0;
            }
            PlayItem(_items[indexItem], autoscroll);
        }

        public void PlayItem(OstItem item, bool autoscroll = true)
        {
            // Read before StopAll, which clears every row's Playing flag, so playing a row that is
            // already playing just stops it.
            var doPlay = !item.Playing;
            StopAll();
            if (doPlay)
            {
                var musicPlay = new MusicPlay();
                musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
                musicPlay.Music = SoundMusicComponent.Instance.GetMusic(item.MusicName);
                musicPlay.Volume = 1f;
                // The track plays once without looping, so the channel goes quiet at the end and
                // AutoplayNextItem can move on.
                musicPlay.Loop = false;
                musicPlay.Paused = false;
                // Restarts the autoplay interval, so the channel is not polled within 1000 ms of
                // the track starting.
                _timeAutoPlayChecked = GameTimer.TotalMilliseconds;
                item.Play();
                SoundMusicComponent.Instance.Play(musicPlay);
                if (autoscroll)
                {
                    if (_itemIndex == 0)
                    {
                        ResetScroll();
                    }
                    else
                    {
                        ScrollTo(item);
                    }
                }
            }
        }

        public void StopAll()
        {
            // The channel is halted before the flags are cleared; only playing rows get Stop, and
            // a selected row keeps its highlight colour.
            SoundMusicComponent.Instance.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_1);
            _items.ForEach(ostItem =>
            {
                if (ostItem.Playing)
                {
                    ostItem.Stop();
                }
            });
            _timeAutoPlayChecked = GameTimer.TotalMilliseconds;
        }

        public void AutoplayNextItem()
        {
            // Moves on only when a row is flagged as playing but the channel reports silence;
            // after StopAll no row is flagged, so nothing restarts.
            var playingOstItem = _items.Find(ostItem => ostItem.Playing);
            if (playingOstItem != null && !SoundMusicComponent.Instance.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_1))
            {
                PlayItem(playingOstItem.Index + 1);
            }
        }

        public override void Hide()
        {
            // Undoes Display step by step: input off, CRT effect off, music stopped, extras menu
            // shown.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            StopAll();
            UiComponent.Instance.ShowExtrasMenu();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        /// <summary>
        /// Optional replacement for the back action; null brings back the default hide.
        /// </summary>
        public Action CloseCallback {
            get
            {
                return _closeCallback;
            }
            set
            {
                _closeCallback = value;
            }
        }
    }
}
