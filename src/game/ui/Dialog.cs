/*
 * Shows a themed message box with optional title tab, side icon and one or two centered images,
 * and moves its text through reveal, scroll and close as the player gives input or as a timer runs
 * out. Setup stores the content and Display applies it to the child components. Update then lays
 * them out each frame, runs the input-block, fast-forward, image cross-fade and auto-close timers,
 * and carries out input that the keyboard, mouse and gamepad listeners only flagged. Closing is
 * left to closeCallback, which is called once the text has nothing left to reveal or scroll, or
 * when the timer expires.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.font;
using game.ninepatch;
using game.texture;
using game.input;
using game.logger;
using game.setting;
using game.util;

namespace game.ui {
    public class Dialog : UiItem {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Dialog));

        /// <summary>
        /// Milliseconds during which input is ignored after an input is handled. Display blocks for
        /// twice this value.
        /// </summary>
        public static readonly int InputBlockTime = 100;

        protected static readonly int DefaultZ = 1;
        public static readonly int DefaultLineCount = 3;
        /// <summary>
        /// Horizontal distance of the title tab from the left edge of the dialog box, or from its
        /// right edge when leftIcon is set.
        /// </summary>
        protected static readonly int TitleOffset = 38;
        protected static readonly int DialogWidth = 348;
        protected static readonly int DialogHeightOffset = 0;
        /// <summary>
        /// Y position of the dialog box inside this container, applied in the constructor and again
        /// on every Update.
        /// </summary>
        protected static readonly int DefaultBorderOffset = 16;

        protected string text;
        protected string title;
        protected bool leftIcon;
        protected bool rightIcon;
        protected DialogTheme theme;

        protected readonly Ninepatch dialogNinePatch;
        protected readonly Image borderLine;
        protected readonly BitmapText textBitmapText;

        protected readonly Ninepatch titleNinepatch;
        protected readonly BitmapText titleBitmapText;

        protected readonly ImageButton arrowDownDetail;
        protected readonly ImageButton arrowUpDetail;

        protected Image image;

        protected Image centerImagePrevious;
        /// <summary>
        /// Two-element array of X and Y offsets added to the centered position. Update indexes it
        /// whenever the matching image is visible.
        /// </summary>
        protected int[] centerImagePreviousOffset;
        public Image centerImageCurrent;
        public int[] centerImageCurrentOffset;

        /// <summary>
        /// Set by OnInputDown and OnInputUp and cleared in Update, so input events only record a
        /// request and the action runs during the update pass.
        /// </summary>
        protected bool inputDownFlag;
        protected bool inputUpFlag;

        /// <summary>
        /// Recomputed on every Update. It is true only while the activate key or button is
        /// long-pressed and the dialog accepts fast-forward.
        /// </summary>
        private bool _fastForward;

        /// <summary>
        /// Auto-close delay given to Setup. Zero or less means the dialog closes only through input
        /// or fast-forward.
        /// </summary>
        protected int timerClose;
        /// <summary>
        /// Counts down in Update. While positive, the Inputable getter returns false, so a timed
        /// dialog ignores player input until it closes.
        /// </summary>
        protected int remainingTimeBeforeClose;
        protected Dialog previousDialog;
        /// <summary>
        /// Counts down from fadeCenterImagesTimer after Setup chose to cross-fade from the previous
        /// dialog's center image.
        /// </summary>
        protected int remainingFadeCenterImagesTimer;
        protected System.Action closeCallback;
        protected System.Action displayCallback;
        /// <summary>
        /// Countdown of the input block. Update restores Inputable when it reaches zero.
        /// </summary>
        protected int timeBeforeInputable;
        protected readonly int fadeCenterImagesTimer = 500;
        /// <summary>
        /// Cleared after fast-forward has called closeCallback, so a held key closes only once per
        /// Setup. Setup sets it back to true.
        /// </summary>
        protected bool CanFastForward = true;
        
        public Dialog()
                : base("dialog-container", 0, UiComponent.Instance.ScreenUiHeight, DefaultZ, UiComponent.Instance.ScreenUiWidth, UiComponent.Instance.ScreenUiHeight, 1, false) {
            // The container starts hidden and ignores input until Display is called.
            Visible = false;
            Inputable = false;

            UpdateGeometry(0);

            centerImagePrevious = new Image("image-previous-center-dialog", null, 0, 0, DefaultZ);
            AddChildComponent(centerImagePrevious);

            centerImageCurrent = new Image("image-current-center-dialog", null, 0, 0, DefaultZ);
            AddChildComponent(centerImageCurrent);

            dialogNinePatch = new Ninepatch("ninepatch-dialog", game.ninepatch.NinepatchManager.Instance.GetNinepatchData("ui_dialog2_main"), 0, 0, DefaultZ, 0, 0, false);
            AddChildComponent(dialogNinePatch);

            borderLine = new Image("line", game.texture.TextureManager.Instance.GetTexture("ui_dialog2_border"), 0, 0, 0);
            AddChildComponent(borderLine);

            image = new Image("image-dialog", null, 0, 0, DefaultZ);
            AddChildComponent(image);

            textBitmapText = new BitmapText("text-dialog", game.font.BitmapFontsManager.Instance.GetFont(), "", 0, 0, DefaultZ, 0, 0, false);
            dialogNinePatch.AddChildComponent(textBitmapText);

            titleNinepatch = new Ninepatch("ninepatch-title-dialog", game.ninepatch.NinepatchManager.Instance.GetNinepatchData("ui_dialog2_tab"), 0, 0, DefaultZ, 0, 0, true);
            AddChildComponent(titleNinepatch);

            titleBitmapText = new BitmapText("text-title-dialog", game.font.BitmapFontsManager.Instance.GetBoldFont(), "", 0, 0, DefaultZ);
            titleBitmapText.SingleLine = true;
            if (BitmapFontsManager.Instance.IsCJK()) {
                titleBitmapText.ColorSet(game.ui.UiItem.CjkDialogColor);
            }
            titleNinepatch.AddChildComponent(titleBitmapText);

            dialogNinePatch.Width = DialogWidth;
            dialogNinePatch.X = 0;
            // The box is tall enough for DefaultLineCount lines plus the ninepatch insets. For
            // example, a font UiHeight of 10 with insets of 8 and 8 gives 3 * 10 + 8 + 8 + 0 = 46.
            int height = DefaultLineCount * textBitmapText.Font.UiHeight + dialogNinePatch.NinepatchData.InsetTop + dialogNinePatch.NinepatchData.InsetBottom + DialogHeightOffset;
            dialogNinePatch.Y = DefaultBorderOffset;
            dialogNinePatch.Height = height;
            dialogNinePatch.UpdateGeometry(0);

            arrowDownDetail = new ImageButton("arrow-down-" + Id, game.texture.TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), Color.White, new Color(255, 140, 0, 255), new Color(255, 140, 0, 255), 0, 0, DefaultZ);
            AddChildComponent(arrowDownDetail);
            arrowDownDetail.X = (Width - arrowDownDetail.Width) / 2;
            // This starting position is replaced in Update once the arrow becomes visible.
            arrowDownDetail.Y = -Height + arrowDownDetail.Height;
            arrowDownDetail.UpdateGeometry(0);
            arrowDownDetail.Visible = false;

            arrowUpDetail = new ImageButton("arrow-up-" + Id, game.texture.TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), Color.White, new Color(255, 140, 0, 255), new Color(255, 140, 0, 255), 0, 0, DefaultZ);
            AddChildComponent(arrowUpDetail);
            arrowUpDetail.X = (Width - arrowUpDetail.Width) / 2;
            arrowUpDetail.Y = dialogNinePatch.Y;
            arrowUpDetail.UpdateGeometry(0);
            arrowUpDetail.Visible = false;

            // The arrows scroll at once instead of setting an input flag, and then block input so
            // the same click is not also handled as a general click.
            arrowDownDetail.Callback = () => {
                ScrollDown();
                Inputable = false;
                timeBeforeInputable = InputBlockTime;
            };
            arrowUpDetail.Callback = () => {
                ScrollUp();
                Inputable = false;
                timeBeforeInputable = InputBlockTime;
            };
            KeyListener = new KeyAdapter {
                                                 KeyPressedAction = e => {
                                                         // Input is skipped while blocked or already consumed
                                                         // by another listener. Held keys repeat nothing, so
                                                         // one press advances the dialog by one step.
                                                         if (Inputable && !e.Consumed) {
                                                                 if (e.AutoRepeat) {
                                                                         return;
                                                                 }
                                                                 if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up) {
                                                                         OnInputUp();
                                                                         e.Consumed = true;
                                                                 } else if (e.Key == Keys.Space || e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e)) {
                                                                         OnInputDown();
                                                                         e.Consumed = true;
                                                                 } else if (InputComponent.KEY_DOWN.IsTriggeredFor(e)) {
                                                                         if (textBitmapText != null && textBitmapText.HasTextDown) {
                                                                                 OnInputDown();
                                                                                 e.Consumed = true;
                                                                         }
                                                                 } else if (e.Key == Keys.Escape && !textBitmapText.HasTextDown) {
                                                                         OnInputDown();
                                                                 }

                                                                 // Every consumed key starts the input block, so a
                                                                 // second press in the next InputBlockTime
                                                                 // milliseconds is ignored.
                                                                 if (e.Consumed) {
                                                                         Inputable = false;
                                                                         timeBeforeInputable = InputBlockTime;
                                                                 }
                                                         }
                                                 }, // keyPressedAction
                                         };

            MouseListener = new MouseAdapter {
                                                     MouseScrolledAction = evt => {
                                                             if (evt.ScrollVDiff > 0) {
                                                                     OnInputUp();
                                                             } else if (evt.ScrollVDiff < 0) {
                                                                     OnInputDown();
                                                             }
                                                             Inputable = false;
                                                             timeBeforeInputable = InputBlockTime;
                                                     },
                                                     MouseClickedAction = evt => {
                                                             if (Inputable) {
                                                                     // Clicks on either arrow are left to the arrow
                                                                     // callbacks. Any other click inside the container
                                                                     // advances the dialog.
                                                                     if (!arrowDownDetail.IsMouseOver() && !arrowUpDetail.IsMouseOver()) {
                                                                             OnInputDown();
                                                                     }
                                                                     Inputable = false;
                                                                     timeBeforeInputable = InputBlockTime;
                                                             }
                                                     }
                                             };

            GamepadListener = new GamepadAdapter {
                                                         ButtonPressedAction = evt => {
                                                                 // Mirrors the key handler without an Escape case: up
                                                                 // scrolls back, select advances, and down advances
                                                                 // only while text remains below.
                                                                 if (!evt.AutoRepeat) {
                                                                         bool used = false;
                                                                         if (InputComponent.BUTTON_UP.IsTriggeredFor(evt)) {
                                                                                 OnInputUp();
                                                                                 used = true;
                                                                         } else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(evt)) {
                                                                                 OnInputDown();
                                                                                 used = true;
                                                                         } else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(evt) && textBitmapText != null && textBitmapText.HasTextDown) {
                                                                                 OnInputDown();
                                                                                 used = true;
                                                                         }

                                                                         if (used) {
                                                                                 Inputable = false;
                                                                                 timeBeforeInputable = InputBlockTime;
                                                                         }
                                                                 }
                                                         }
                                                 };
        }

        /// <summary>
        /// Only stores state and does not show anything. Display must be called afterwards to apply
        /// it. The timer sets both the stored delay and its countdown, and CanFastForward is
        /// re-armed for this content.
        /// </summary>
        public void Setup(DialogTheme theme, string title, string text, Texture iconTexture, Texture imageTexture, int[] imageOffset, bool leftIcon, bool rightIcon, int timer, Dialog previousDialog, System.Action displayCallback, System.Action closeCallback) {
            Logger.Debug("setup message with text :" + text);
            this.theme = theme;
            this.title = title;
            this.text = text;

            image.Texture = iconTexture;
            // A cross-fade runs only when the previous dialog showed a center image whose texture
            // differs from the new one. In any other case the old image is cleared and the new one
            // appears at full opacity.
            if (previousDialog != null && previousDialog.centerImageCurrent != null && previousDialog.centerImageCurrent.Texture != null && previousDialog.centerImageCurrent.Texture != imageTexture) {
                centerImagePrevious.Texture = previousDialog.centerImageCurrent.Texture;
                centerImagePreviousOffset = previousDialog.centerImageCurrentOffset;
                remainingFadeCenterImagesTimer = fadeCenterImagesTimer;
            }
            else {
                centerImagePrevious.Texture = null;
                centerImagePreviousOffset = null;
                remainingFadeCenterImagesTimer = 0;
            }

            centerImageCurrent.Texture = imageTexture;
            centerImageCurrentOffset = imageOffset;
            this.leftIcon = leftIcon;
            this.rightIcon = rightIcon;
            timerClose = timer;
            remainingTimeBeforeClose = timer;
            this.previousDialog = previousDialog;
            this.displayCallback = displayCallback;
            this.closeCallback = closeCallback;
            CanFastForward = true;
        }

        public override bool Inputable
        {
            get
            {
                // Returns false while the auto-close countdown is still running, whatever was last
                // assigned. The setter only changes the base flag, which takes effect once the
                // countdown ends.
                return remainingTimeBeforeClose <= 0 && base.Inputable;
            }
            set
            {
                base.Inputable = value;
            }
        }

        /// <summary>
        /// Overridable test of whether the dialog box is shown. With a null or empty text, only the
        /// center images can appear.
        /// </summary>
        protected virtual bool ShouldDisplayDialog() {
            return !string.IsNullOrEmpty(text);
        }
        
        public override void Display() {
            // Updates are disabled while the children are rebuilt and enabled again after
            // base.Display.
            Updatable = false;

            if (theme == null) {
                theme = DialogTheme.DEFAULT;
            }

            dialogNinePatch.ColorSet(theme.DialogMainColor);

            if (ShouldDisplayDialog()) {
                dialogNinePatch.Visible = true;
                textBitmapText.Text = this.text;
                // The text is fitted to the ninepatch content area. Its width is reduced by the
                // icon's width on whichever side the icon is shown, but only when an icon texture
                // is set.
                textBitmapText.Height = dialogNinePatch.ContentItem.Height;
                // Places the text at (DefaultLineCount - 1) font lines, which is 2 * UiHeight with
                // the default count of 3.
                textBitmapText.Y = (DefaultLineCount - 1) * textBitmapText.Font.UiHeight;
                if (rightIcon) {
                    textBitmapText.X = 0;
                    textBitmapText.Width = dialogNinePatch.ContentItem.Width - (image.Texture != null ? image.Width : 0);
                } else if (leftIcon) {
                    textBitmapText.X = image.Texture != null ? image.Width : 0;
                    textBitmapText.Width = dialogNinePatch.ContentItem.Width - (image.Texture != null ? image.Width : 0);
                } else {
                    textBitmapText.X = 0;
                    textBitmapText.Width = dialogNinePatch.ContentItem.Width;
                }
                
                textBitmapText.ColorSet(theme.DialogTextColor);
                // The text is updated here so that HasTextDown and HasTextUp reflect the new text
                // when the arrows are shown below.
                textBitmapText.Update(0);
                textBitmapText.UpdateColor(0);
                textBitmapText.TextOffsetX = 0;
                textBitmapText.TextOffsetY = 0;
                
            }
            else {
                dialogNinePatch.Visible = false;
            }

            // The title tab appears only together with the dialog box and a non-empty title. The
            // text is padded with a space on each side, and the tab is sized to match it.
            if (dialogNinePatch.Visible && title != null && title.Length > 0) {
                titleBitmapText.Visible = true;
                titleNinepatch.Visible = true;
                titleBitmapText.Text = " " + title + " ";
                titleBitmapText.UpdateGeometry(0);
                titleBitmapText.X = 0;
                titleBitmapText.Y = 0;
                titleNinepatch.Width = titleBitmapText.Width;
                titleNinepatch.Height = titleBitmapText.Height;
                // In CJK mode the fixed CJK color replaces the theme's title color, as in the
                // constructor.
                titleBitmapText.ColorSet(BitmapFontsManager.Instance.IsCJK() ? game.ui.UiItem.CjkDialogColor : theme.TitleTextColor);
                titleNinepatch.ColorSet(theme.TitleMainColor);
                titleNinepatch.UpdateGeometry(0);
            }
            else {
                titleBitmapText.Visible = false;
                titleNinepatch.Visible = false;
            }

            borderLine.Visible = dialogNinePatch.Visible;

            arrowDownDetail.Visible = dialogNinePatch.Visible && textBitmapText.HasTextDown;
            arrowUpDetail.Visible = dialogNinePatch.Visible && textBitmapText.HasTextUp;

            image.Visible = false;
            // The icon is shown only beside a visible box and only when leftIcon or rightIcon is
            // set. On the left, a texture whose name starts with "people" is drawn reversed, and
            // it is never reversed on the right.
            if (image.Texture != null && dialogNinePatch.Visible) {
                if (rightIcon) {
                    image.Reversed = false;
                    image.Visible = true;
                } else if (leftIcon) {
                    image.Visible = true;
                    image.Reversed = image.Texture.Name.StartsWith("people");
                }
            }

            centerImagePrevious.Visible = centerImagePrevious.Texture != null;
            centerImageCurrent.Visible = centerImageCurrent.Texture != null;

            // At the start of a cross-fade the old image is fully visible and the new one is
            // transparent. Otherwise only the new image shows.
            if (remainingFadeCenterImagesTimer > 0) {
                centerImagePrevious.ColorSet(Color.White);
                centerImageCurrent.ColorSet(Color.Transparent);
            } else {
                centerImagePrevious.ColorSet(Color.Transparent);
                centerImageCurrent.ColorSet(Color.White);
            }

            base.Display();
            Updatable = true;

            Inputable = false;
            // Blocks input for twice the normal time, so the press that opened the dialog does not
            // also advance it.
            timeBeforeInputable = InputBlockTime * 2;

            if (displayCallback != null) {
                displayCallback();
            }
        }// Display()


        public override void Update(int elapsedMilliseconds) {
            // Counts down the input block. While the auto-close timer is running, the getter keeps
            // returning false, so this branch runs each frame and holds the countdown at zero.
            if (!Inputable) {
                timeBeforeInputable -= elapsedMilliseconds;
                if (timeBeforeInputable <= 0) {
                    timeBeforeInputable = 0;
                    Inputable = true;
                }
            }

            _fastForward = false;
            if (Inputable && CanFastForward) {
                if (GamepadManager.Instance.HasGamepad) {
                    if (GamepadManager.Instance.IsButtonLongPressed(GamepadButton.RT) || GamepadManager.Instance.IsButtonLongPressed(SettingsGamepad.BUTTON_ACTIVATE.InputButton)) {
                        _fastForward = true;
                    }
                }

                if (KeyboardManager.Instance.IsKeyLongPressed(SettingsKeyboard.KEY_ACTIVATE.InputKey)) {
                    _fastForward = true;
                }
                
                // Fast-forward does one step per frame: it speeds up the reveal, scrolls, or
                // finally closes. The tripled elapsed time is used for every later step of this
                // Update, including the fade and close timers and base.Update.
                if (_fastForward) {
                    if (textBitmapText.IsRevealing()) {
                        elapsedMilliseconds *= 3;
                    }
                    else if (textBitmapText.HasTextDown) {
                        ScrollDown();
                    }
                    else if (closeCallback != null) {
                        Logger.Debug("executing callback of dialog 1");
                        closeCallback();
                        CanFastForward = false;
                    }
                }
            }
            

            // The container always covers its parent. Children are positioned relative to this
            // size every frame.
            X = 0;
            Y = 0;
            Width = ParentItem.Width;
            Height = ParentItem.Height;

            if (dialogNinePatch.Visible) {
                dialogNinePatch.X = (Width - dialogNinePatch.Width) / 2;
                dialogNinePatch.Y = DefaultBorderOffset;
            }

            // The icon sits inside the box on the chosen side. Textures named with the "people"
            // prefix are pinned 1 unit above the box's Y, and other icons are centered vertically
            // in the box.
            if (image != null && image.Visible) {
                bool isPortrait = image.Texture.Name.StartsWith("people");
                int x = 0;
                int y = 0;
                if (rightIcon) {
                    x = dialogNinePatch.X + dialogNinePatch.Width - image.Width - dialogNinePatch.NinepatchData.InsetRight;
                    if (isPortrait) {
                        y = dialogNinePatch.Y + 1;
                    } else {
                        y = dialogNinePatch.Y + (dialogNinePatch.Height - image.Height) / 2;
                    }
                } else if (leftIcon) {
                    x = dialogNinePatch.X + dialogNinePatch.NinepatchData.InsetLeft;
                    if (isPortrait) {
                        y = dialogNinePatch.Y + 1;
                    } else {
                        y = dialogNinePatch.Y + (dialogNinePatch.Height - image.Height) / 2;
                    }
                } // if(leftIcon)
                image.X = x;
                image.Y = y;
            }// if(this.image != null && this.image.visible)

            if (centerImageCurrent != null && centerImageCurrent.Visible) {
                // The image is centered horizontally and centered in the space outside the dialog
                // box vertically. For example, Height 270, box height 60 and image height 100 give
                // (270 - 100 - 60) / 2 + 60 = 115 before the offset is added.
                int xCenter = (Width - centerImageCurrent.Width) / 2;
                int yCenter = (Height - centerImageCurrent.Height - dialogNinePatch.Height) / 2 + dialogNinePatch.Height;
                centerImageCurrent.X = xCenter + centerImageCurrentOffset[0];
                centerImageCurrent.Y = yCenter + centerImageCurrentOffset[1];
            }
            if (centerImagePrevious != null && centerImagePrevious.Visible) {
                int xCenter = (Width - centerImagePrevious.Width) / 2;
                int yCenter = (Height - centerImagePrevious.Height - dialogNinePatch.Height) / 2 + dialogNinePatch.Height;
                centerImagePrevious.X = xCenter + centerImagePreviousOffset[0];
                centerImagePrevious.Y = yCenter + centerImagePreviousOffset[1];
            }

            if (remainingFadeCenterImagesTimer > 0) {
                remainingFadeCenterImagesTimer -= elapsedMilliseconds;
                if (remainingFadeCenterImagesTimer <= 0) {
                    if (centerImagePrevious != null && centerImagePrevious.Visible) {
                        centerImagePrevious.ColorSet(Color.Transparent);
                    }
                    if (centerImageCurrent != null && centerImageCurrent.Visible) {
                        centerImageCurrent.ColorSet(Color.White);
                    }
                } else {
                    if (centerImagePrevious != null && centerImagePrevious.Visible) {
                        // Multiplying by 4 keeps the old image fully opaque until only a quarter
                        // of the fade remains. With a fade of 500 ms, the alpha is 1 down to 125
                        // ms and then falls to 0.
                        float alpha = remainingFadeCenterImagesTimer / (float)(fadeCenterImagesTimer) * 4;
                        alpha = MathUtils.Constraint(alpha, 0, 1f);
                        centerImagePrevious.ColorSet(new Color(1f, 1f, 1f, alpha));
                    }
                    if (centerImageCurrent != null && centerImageCurrent.Visible) {
                        // The new image fades in linearly. At 250 ms remaining out of 500 its
                        // alpha is 1 - 0.5 = 0.5.
                        float alpha = 1f - remainingFadeCenterImagesTimer / (float)(fadeCenterImagesTimer);
                        alpha = MathUtils.Constraint(alpha, 0, 1f);
                        centerImageCurrent.ColorSet(new Color(1f, 1f, 1f, alpha));
                    }
                }
            }

            if (titleNinepatch.Visible) {
                if (leftIcon) {
                    // With a left icon the tab moves to the right end of the box, so it does not
                    // sit over the portrait's side.
                    titleNinepatch.X = dialogNinePatch.X + dialogNinePatch.Width - titleNinepatch.Width - TitleOffset;
                } else {
                    titleNinepatch.X = dialogNinePatch.X + TitleOffset;
                }
                // The tab is drawn against the box edge at Y + Height, overlapping it by one unit.
                titleNinepatch.Y = dialogNinePatch.Y + dialogNinePatch.Height - 1;
            } // if(this.titleNinepatch.visible)

            // The border line covers the part of that same edge not taken by the title tab. With
            // the tab on the right, it runs from the left inset to the tab. Otherwise it starts at
            // the tab's right end and covers the rest of the content width.
            if (dialogNinePatch.Visible) {
                var x1 = 0;
                var x2 = 0;
                if (titleNinepatch.Visible) {
                    if (leftIcon) {
                        x1 = dialogNinePatch.X + dialogNinePatch.NinepatchData.SourceInsetLeft;
                        x2 = titleNinepatch.X;
                    }
                    else {
                        x1 = titleNinepatch.X + titleNinepatch.Width;
                        x2 = x1 + dialogNinePatch.ContentItem.Width - titleNinepatch.Width;
                    }
                }
                else {
                    x1 = dialogNinePatch.X + dialogNinePatch.NinepatchData.SourceInsetLeft;
                    x2 = x1 + dialogNinePatch.ContentItem.Width;
                }

                borderLine.X = x1;
                borderLine.Width = x2 - x1;
                borderLine.Y = dialogNinePatch.Y + dialogNinePatch.Height - 1;
            }

            if (arrowDownDetail.Visible) {
                arrowDownDetail.X = (Width - arrowDownDetail.Width) / 2;
                arrowDownDetail.Y = dialogNinePatch.Y - 2;
            } // if(this.arrowDownDetail.visible )

            if (arrowUpDetail.Visible) {
                arrowUpDetail.X = (Width - arrowUpDetail.Width) / 2;
                arrowUpDetail.Y = dialogNinePatch.Y + dialogNinePatch.Height - 2;
            } // if(this.arrowUpDetail.visible )
            // Queued input runs after the layout is updated. A down request is handled before an
            // up request from the same frame.
            if (inputDownFlag) {
                inputDownFlag = false;
                HandleInputDown();
            } // if(this.inputDownFlag)
            if (inputUpFlag) {
                inputUpFlag = false;
                HandleInputUp();
            } // if(this.inputUpFlag)

            if (remainingTimeBeforeClose > 0) {
                remainingTimeBeforeClose -= elapsedMilliseconds;
                // When the timer expires, the text is shown in full and the close callback runs.
                // This Update then returns without calling base.Update.
                if (remainingTimeBeforeClose <= 0) {
                    textBitmapText.StopReveal();
                    if (closeCallback != null) {
                        Logger.Debug("executing callback of dialog 2");
                        closeCallback();
                    }
                    
                    return;
                }
            }
            base.Update(elapsedMilliseconds);
        }// Update(int)

        public override void Hide() {
            Inputable = false;
            // The reference is dropped so the hidden dialog no longer holds the previous one.
            previousDialog = null;
            base.Hide();
        }

        public virtual void OnInputDown() {
            inputDownFlag = true;
        }

        public virtual void OnInputUp() {
            inputUpFlag = true;
        }

        /// <summary>
        /// Advances in three stages: first finishes an ongoing reveal, then scrolls when text
        /// remains below, and only then calls closeCallback.
        /// </summary>
        public void HandleInputDown() {
            if (textBitmapText != null) {
                if (textBitmapText.IsRevealing()) {
                    textBitmapText.StopReveal();
                } else if (textBitmapText.HasTextDown) {
                    ScrollDown();
                } else if (closeCallback != null) {
                    Logger.Debug("executing callback of dialog 3");
                    closeCallback();
                }
            }
        }

        public void HandleInputUp() {
            if (textBitmapText != null) {
                ScrollUp();
            }
        }

        public virtual void ScrollDown() {
            if (textBitmapText != null) {
                // Scrolls by three lines, the same count as DefaultLineCount. The arrows are then
                // updated to match the new scroll position.
                textBitmapText.ScrollDown(3, true);
                arrowDownDetail.Visible = textBitmapText.HasTextDown;
                arrowUpDetail.Visible = textBitmapText.HasTextUp;
            }
        }

        public virtual void ScrollUp() {
            if (textBitmapText != null) {
                textBitmapText.ScrollUp(3);
                arrowDownDetail.Visible = textBitmapText.HasTextDown;
                arrowUpDetail.Visible = textBitmapText.HasTextUp;
            }
        }

        /// <summary>
        /// Uses the atlas of the dialog ninepatch.
        /// </summary>
        public override TextureAtlas TextureAtlas => dialogNinePatch.TextureAtlas;

        public System.Action CloseCallback
        {
                get => closeCallback;
                set => closeCallback = value;
        }

        public System.Action DisplayCallback
        {
                get => displayCallback;
                set => displayCallback = value;
        }

        public BitmapText TextBitmapText => textBitmapText;
    }
}
