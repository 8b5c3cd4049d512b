/*
 * Shows a full-screen warning image with centered text, then continues on its own after a fixed
 * time. Each Update fits the screen to its parent, centers the image and places the text beside
 * it, and adds the elapsed time. After more than _timer milliseconds the screen calls the close
 * callback, or shows the in-game menu when no callback is set.
 */
using Microsoft.Xna.Framework;
using game.font;
using game.text;
using game.texture;

namespace game.ui {
        public class EpilepsyWarningScreen : UiItem {
                private static readonly int DefaultZ = 1;
                private static readonly int MenuWidth = 300;
                private static readonly int MenuHeight = 220;

                private static readonly int ButtonWidth = 160;

                private static readonly int ButtonSeparate = 2;

                private readonly Image _warningImage;
                private readonly BitmapText _textWarning;

                private System.Action _closeCallback;
                private int _timeDisplayed;
                private readonly int _timer = 5000;

                /// <summary>
                /// The size given to the base is only a starting value. Update replaces it with the
                /// parent's size every frame.
                /// </summary>
                public EpilepsyWarningScreen() : base("epilepsy-container", 0, 0, DefaultZ, 1000, 1000, 1, false) {
                        this.Visible = false;
                        
                        BitmapFontData font = BitmapFontsManager.Instance.GetFont();

                        _warningImage = new Image("warning", 
                                TextureManager.Instance.GetTexture("ui_epileptic_warning"), 
                                0, 
                                0, 
                                0);
                        AddChildComponent(_warningImage);
                        
                        _textWarning = new BitmapText("warning-text", 
                                font, 
                                TextManager.Instance.GetText("warning.epilepsy"), 
                                0, 
                                0, 
                                0, 
                                MenuWidth, 
                                MenuHeight, 
                                true);
                        _textWarning.SetAlignCenter();
                        AddChildComponent(_textWarning);
                }

                public override void Display() {
                        // Lays out the children before showing them, so they do not appear at
                        // their constructor position for the first frame.
                        Update(0);
                        base.Display();

                        this.Inputable = true;
                }

                public override void Update(int elapsedMilliseconds) {
                        this.Width = ParentItem.Width;
                        this.Height = ParentItem.Height;

                        this.X = 0;
                        this.Y = 0;

                        _warningImage.X = (Width - _warningImage.Width) / 2;
                        // The image is centered, then moved 64 units from the vertical center. The
                        // text is placed 16 units from the image's Y.
                        _warningImage.Y = (Height - _warningImage.Height) / 2 + 64;
                        
                        _textWarning.X = (Width - _textWarning.Width) / 2;
                        _textWarning.Y = _warningImage.Y - 16;

                        _timeDisplayed += elapsedMilliseconds;
                        // The counter resets once the time is exceeded, so if the screen stays
                        // displayed the action repeats after another _timer milliseconds.
                        if (_timeDisplayed > _timer) {
                                _timeDisplayed = 0;
                                if (_closeCallback != null) {
                                        _closeCallback.Invoke();
                                }
                                else {
                                        // Without a callback, the screen falls back to showing the
                                        // in-game menu.
                                        UiComponent.Instance.ShowInGameMenu();
                                }
                        }
                        
                        base.Update(elapsedMilliseconds);
                }

                public override void Hide() {
                        this.Inputable = false;
                        base.Hide();
                }

                public System.Action CloseCallback {
                        get => _closeCallback;
                        set => _closeCallback = value;
                }

                public override game.texture.TextureAtlas TextureAtlas => UiComponent.UiAtlas;
        }
}
