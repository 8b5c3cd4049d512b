/*
 * Shows a scrollable list of videos for one extras category: watched or unlocked entries can be
 * replayed, while unwatched ones show as "???" and play an error sound. Init fills the list and
 * stores its arguments, Display attaches the items and selects the first one, and Update lays
 * everything out again to fill the parent. Keyboard, gamepad, wheel and arrow images all move one
 * selection index through SelectItem, and the back button is an extra stop past either end of the
 * list. Playing a video hides the screen and reopens it with the same Init arguments when the
 * cutscene ends.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.video;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    public class VideosScreen : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideosScreen));
        private static readonly int DEFAULT_Z = 1;

        private static readonly int MENU_WIDTH = 280;
        private static readonly int MENU_HEIGHT = 196;

        /// <summary>
        /// Inset of the list container inside the menu, used on both sides of its width.
        /// </summary>
        private static int _contentPadding = 4;
        /// <summary>
        /// Vertical gap that Scroll leaves between consecutive items.
        /// </summary>
        private static int _itemPadding = 1;
        protected internal readonly BitmapFontData simpleFont;
        protected readonly BitmapFontData boldFont;
        protected internal readonly Ninepatch ContentNinepatch;
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Ninepatch _menu;
        private readonly NinepatchData _menuNinepatchData;
        private readonly Image _arrowDown;
        private readonly Image _arrowUp;
        private readonly Ninepatch _title;
        private readonly Image _titleImage;
        private readonly Label _titleLabel;
        private readonly TextButton _closeButton;
        private string _currentTitleName;
        private string _currentTitleIcon;
        private string _currentBackground;
        private List<string> _currentVideos;
        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;
        /// <summary>
        /// Built by Init; the items are attached to ContentNinepatch only in Display.
        /// </summary>
        private readonly List<VideoItem> _items = new List<VideoItem>();
        private readonly ulong _timeInput = 100;
        private ulong _timeDisplayed = 0;
        /// <summary>
        /// Index into _items of the selected entry, or -1 when nothing is selected, which includes
        /// the time the back button is highlighted.
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// Y of the first item when the list is scrolled to its top; _yScroll holds its current Y
        /// and Scroll never lets that go below this value.
        /// </summary>
        private int _yBase;
        private int _yScroll;
        public VideosScreen() : base("menu-container", 0, 0, DEFAULT_Z, 1000, 1000)
        {
            Visible = false;
            NinepatchData ninepatchLogoData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            NinepatchData ninepatchItemData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData ninepatchMenuData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            simpleFont = BitmapFontsManager.Instance.GetFont();
            boldFont = BitmapFontsManager.Instance.GetBoldFont();

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DEFAULT_Z);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DEFAULT_Z);
            AddChildComponent(_backgroundImage);

            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, MENU_WIDTH, MENU_HEIGHT);
            AddChildComponent(_menu);

            int iconWidthGap = 2;

            // The back button is sized to a throwaway label that measures its text, plus 8 px, and
            // to the font height plus the ninepatch's top and bottom insets.
            string closeText = "<   " + TextManager.Instance.GetText("button.back");
            Label dummyCloseButtonLabel = new Label("dummy", simpleFont, closeText, 0, 0, 0);
            _closeButton = new TextButton("back", ninepatchItemData, ninepatchMenuData, closeText, simpleFont, Color.White,
                Blue, 0, 0, 0, dummyCloseButtonLabel.Width + iconWidthGap * 4,
                simpleFont.UiHeight + ninepatchItemData.InsetBottom + ninepatchItemData.InsetTop)
            {
                Callback = () =>
                {
                    UiComponent.Instance.ShowExtrasMenu();
                }
            };
            _menu.AddChildComponent(_closeButton);

            int containerWidth = _menu.ContentItem.Width - _contentPadding * 2;
            int containerX = _contentPadding;

            // The container has a fixed height and starts just past the back button: with padding
            // 4, button Y 0 and height 15, containerY is 4 + 7 + 0 + 7 = 18, because each half is
            // rounded down.
            int containerHeight = 21 + 125;
            int containerY = _contentPadding + _closeButton.Height / 2;
            containerY += _closeButton.Y + _closeButton.Height / 2;

            ContentNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"),
                containerX, containerY, DEFAULT_Z, containerWidth, containerHeight);
            _menu.AddChildComponent(ContentNinepatch);

            _arrowDown = new Image("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DEFAULT_Z);
            _menu.AddChildComponent(_arrowDown);
            // Centered horizontally on the container, straddling the container edge at its Y.
            _arrowDown.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
            _arrowDown.Y = ContentNinepatch.Y - _arrowDown.Height / 2;
            _arrowDown.UpdateGeometry(0);
            _arrowDown.Visible = true;

            _arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DEFAULT_Z);
            _menu.AddChildComponent(_arrowUp);
            _arrowUp.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
            // Straddles the container edge at Y + Height, opposite the down arrow.
            _arrowUp.Y = ContentNinepatch.Y + ContentNinepatch.Height - _arrowDown.Height / 2;
            _arrowUp.UpdateGeometry(0);
            _arrowUp.Visible = true;

            _titleLabel = new Label("title-text", boldFont, TextManager.Instance.GetText("button.extras").ToUpperInvariant(), 0, 0, 0);
            _titleLabel.ColorSet(Blue);

            _titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0);

            // The title box fits the icon, the label, 12 px and three gaps; Init recomputes it the
            // same way (3 * 2 equals iconWidthGap * 3).
            int dummyTitleWidth = _titleImage.Width + _titleLabel.Width + 12 + iconWidthGap * 3;
            int dummyTitleHeight = _titleImage.Height + ninepatchLogoData.InsetTop + ninepatchLogoData.InsetBottom;
            _title = new Ninepatch("title-container", ninepatchLogoData, 0, 0, 0, dummyTitleWidth, dummyTitleHeight);
            _title.X = 0;
            _title.Y = ContentNinepatch.Y + ContentNinepatch.Height + _contentPadding;
            _menu.AddChildComponent(_title);

            _title.AddChildComponent(_titleLabel);
            _title.AddChildComponent(_titleImage);

            int titleImageGap = _titleImage.Width + iconWidthGap * 2;
            // The label is centered in the space right of the icon: title width 100, icon 16 and
            // gap 2 give 20 + (100 - 20 - 50) / 2 = 35 for a 50 px label.
            _titleLabel.X = titleImageGap + (_title.Width - titleImageGap - _titleLabel.Width) / 2;
            // The vertical nudge depends on whether the current font set is CJK.
            _titleLabel.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
            _titleImage.X = iconWidthGap;
            _titleImage.Y = 0;

            BitmapFontData controllerFont = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", controllerFont, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
            _gamepadTextOk.ColorSet(Blue2);
            _gamepadTextOk.SetShadow(Color.White, 1);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", controllerFont, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
            _gamepadTextCancel.ColorSet(Blue2);
            _gamepadTextCancel.SetShadow(Color.White, 1);
            AddChildComponent(_gamepadTextCancel);

            // The gamepad legends are shown only when a gamepad is present at construction, and
            // this constructor sets them nowhere else.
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

            SoundFx hover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            SoundFx select = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            _closeButton.SoundHover = hover;
            _closeButton.SoundUse = select;

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    // Held keys repeat no action; each move or selection needs a fresh press.
                    if (e.AutoRepeat)
                    {
                        return;
                    }

                    // Escape goes through the back button so that it plays the same sound and
                    // callback as a click.
                    if (e.Key == Keys.Escape)
                    {
                        _closeButton.OnUse();
                        e.Consumed = true;
                        return;
                    }

                    if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                    {
                        PreviousItem();
                        e.Consumed = true;
                        return;
                    }

                    if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                    {
                        NextItem();
                        e.Consumed = true;
                        return;
                    }

                    if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter)
                    {
                        // Confirm acts on the back button when it is highlighted, and otherwise
                        // plays the current item; PlayItem falls back to the first item when
                        // _itemIndex is -1.
                        if (_closeButton.IsMouseOver())
                        {
                            _closeButton.OnUse();
                        }
                        else
                        {
                            PlayItem(_itemIndex);
                        }
                        e.Consumed = true;
                        return;
                    }
                }
            };
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    // Gamepad presses follow the same rules as keys, except that the events are
                    // not marked consumed.
                    if (gamepadEvent.AutoRepeat)
                    {
                        return;
                    }

                    Logger.Trace("receiving button : {0}", gamepadEvent);

                    if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                    {
                        PreviousItem();
                        return;
                    }

                    if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                    {
                        NextItem();
                        return;
                    }

                    if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                    {
                        if (_closeButton.IsMouseOver())
                        {
                            _closeButton.OnUse();
                        }
                        else
                        {
                            PlayItem(_itemIndex);
                        }
                        return;
                    }

                    if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                    {
                        _closeButton.OnUse();
                    }
                }
            };
            // On the first mouse move the selection is cleared, so hovering items takes over from
            // keyboard or gamepad navigation.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _itemIndex = -1;
                SelectItem(_itemIndex);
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

            ContentNinepatch.MouseListener = new MouseAdapter
            {
                MouseScrolledAction = evnt =>
                {
                    // A positive vertical wheel delta moves to the next item and a negative one
                    // moves to the previous item.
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
            // Laying out against the parent comes first, so the sizes and positions are current
            // before the base display runs.
            Update(0);

            base.Display();

            // The container is emptied and refilled, so it holds exactly the items built by the
            // last Init.
            ContentNinepatch.RemoveAllChildComponent();

            if (_items.Count > 0)
            {
                foreach (VideoItem videoItem in _items)
                {
                    ContentNinepatch.AddChildComponent(videoItem);
                }

                // The first item is placed at the top of the content area: a content height of 140
                // and item height of 20 give _yBase 120, and later items go to lower Y values.
                _yBase = ContentNinepatch.ContentItem.Height - _items[0].Height;
                _yScroll = _yBase;
                // Scroll(0) changes no offset; it only writes the item positions and arrow
                // visibility for the new base.
                Scroll(0);

                SelectItem(0);
            }

            // The base display runs again now that the items are children of the container.
            base.Display();

            Inputable = true;

            // Records when the screen opened; the CRT effect switched on here is switched off in
            // Hide.
            _timeDisplayed = GameTimer.TotalMilliseconds;

            UiComponent.Instance.SetEffectCrt();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Runs every update, so the screen follows parent resizes: it fills the parent and
            // centers the background and menu.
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
            // The menu sits above center by its top inset plus 8 px.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop + 8;

            // The legend row sits 6 px past the menu edge: OK with its text at the menu's left,
            // and Back right-aligned with its text placed before the icon.
            int gamepadY = _menu.Y - _gamepadButtonOk.Height - 6;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = gamepadY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = gamepadY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = gamepadY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            base.Update(elapsedMilliseconds);
        }

        private void ResetScroll()
        {
            // Scroll clamps the large negative delta back to _yBase, which returns the list to its
            // top.
            Scroll(-100000);
        }

        private void Scroll(int y)
        {
            // Clamps so the first item never goes past its top position: with _yBase 120, _yScroll
            // 130 and y -29, y becomes -10 and _yScroll ends at 120.
            if (_yScroll + y < _yBase)
            {
                y = _yBase - _yScroll;
            }

            _yScroll += y;
            y = _yScroll;
            // Lays the items out from _yScroll, each one its height plus _itemPadding below the
            // previous; y ends just past the last item.
            foreach (VideoItem videoItem in _items)
            {
                videoItem.Y = y;
                y -= videoItem.Height + _itemPadding;
            }
            // The up arrow shows only when the list is scrolled away from its top.
            _arrowUp.Visible = !(_yScroll == _yBase);
            // The down arrow shows while more than 29 px of list lies past the content edge: five
            // 20 px items from 120 leave y at -5, so it stays hidden.
            _arrowDown.Visible = y < -29;
        }

        private void ScrollTo(VideoItem videoItem)
        {
            if (videoItem != null)
            {
                // An item below the visible area (negative Y) is scrolled up until its Y is 0.
                int y = videoItem.Y;

                if (y < 0)
                {
                    Scroll(-y);
                }

                // An item past _yBase is brought back by 29 px, and Scroll's clamp keeps _yScroll
                // at or above _yBase.
                if (videoItem.Y > _yBase)
                {
                    Scroll(-29);
                }
            }
        }

        public void SelectItem(int num)
        {
            // Any index outside the list, such as -1, deselects every item.
            if (num >= 0 && num < _items.Count)
            {
                SelectItem(_items[num], true);
            }
            else
            {
                SelectItem(null, true);
            }
        }

        public void SelectItem(VideoItem videoItem, bool autoScroll)
        {
            if (_items.Count > 0)
            {
                foreach (VideoItem item in _items)
                {
                    // Only the given instance is marked selected, so passing null deselects every
                    // item.
                    item.Selected = ReferenceEquals(item, videoItem);
                }

                // Selecting through here always removes the back button's highlight; PreviousItem
                // and NextItem put it back after selecting -1.
                _closeButton.OnExit();

                // IndexOf gives -1 for null, which keeps _itemIndex at -1 when nothing is
                // selected.
                _itemIndex = _items.IndexOf(videoItem);
                // Mouse hover passes false, so hovering an item never moves the list under the
                // pointer.
                if (autoScroll)
                {
                    // The first item resets the scroll completely; other items scroll only as far
                    // as needed to be shown.
                    if (_itemIndex == 0)
                    {
                        ResetScroll();
                    }
                    else
                    {
                        ScrollTo(videoItem);
                    }
                }
            }
        }

        public void PreviousItem()
        {
            if (_items.Count > 0)
            {
                // From the highlighted back button, Previous wraps to the last item.
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = _items.Count - 1;
                    SelectItem(_itemIndex);
                }
                else
                {
                    if (_itemIndex > 0)
                    {
                        SelectItem(--_itemIndex);
                    }
                    else
                    {
                        // At the first item, or with nothing selected, Previous clears the
                        // selection and highlights the back button, so the order runs back, first,
                        // ..., last, back.
                        SelectItem(-1);
                        _closeButton.OnEnter();
                    }
                }
            }
        }

        public void NextItem()
        {
            if (_items.Count > 0)
            {
                // From the highlighted back button, Next goes to the first item.
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = 0;
                    SelectItem(_itemIndex);
                }
                else
                {
                    // From -1 with the back button not highlighted, such as after a mouse move,
                    // Next increments to 0 and selects the first item.
                    if (_itemIndex != _items.Count - 1)
                    {
                        SelectItem(++_itemIndex);
                    }
                    else
                    {
                        // Past the last item, Next clears the selection and highlights the back
                        // button.
                        SelectItem(-1);
                        _closeButton.OnEnter();
                    }
                }
            }
        }

        public void PlayItem(int indexItem)
        {
            // An out-of-range index falls back to the first item: -1 with three items plays item
            // 0. The empty check comes after, so an empty list plays nothing.
            if (indexItem >= _items.Count || indexItem < 0)
            {
                indexItem = 0;
            }

            if (_items.Count == 0)
            {
                return;
            }

            PlayItem(_items[indexItem]);
        }

        public void PlayItem(VideoItem item)
        {
            // Only watched or unlocked items play; others give the error sound.
            if (item.Watched)
            {
                // The screen is hidden first, and the cutscene starts from an action queued on the
                // game instead of inside this input handler.
                UiComponent.Instance.HideCurrentComponent();
                ((CommonGame)UiComponent.Instance.Game).QueueAction(() =>
                {
                    CutsceneComponent.Instance.CutscenePlayer.PlayCutscene(item.VideoName, () =>
                    {
                        // When the cutscene ends, the screen is reopened with the arguments stored
                        // by Init, which rebuilds the list so newly watched videos show.
                        UiComponent.Instance.ShowVideosScreen(_currentTitleName, _currentTitleIcon, _currentBackground, _currentVideos);
                    });
                });
            }
            else
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"));
            }
        }

        public override void Hide()
        {
            // Input is switched off and the CRT effect set in Display is removed.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas
        {
            get => UiComponent.UiAtlas;
        }

        public void Init(string name, string icon, string background, List<string> videos)
        {
            // The arguments are kept so that PlayItem can reopen this screen with the same content
            // after a cutscene.
            _currentTitleName = name;
            _currentTitleIcon = icon;
            _currentBackground = background;
            _currentVideos = videos;

            // A missing icon or background texture leaves the current one in place.
            if (icon != null)
            {
                Texture titleIcon = TextureManager.Instance.GetTexture(icon);
                if (titleIcon != null)
                {
                    _titleImage.Texture = titleIcon;
                }
            }

            if (name != null)
            {
                // The label is updated before its width is read, so the title box is resized to
                // the new text.
                _titleLabel.Text = TextManager.Instance.GetText(name).ToUpperInvariant();
                _titleLabel.Update(0);
                int titleWidth = _titleImage.Width + _titleLabel.Width + 12 + 3 * 2;
                _title.Width = titleWidth;
                _title.UpdateGeometry(0);
            }

            if (background != null)
            {
                Texture titleBackground = TextureManager.Instance.GetTexture(background);
                if (titleBackground != null)
                {
                    _backgroundImage.Texture = titleBackground;
                }
            }

            List<string> watchedVideos = CutsceneComponent.Instance.WatchedVideos;

            // The previous items are detached from the menu and discarded before the list is
            // rebuilt.
            _items.ForEach(item => _menu.RemoveChildComponent(item));
            _items.Clear();

            // Numbering starts at 1, so the labels read "1. ", "2. " and so on.
            int increment = 0;
            foreach (string video in videos)
            {
                increment++;
                // A video counts as watched when its name is in the watched list as given or in
                // lower case, or when the game-wide unlock flag is set.
                bool videoWatched = watchedVideos.Contains(video) || watchedVideos.Contains(video.ToLowerInvariant()) || Game.UnlockVideos;
                _items.Add(new VideoItem(this, video, videoWatched, increment));
            }

            _menu.AddChildComponent(_closeButton);
        }
    }

    public partial class VideoItem : Ninepatch
    {
        /// <summary>
        /// Inset of the label inside the item box on each side.
        /// </summary>
        private static readonly int CONTENT_PADDING = 2;
        private readonly string _videoName;
        private readonly int _index;
        private bool _selected;
        private readonly bool _watched;
        public bool Watched { get => _watched; }

        /// <summary>
        /// An entry of the video list: as wide as the content area, with its height set from the
        /// font height, padding and ninepatch insets.
        /// </summary>
        public VideoItem(VideosScreen screen, string videoName, bool watched, int index)
            : base("video-" + videoName, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 1, screen.ContentNinepatch.ContentItem.Width, 0)
        {
            _videoName = videoName;
            _watched = watched;
            _index = index;
            Height = screen.simpleFont.UiHeight + CONTENT_PADDING * 2 + NinepatchData.InsetBottom + NinepatchData.InsetTop;
            // Unwatched entries are gray and show "???" instead of the translated title.
            ColorSet(_watched ? Pink : Gray);

            var label = new Label("label-" + videoName, screen.simpleFont, index + ". " + (_watched ? TextManager.Instance.GetText(videoName) : "???"));
            label.X = CONTENT_PADDING;
            label.Y = CONTENT_PADDING;
            AddChildComponent(label);
            UpdateGeometry();

            // Hovering selects the entry without scrolling, and clicking plays it.
            MouseListener = new MouseAdapter
            {
                MouseEnteredAction = evnt => screen.SelectItem(this, false),
                MouseClickedAction = evnt => screen.PlayItem(this)
            };
        }

        public string VideoName { get => _videoName; }
        public bool Selected
        {
            get => _selected;
            set
            {
                // Setting the same value does nothing, so the switch sound plays only when the
                // selection changes.
                if (_selected == value)
                {
                    return;
                }

                _selected = value;
                if (_selected)
                {
                    // Selected entries turn Blue2 and play the switch sound; deselecting restores
                    // Pink or Gray by watched state.
                    ColorSet(Blue2);
                    SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"));
                }
                else
                {
                    ColorSet(_watched ? Pink : Gray);
                }
            }
        }
    }
}
