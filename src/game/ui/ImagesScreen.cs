/*
 * Implements a full-screen picture gallery: a scrollable list of numbered entries inside a framed
 * menu, with a back button and gamepad legends. Init fills the list from image names, and Display
 * attaches the entries, lays them out and selects the first one. Keyboard, gamepad, mouse-wheel
 * and arrow clicks all move the selection through PreviousItem and NextItem. Focus cycles from the
 * back button through every entry and back again. Choosing an entry opens its texture scaled over
 * a black cover. Any next press closes that view, and input then freezes briefly. Update
 * recomputes every position from the parent's size on each frame.
 */
using System;
using System.Collections.Generic;
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.sound;
using game.sprite;
using game.text;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    /// <summary>
    /// Layout uses a Y axis that grows upward: the first entry sits at the highest Y and later
    /// entries step down. ImageItem reads simpleFont and ContentNinepatch from this screen to size
    /// itself, and calls SelectItem and ShowImage back.
    /// </summary>
    public class ImagesScreen : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ImagesScreen));

        private static readonly int DEFAULT_Z = 1;

        private static readonly int MENU_WIDTH = 280;
        private static readonly int MENU_HEIGHT = 196;
        /// <summary>
        /// Static and writable, so a change affects every instance. The content frame inset uses
        /// the first padding; the gap between consecutive list entries uses the second.
        /// </summary>
        private static int _contentPadding = 4;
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

        private readonly Image _blackForegroundImage;
        /// <summary>
        /// Replaced on each ShowImage, so at most one foreground image is attached at a time;
        /// HideImage only hides it.
        /// </summary>
        private Image _foregroundImage;
        /// <summary>
        /// Kept so Update can rescale the foreground image from the texture's own size on every
        /// frame.
        /// </summary>
        private Texture _foregroundTexture;
        /// <summary>
        /// While true, every input handler's first branch closes the image view instead of
        /// navigating.
        /// </summary>
        private bool _showingImage;

        private readonly TextButton _closeButton;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        private readonly List<ImageItem> _items = new();
        /// <summary>
        /// Set in Display and HideImage; no other code in this class reads it.
        /// </summary>
        private ulong _timeDisplayed;
        /// <summary>
        /// Index of the selected entry, or -1 when nothing is selected (the back button or no mouse
        /// focus).
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// _yBase is the Y of the first entry when the list is unscrolled; _yScroll is its current
        /// Y and Scroll keeps it at or above _yBase.
        /// </summary>
        private int _yBase;
        private int _yScroll;
        /// <summary>
        /// Milliseconds of input freeze after closing a shown image.
        /// </summary>
        private readonly int _timeInput = 100;

        public ImagesScreen() : base("menu-container", 0, 0, DEFAULT_Z, 1000, 1000)
        {
            // Starts hidden; Display shows it after Init has provided the entries.
            Visible = false;

            var boxWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var boxPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var boxBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            simpleFont = BitmapFontsManager.Instance.GetFont();
            boldFont = BitmapFontsManager.Instance.GetBoldFont();

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DEFAULT_Z);
            _blackBackgroundImage.ColorSet(Color.Black, false);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DEFAULT_Z);
            AddChildComponent(_backgroundImage);

            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, MENU_WIDTH, MENU_HEIGHT);
            AddChildComponent(_menu);

            var offsetNext = 2;
            var backText = "<   " + TextManager.Instance.GetText("button.back");
            // A throwaway label is built only to measure the localized back text, so the button
            // can be sized before it exists.
            var backTextWidth = new Label("dummy", simpleFont, backText, 0, 0).Width;
            _closeButton = new TextButton("back", boxPink, boxBlue, backText,
                    simpleFont, Color.White, Blue, 0, 0, 0, backTextWidth + offsetNext*4, simpleFont.UiHeight + boxPink.InsetBottom + boxPink.InsetTop);
            _closeButton.Callback = () =>
            {
                UiComponent.Instance.ShowExtrasMenu();
            };
            _menu.AddChildComponent(_closeButton);

            // The content frame sits just past the back button: y adds half the button height
            // twice, which is the full height when that height is even. Its height is the menu
            // height minus 50, so 146 with a menu height of 196.
            var width = _menu.ContentItem.Width - _contentPadding * 2;
            var x = _contentPadding;
            var height = MENU_HEIGHT - 50;
            var y = _contentPadding + _closeButton.Height / 2;
            y += _closeButton.Y + _closeButton.Height / 2;
            ContentNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), x, y, DEFAULT_Z, width, height);
            _menu.AddChildComponent(ContentNinepatch);

            _arrowDown = new Image("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DEFAULT_Z);
            _menu.AddChildComponent(_arrowDown);
            // Arrows sit centred on the content frame's edges, half overlapping them; the down
            // arrow is on the low-Y edge, where later entries appear.
            _arrowDown.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
            _arrowDown.Y = ContentNinepatch.Y - _arrowDown.Height / 2;
            _arrowDown.UpdateGeometry(0);
            _arrowDown.Visible = false;

            _arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DEFAULT_Z);
            _menu.AddChildComponent(_arrowUp);
            _arrowUp.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
            _arrowUp.Y = ContentNinepatch.Y + ContentNinepatch.Height - _arrowDown.Height / 2;
            _arrowUp.UpdateGeometry(0);
            _arrowUp.Visible = false;

            _titleLabel = new Label("title-text", boldFont, TextManager.Instance.GetText("button.extras").ToUpperInvariant(), 0, 0);
            _titleLabel.ColorSet(Blue, false);
            _titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0);
            // Title width covers the icon, the label, 12 pixels and 3 offset steps; Init repeats
            // this with 12 + 6, which is the same when offsetNext is 2.
            var titleWidth = _titleImage.Width + _titleLabel.Width + 12 + offsetNext * 3;
            var titleHeight = _titleImage.Height + boxWhite.InsetTop + boxWhite.InsetBottom;
            _title = new Ninepatch("title-container", boxWhite, 0, 0, 0, titleWidth, titleHeight);
            _title.X = 0;
            _title.Y = ContentNinepatch.Y + ContentNinepatch.Height + _contentPadding;
            _menu.AddChildComponent(_title);
            _title.AddChildComponent(_titleLabel);
            _title.AddChildComponent(_titleImage);

            var x2 = _titleImage.Width + offsetNext*2;
            // The label is centred in the space to the right of the icon, which begins at the icon
            // width plus two offset steps.
            _titleLabel.X = x2 + (_title.Width - x2 - _titleLabel.Width) / 2;
            // The vertical nudge differs when the active font is CJK.
            _titleLabel.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
            _titleImage.X = offsetNext;
            _titleImage.Y = 0;

            var legendFont = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", legendFont, " : " + TextManager.Instance.GetText("button.select"));
            _gamepadTextOk.ColorSet(LegendTextColor, false);
            _gamepadTextOk.SetShadow(LegendTextShadowColor);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", legendFont, TextManager.Instance.GetText("button.back") + " : ");
            _gamepadTextCancel.ColorSet(LegendTextColor, false);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor);
            AddChildComponent(_gamepadTextCancel);
            // Legend visibility is decided only here, from whether a gamepad is present at
            // construction time.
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

            // The black cover is created last among the screen's direct children here, and the
            // shown image is added later still.
            _blackForegroundImage = new Image("black-foreground", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DEFAULT_Z);
            _blackForegroundImage.ColorSet(Color.Black, false);
            _blackForegroundImage.Visible = false;
            AddChildComponent(_blackForegroundImage);

            var switchOption = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var use = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            _closeButton.SoundHover = switchOption;
            _closeButton.SoundUse = use;

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    Logger.Trace("receiving key : {0}", e);
                    // Auto-repeated presses are ignored, so holding a key moves the selection only
                    // one step.
                    if (!e.AutoRepeat)
                    {
                        // Closing the shown image leaves the event unconsumed and does not act on
                        // the key otherwise, so the same press cannot also navigate.
                        if (_showingImage)
                        {
                            HideImage();
                        }
                        else if (e.Key == Keys.Escape)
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
                            // If the back button has focus, Enter uses it. Otherwise the selected
                            // entry opens; ShowImage ignores an index of -1.
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else
                            {
                                ShowImage(_itemIndex);
                            }
                            e.Consumed = true;
                        }
                    }
                }
            };
            // Mirrors the keyboard handler, except that no gamepad event is marked as consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    Logger.Trace("receiving button : {0}", gamepadEvent);
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (_showingImage)
                        {
                            HideImage();
                        }
                        else if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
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
                                ShowImage(_itemIndex);
                            }
                        }
                        else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                }
            };

            // The first mouse movement clears the keyboard or gamepad selection so that hover
            // takes over; Hide resets this adapter so the next showing behaves the same.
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
            ContentNinepatch.MouseListener = new MouseAdapter
            {
                MouseScrolledAction = evnt =>
                {
                    // A positive vertical wheel difference moves to the next entry and a negative
                    // one to the previous, one entry per event regardless of magnitude.
                    if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
                    {
                        if (evnt.ScrollVDiff > 0)
                        {
                            NextItem();
                        }
                        else if(evnt.ScrollVDiff < 0)
                        {
                            PreviousItem();
                        }
                    }
                }
            };
        }

        public override void Display()
        {
            // Layout is computed from the parent before displaying, so children show at their
            // final positions.
            Update(0);

            base.Display();

            // Entries are detached and reattached on each Display, so a list changed by Init since
            // the last showing is taken up here.
            ContentNinepatch.RemoveAllChildComponent();

            if (_items.Count > 0)
            {
                foreach (var imageItem in _items)
                {
                    ContentNinepatch.AddChildComponent(imageItem);
                }
                // Example: a content height of 130 and entries 14 high give _yBase 116, so the
                // first entry sits flush with the top and later ones follow 15 lower each.
                _yBase = ContentNinepatch.ContentItem.Height - _items[0].Height;
                _yScroll = _yBase;
                Scroll(0);
                SelectItem(0);
            }

            // Displayed a second time now that the entries are children of the content frame.
            base.Display();

            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;

            // The CRT effect stays on while the list is visible; ShowImage turns it off and
            // HideImage restores it.
            UiComponent.Instance.SetEffectCrt();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The screen always fills its parent and is repositioned every frame, so a window
            // resize is followed without extra calls.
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
            // The menu is centred and then raised by its frame's top inset plus 8 pixels.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop + 8;

            // Legends form a row offset 6 pixels from the menu's low edge: OK on the left edge,
            // and the back label right-aligned against its button on the right.
            var offsetY = _menu.Y - _gamepadButtonOk.Height - 6;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = offsetY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = offsetY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = offsetY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            _blackForegroundImage.X = 0;
            _blackForegroundImage.Y = 0;
            _blackForegroundImage.Width = Width;
            _blackForegroundImage.Height = Height;

            if (_showingImage)
            {
                // Scale is the smaller of the two 95% fits and is capped at 0.95, so images are
                // only shrunk. Example: 800x600 in 640x360 gives min(0.76, 0.57) = 0.57, drawn
                // 456x342 at (92, 9). A 200x100 texture gets 3.04, capped to 0.95, giving 190x95.
                var xFactor = 0.95f * Width / _foregroundTexture.Width;
                var yFactor = 0.95f * Height / _foregroundTexture.Height;
                var factor = xFactor < yFactor ? xFactor : yFactor;
                if (factor > 0.95)
                {
                    factor = 0.95f;
                }
                _foregroundImage.Width = (int)(_foregroundTexture.Width * factor);
                _foregroundImage.Height = (int)(_foregroundTexture.Height * factor);
                _foregroundImage.X = (Width - _foregroundImage.Width) / 2;
                _foregroundImage.Y = (Height - _foregroundImage.Height) / 2;
            }

            base.Update(elapsedMilliseconds);
        }

        private void ResetScroll()
        {
            // A large negative step is clamped in Scroll to _yBase, which returns the list to its
            // unscrolled position.
            Scroll(-100000);
        }

        private void Scroll(int y)
        {
            // Scrolling never goes below _yBase: y is cut so _yScroll lands exactly on it.
            // Positive y moves entries up, bringing later ones into view.
            if (_yScroll + y < _yBase)
            {
                y = _yBase - _yScroll;
            }
            _yScroll += y;

            y = _yScroll;
            // Re-lays every entry from the new offset, each one entry height plus _itemPadding
            // below the previous. y ends where a further entry would go.
            foreach (var videoItem in _items)
            {
                videoItem.Y = y;
                y -= videoItem.Height + _itemPadding;
            }

            // The up arrow shows whenever the list is scrolled; the down arrow shows while the
            // slot after the last entry is below -29.
            _arrowUp.Visible = _yScroll != _yBase;
            _arrowDown.Visible = y < -29;
        }

        private void ScrollTo(ImageItem videoItem)
        {
            if (videoItem != null)
            {
                var y = videoItem.Y;
                // An entry below 0 is raised exactly to 0. One above _yBase moves the list back by
                // 29, a step Scroll clamps at _yBase.
                if (y < 0)
                {
                    Scroll(-y);
                }
                if (videoItem.Y > _yBase)
                {
                    Scroll(-29);
                }
            }
        }

        public void SelectItem(int num)
        {
            // Any out-of-range number, including -1, clears the selection instead of failing.
            if (num >= 0 && num < _items.Count)
            {
                SelectItem(_items[num], true);
            }
            else
            {
                SelectItem(null, true);
            }
        }

        public void SelectItem(ImageItem videoItem, bool autoScroll)
        {
            if (_items.Count > 0)
            {
                foreach (var item in _items)
                {
                    // Every entry is set, so at most one is selected; the Selected setter
                    // recolours and plays a sound only for entries whose state changes.
                    item.Selected = item == videoItem;
                }
                // Selecting an entry, or clearing the selection, always takes hover state off the
                // back button.
                _closeButton.OnExit();

                // IndexOf gives -1 for null, which is how clearing the selection also resets
                // _itemIndex.
                _itemIndex = _items.IndexOf(videoItem);
                if (autoScroll)
                {
                    // The first entry resets scrolling completely; other entries scroll only as
                    // far as needed. Mouse hover passes false, so hovering never moves the list.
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
                // Moving back from the back button wraps to the last entry, and moving back from
                // the first entry or from no selection lands on the back button. With no entries
                // nothing happens.
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = _items.Count - 1;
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
                // Forward order wraps the other way: back button to first entry, last entry to
                // back button. From -1, the first entry is selected, since -1 differs from the
                // last index.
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

        public void Init(string name, string icon, string background, List<string> images)
        {
            // Each part is replaced only when its argument is non-null and, for textures, only
            // when the lookup returned one; otherwise the previous screen's values remain.
            if (icon != null)
            {
                var foregroundTexture = TextureManager.Instance.GetTexture(icon);
                if (foregroundTexture != null)
                {
                    _titleImage.Texture = foregroundTexture;
                }
            }
            if (name != null)
            {
                _titleLabel.Text = TextManager.Instance.GetText(name).ToUpperInvariant();
                _titleLabel.Update(0);
                // The title frame is resized to the new label width; the label's own X is left as
                // it was.
                var titleWidth = _titleImage.Width + _titleLabel.Width + 12 + 6;
                _title.Width = titleWidth;
                _title.UpdateGeometry(0);
            }

            if (background != null)
            {
                var backgroundTexture = TextureManager.Instance.GetTexture(background);
                if (backgroundTexture != null)
                {
                    _backgroundImage.Texture = backgroundTexture;
                }
            }

            // Old entries are discarded and new ones are numbered from 0 in list order; they
            // become children of the content frame only when Display runs.
            _items.ForEach(imageName => _menu.RemoveChildComponent(imageName));
            _items.Clear();
            var num = 0;
            foreach (var imageName in images)
            {
                _items.Add(new ImageItem(this, imageName, num++));
            }

            _menu.AddChildComponent(_closeButton);
        }

        private void ShowImage(int imageIndex)
        {
            // An index of -1 or past the end, as when the back button has focus, opens nothing.
            if (imageIndex < 0 || imageIndex >= _items.Count)
            {
                return;
            }
            ShowImage(_items[imageIndex]);
        }

        protected internal void ShowImage(ImageItem image)
        {
            UiComponent.Instance.SetEffectNone();

            _blackForegroundImage.Visible = true;
            // The previous foreground image is detached before a new one is made, so repeated
            // opens do not stack images.
            if (_foregroundImage != null)
            {
                RemoveChildComponent(_foregroundImage);
            }
            // The entry's name is used directly as the texture key; Update computes the image's
            // size and position.
            _foregroundTexture = TextureManager.Instance.GetTexture(image.Name);
            _foregroundImage = new Image("foreground", _foregroundTexture, 0, 0, DEFAULT_Z);
            AddChildComponent(_foregroundImage);

            _showingImage = true;
        }

        private void HideImage()
        {
            UiComponent.Instance.SetEffectCrt();

            // The image is hidden but stays attached until the next ShowImage removes it.
            _foregroundImage.Visible = false;
            _blackForegroundImage.Visible = false;

            _showingImage = false;

            // Freezing input for _timeInput milliseconds after the closing press keeps a press
            // that follows quickly from acting on the list straight away.
            InputComponent.Instance.FreezeInput(_timeInput);
            _timeDisplayed = GameTimer.TotalMilliseconds;
        }

        public override void Hide()
        {
            // Input is disabled and the CRT effect cleared before the base hide; the cast relies
            // on MouseListener being the adapter set in the constructor.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }

    /// <summary>
    /// One clickable list entry. Its text is the 1-based position followed by the localized text
    /// for its name, and the name itself is the key of the texture opened on click.
    /// </summary>
    public class ImageItem : Ninepatch
    {
        private static readonly int CONTENT_PADDING = 2;

        private string _name;
        private int _index;
        private bool _selected;

        public string Name => _name;

        public ImageItem(ImagesScreen screen, string name, int index)
            : base("image-" + name, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 1, screen.ContentNinepatch.ContentItem.Width, 0)
        {
            _name = name;
            _index = index;
            // Height is the font's line height, 2 pixels of padding on each side and the frame
            // insets; width is the content frame's inner width.
            Height = screen.simpleFont.UiHeight + CONTENT_PADDING * 2 + NinepatchData.InsetBottom + NinepatchData.InsetTop;
            ColorSet(Pink, false);

            var label = new Label("label-" + name, screen.simpleFont, (index + 1) + ". " + TextManager.Instance.GetText(name));
            label.X = CONTENT_PADDING;
            label.Y = CONTENT_PADDING;
            AddChildComponent(label);
            UpdateGeometry();

            // Hover selects without auto-scrolling; click opens the image directly, without
            // changing the selection.
            MouseListener = new MouseAdapter
            {
                MouseEnteredAction = evnt => screen.SelectItem(this, false),
                MouseClickedAction = evnt => screen.ShowImage(this)
            };
        }


        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Acts only on a real change, so reselecting the selected entry plays no sound.
                // Selected entries turn Blue2 with the switch sound, and deselected ones return to
                // pink.
                if (_selected != value)
                {
                    _selected = value;
                    if (_selected)
                    {
                        ColorSet(Blue2, false);
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"));
                    }
                    else
                    {
                        ColorSet(Pink, false);
                    }
                }
            }
        }
    }
}
