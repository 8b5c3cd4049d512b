/*
 * Shows a dialog whose text is followed by a vertical list of selectable choices, and reports the
 * choice the player uses. Setup copies the theme, texts, images, close timer and choices into the
 * inherited dialog fields and stores the callback. Display then rebuilds one PromptEntry per
 * choice with text, sizes the nine-patch to fit the text plus the entries, and lays them out from
 * the top down. Keyboard, mouse wheel and gamepad handlers move the highlight through OffsetEntry
 * and confirm through OnInputValidate, and a handled input blocks further input for
 * InputBlockTime. Entering an entry exits its siblings.
 */
using System.Collections.Generic;
using game.common;
using game.font;
using game.input;
using game.interaction.action.output;
using game.logger;
using game.persistence;
using game.text;
using game.texture;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Color;

namespace game.ui
{
    public class Prompt : Dialog
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Prompt));

        private readonly List<PromptChoice> _choices = new List<PromptChoice>();

        private readonly List<PromptEntry> _entries = new List<PromptEntry>();
        
        /// <summary>
        /// Vertical gap added below the main text and between entries when Display measures and
        /// places them.
        /// </summary>
        private readonly int SPACE = 5;

        /// <summary>
        /// Index into _entries of the keyboard or gamepad selection. While it is -1 and no entry
        /// reports mouse-over, the first Down lands on 0 and the first Up wraps to the last entry.
        /// </summary>
        private int _indexSelectedEntry = -1;

        /// <summary>
        /// Receives the PromptChoice behind the entry that is used. It is set by Setup and invoked
        /// from each entry's Callback built in Display.
        /// </summary>
        private System.Action<PromptChoice> _callback;

        public Prompt()
        {
            CanFastForward = false;
            // remove default menu items
            arrowDownDetail.Callback = () => { };
            arrowUpDetail.Callback = () => { };
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    // Keys are ignored while input is blocked, when an earlier listener already
                    // consumed the event, or when the event is an auto-repeat, so a held key moves
                    // the selection once.
                    if (Inputable && !e.Consumed && !e.AutoRepeat)
                    {
                        // Up and Down accept both the configurable binding and the literal arrow
                        // key. Confirming accepts Space, Enter or the interact binding.
                        if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                        {
                            OnInputUp();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                        {
                            OnInputDown();
                            e.Consumed = true;
                        }

                        else if (e.Key == Keys.Space || e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e))
                        {
                            OnInputValidate();
                            e.Consumed = true;
                        }

                        // Any handled key disables input and arms timeBeforeInputable, which
                        // throttles the next move or confirm.
                        if (e.Consumed)
                        {
                            Inputable = false;
                            timeBeforeInputable = InputBlockTime;
                        }

                    }
                }
            };
            MouseListener = new MouseAdapter
            {
                MouseScrolledAction = evt =>
                {
                    // Positive vertical scroll moves the highlight up and negative scroll moves it
                    // down. This handler does not check Inputable, and it arms the block timer
                    // even when the diff is zero.
                    if (evt.ScrollVDiff > 0)
                    {
                        OnInputUp();
                    }
                    else if (evt.ScrollVDiff < 0)
                    {
                        OnInputDown();
                    }

                    Inputable = false;
                    timeBeforeInputable = InputBlockTime;

                }
            };
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    // Gamepad presses skip only auto-repeats. Both the UI select button and the
                    // menu button confirm the highlighted choice.
                    if (!gamepadEvent.AutoRepeat)
                    {
                        var consume = false;
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                        {
                            OnInputUp();
                            consume = true;
                        }
                        else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            OnInputDown();
                            consume = true;
                        }
                        else if ( InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent))
                        {
                            OnInputValidate();
                            consume = true;
                        }

                        if (consume)
                        {
                            Inputable = false;
                            timeBeforeInputable = InputBlockTime;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Must run before Display, which builds the entries from the choices copied here. Copying
        /// into _choices means later changes to the caller's list do not reach this prompt.
        /// </summary>
        public void Setup(DialogTheme theme, string title, string text, Texture iconTexture, Texture imageTexture, int[] imageOffset, bool leftIcon, bool rightIcon, List<PromptChoice> choices, int timer, Dialog previousDialog, System.Action<PromptChoice> callback)
        {
            Logger.Debug("setup message with text :" + text);
            this.theme = theme;
            this.title = title;
            this.text = text;
            this.image.Texture = iconTexture;
            // When the previous dialog showed a different center image, its texture and offset
            // become the outgoing image and the fade timer restarts. Otherwise the remaining fade
            // time is zeroed, so no cross-fade runs.
            if (previousDialog != null && previousDialog.centerImageCurrent != null && previousDialog.centerImageCurrent.Texture != null && previousDialog.centerImageCurrent.Texture != imageTexture)
            {
                this.centerImagePrevious.Texture = previousDialog.centerImageCurrent.Texture;
                this.centerImagePreviousOffset = previousDialog.centerImageCurrentOffset;
                remainingFadeCenterImagesTimer = fadeCenterImagesTimer;
            }
            else
            {
                remainingFadeCenterImagesTimer = 0;
            }
            this.centerImageCurrent.Texture = imageTexture;
            this.centerImageCurrentOffset = imageOffset;
            this.leftIcon = leftIcon;
            this.rightIcon = rightIcon;
            // The configured close time and the running countdown both start from the same timer
            // value.
            timerClose = timer;
            remainingTimeBeforeClose = timer;
            this.previousDialog = previousDialog;
            _callback = callback;
            this._choices.Clear();
            this._choices.AddRange(choices);
            CanFastForward = false;
        }

        protected override bool ShouldDisplayDialog() {
            return text != null;
        }

        public override void Display()
        {
            base.Display();

            // The prompt stays hidden while its entries are rebuilt and laid out, and it is shown
            // again at the end of Display.
            Visible = false;

            // The text height plus SPACE leaves the gap between the main text and the first entry.
            textBitmapText.Height = textBitmapText.GetTextHeight() + SPACE;
            textBitmapText.UpdateGeometry(0);

            // remove previous entries
            _entries.Clear();
            // Old PromptEntry children are removed from the nine-patch so that repeated Display
            // calls do not stack up entries.
            dialogNinePatch.RemoveChildComponent(component => { return component is PromptEntry; });

            for (var i = 0; i < _choices.Count; i++)
            {
                var promptChoice = _choices[i];
                // Null choices and choices with null or empty text get no entry. The id still uses
                // the position in _choices, so for choices A, empty, C the ids are choice-0 and
                // choice-2.
                if (promptChoice != null && promptChoice.Text != null && promptChoice.Text.Length > 0)
                {
                    // A choice whose persistence variable holds "true" counts as alreadyUsed. It
                    // gets dark gray text and a dark orange hover color instead of white and
                    // orange.
                    var alreadyUsed = PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue(promptChoice.PersistenceId, "true");
                    var entry = new PromptEntry(
                        "choice-" + i,
                        TextureManager.Instance.GetTexture("ui_dialog_arrow_right"), 
                        Color.Orange,
                        TextManager.Instance.GetText(promptChoice.Text),
                        BitmapFontsManager.Instance.GetFont(),
                        alreadyUsed ? DarkGray : Color.White, 
                        alreadyUsed ? Color.DarkOrange : Color.Orange, 
                        Color.Red, 
                        0, 
                        0,
                        0,
                        this.textBitmapText.Width, 50);
                    // Entering this entry, whether by mouse or through OffsetEntry, calls OnExit
                    // on every other entry in _entries.
                    entry.OnEntryCallback = () =>
                    {
                        foreach (var otherEntry in this._entries)
                        {
                            if (otherEntry != entry)
                            {
                                otherEntry.OnExit();
                            }
                        }
                    };
                    // The entry starts in the normal look. Update(0) runs before its height is
                    // taken from the measured wrapped text.
                    entry.OnExit();
                    entry.Update(0);
                    entry.Height = entry.TextHeight;
                    // The loop variable is copied so that each Callback passes its own choice to
                    // the callback given to Setup.
                    var localChoice = promptChoice;
                    entry.Callback = () =>
                    {
                        _callback.Invoke(localChoice);
                    };
                    dialogNinePatch.AddChildComponent(entry);
                    _entries.Add(entry);

                }
            }

            // Example: two entries of height 20 with SPACE 5 add 50 on top of the text height, the
            // nine-patch top and bottom insets, and DialogHeightOffset.
            var entryHeight = 0;
            foreach (var entry in _entries)
            {
                entryHeight += entry.Height + SPACE;
            }
            var height = textBitmapText.GetTextHeight() + entryHeight +
                         dialogNinePatch.NinepatchData.InsetTop + dialogNinePatch.NinepatchData.InsetBottom;

            height += DialogHeightOffset;

            dialogNinePatch.Height = height;
            dialogNinePatch.UpdateGeometry(0);

            var textX = textBitmapText.X;
            // Layout runs down from the top of the content area with decreasing Y. The first line
            // of the main text sits one font line below the top, and its remaining lines are then
            // skipped. Example: content height 200, UiHeight 16 and text height 48 give text Y 184
            // and currentY 152. Entries with TextHeight 16 then land at 131 and 110.
            var currentY = dialogNinePatch.ContentItem.Height - textBitmapText.Font.UiHeight;
            textBitmapText.Y = currentY;
            currentY -= (textBitmapText.GetTextHeight() - textBitmapText.Font.UiHeight);
            foreach (var entry in _entries)
            {
                currentY -= SPACE + entry.TextHeight;
                entry.X = textX;
                entry.Y = currentY;
            }

            // The first entry is highlighted while Silent is set, so no switch sound plays on
            // open. Its OnEntryCallback also exits the other entries.
            if (_entries.Count > 0)
            {
                var entry = _entries[0];
                entry.Silent = true;
                entry.OnEnter();
                entry.Silent = false;
            }

            // The inherited scroll arrows are hidden because ScrollUp and ScrollDown do nothing
            // here.
            arrowDownDetail.Visible = false;
            arrowUpDetail.Visible = false;

            base.Update(0);
            Inputable = false;
            // After the prompt opens, input stays blocked for three times InputBlockTime, longer
            // than the block after each move.
            timeBeforeInputable = InputBlockTime * 3;

            Visible = true;
        }

        public override void Update(int elapsedMilliseconds)
        {
            
            base.Update(elapsedMilliseconds);
            // After the base update, the icon image is pinned each frame to the nine-patch Y plus
            // one.
            image.Y = dialogNinePatch.Y + 1;
            image.Update(0);
        }

        public override void OnInputDown()
        {
            OffsetEntry(1);
        }

        public override void OnInputUp()
        {
            OffsetEntry(-1);
        }

        /// <summary>
        /// An entry that reports mouse-over becomes the starting point and overrides the stored
        /// index. The index then moves by value and wraps. With 3 entries, index 2 plus 1 wraps to
        /// 0 and index 0 minus 1 wraps to 2. With no entries the index ends at 0 and nothing is
        /// entered.
        /// </summary>
        private void OffsetEntry(int value)
        {
            for (var i = 0; i < _entries.Count; i++)
            {
                var bitmapButton = _entries[i];
                if (bitmapButton.IsMouseOver())
                {
                    _indexSelectedEntry = i;
                    break;
                }
            }
            _indexSelectedEntry += value;
            if (_indexSelectedEntry < 0)
            {
                _indexSelectedEntry = _entries.Count - 1;
            }
            if (_indexSelectedEntry >= _entries.Count)
            {
                _indexSelectedEntry = 0;
            }
            // The chosen entry is entered and every other entry is exited, so the mouse hover and
            // the keyboard selection agree.
            for (var i = 0; i < _entries.Count; i++)
            {
                var bitmapButton = _entries[i];
                if (i == _indexSelectedEntry)
                {
                    bitmapButton.OnEnter();
                }
                else
                {
                    bitmapButton.OnExit();
                }
            }
        }

        /// <summary>
        /// Every entry that reports mouse-over is used. Each entry's Callback, set in Display,
        /// forwards its PromptChoice to the callback given to Setup.
        /// </summary>
        public void OnInputValidate()
        {
            for (var i = 0; i < _entries.Count; i++)
            {
                var uiItem = _entries[i];
                if (uiItem.IsMouseOver())
                {
                    uiItem.OnUse();
                }
            }
        }

        public override void ScrollDown()
        {
            // disable default scroll behavior
        }

        public override void ScrollUp()
        {
            // disable default scroll behavior
        }
        
    }
}
