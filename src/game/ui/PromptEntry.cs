/*
 * Draws one selectable prompt line as a button made of a selector arrow and three copies of the
 * same wrapped text, in normal, hover and pressed colors, stacked at one position. Only one text
 * copy is visible at a time. Pressing shows the pressed copy, releasing or entering shows the
 * hover copy, entering also shows the arrow, and exiting restores the normal copy. Setting Visible
 * or Inputable also resets the normal look. Entering plays a switch sound unless Silent is set and
 * then runs OnEntryCallback, which Prompt uses to exit the sibling entries.
 */
using System;
using game.font;
using game.interaction.action.output;
using game.persistence;
using game.sound;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class PromptEntry : Button
    {
        private readonly Image _selectorImage;

        private readonly BitmapText _normalText;

        private readonly BitmapText _hoverText;

        private readonly BitmapText _clickText;
        
        private readonly int _space = 5;

        private readonly Color _normalTextColor;

        private readonly Color _hoverTextColor;

        private readonly Color _clickTextColor;

        public PromptEntry(String id, Texture selectorTexture, Color selectorColor, string text,
            BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, Color clickTextColor, int x,
            int y, int z, int  width, int height) : base(id, x, y, z, width, height)
        {
            var BorderSelector = 2;
            // The arrow sits two units left of the entry origin, and the text starts right after
            // the arrow's width.
            _selectorImage = new Image("selector", selectorTexture, -BorderSelector, 0, 0);
            _selectorImage.ColorSet(selectorColor);
            AddChildComponent(_selectorImage);
            _normalTextColor = normalTextColor;
            _hoverTextColor = hoverTextColor;
            _clickTextColor = clickTextColor;

            var xText = _selectorImage.Width;
            var yText = 0;
            
            // The wrap width excludes the arrow and its border. For example, width 300 with a
            // 10-wide arrow leaves 288.
            width = width - _selectorImage.Width - BorderSelector;
            // The text is built with a height of 1000 so that wrapping is not cut short. The entry
            // height is then taken from the measured text.
            _normalText = new BitmapText("normal-text-"+ id, textfontData, text, 0, 0, 0, width,1000, true);
            _normalText.SingleLine = false;
            _normalText.UpdateGeometry(0);

            height = _normalText.GetTextHeight();
            Height = height;
                
            // yText raises the first line to the top of the text block. Text 32 high with UiHeight
            // 16 gives 16.
            yText = _normalText.GetTextHeight() - _normalText.Font.UiHeight;

            _normalText.X = xText;
            _normalText.Y = yText;
            _normalText.ColorSet(_normalTextColor);
            AddChildComponent(_normalText);

            // The hover and pressed copies reuse the measured height and the same position, so
            // switching between them never shifts the line.
            _hoverText = new BitmapText("hover-text-"+id, textfontData, text, 0, 0, 0, width, height, true);
            _hoverText.SingleLine = false;
            _hoverText.UpdateGeometry(0);
            _hoverText.X = xText;
            _hoverText.Y = yText;
            _hoverText.ColorSet(_hoverTextColor);
            AddChildComponent(_hoverText);

            _clickText = new BitmapText("click-text-"+id, textfontData, text, 0, 0, 0, width, height, true);
            _clickText.SingleLine = false;
            _clickText.UpdateGeometry(0);
            _clickText.X = xText;
            _clickText.Y = yText;
            _clickText.ColorSet(_clickTextColor);
            AddChildComponent(_clickText);


            // The arrow's top ends one unit below the top of the first line. For an 8-high arrow
            // this gives 16 + 16 - 8 - 1 = 23.
            _selectorImage.Y = yText + _normalText.Font.UiHeight - _selectorImage.Height - 1;
            _selectorImage.Update(0);

        }

        public override void OnMousePressed()
        {
            _normalText.Visible = false;
            _clickText.Visible = true;
            _hoverText.Visible = false;
            base.OnMousePressed();
        }

        public override void OnMouseReleased()
        {
            _normalText.Visible = false;
            _clickText.Visible = false;
            _hoverText.Visible = true;
            base.OnMouseReleased();
        }

        public override void OnEnter()
        {
            _normalText.Visible = false;
            _clickText.Visible = false;
            _hoverText.Visible = true;
            _selectorImage.Visible = true;

            if (!Silent)
            {
                sound.SoundMusicComponent.Instance.Play(sound.SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"));
            }

            base.OnEnter();
            // Only entering notifies the callback; OnExit does not.
            OnEntryCallback?.Invoke();
        }

        public override void OnExit()
        {
            _normalText.Visible = true;
            _clickText.Visible = false;
            _hoverText.Visible = false;
            _selectorImage.Visible = false;
            
            base.OnExit();
        }

        public override Boolean Visible
        {
            get => base.Visible;
            // Any assignment, true or false, resets the children to the normal look with the arrow
            // hidden, which drops any hover highlight.
            set
            {
                _normalText.Visible = true;
                _clickText.Visible = false;
                _hoverText.Visible = false;
                _selectorImage.Visible = false;

                base.Visible = value;
            }
        }

        public override Boolean Inputable
        {
            get => base.Inputable;
            // Gets the same reset as Visible, so changing the input state also clears a highlight.
            set
            {
                _normalText.Visible = true;
                _clickText.Visible = false;
                _hoverText.Visible = false;
                _selectorImage.Visible = false;
                base.Inputable = value;
            }
        }

        /// <summary>
        /// Height of the wrapped text. Prompt uses it both as the entry height and for the vertical
        /// spacing.
        /// </summary>
        public int TextHeight => _normalText.GetTextHeight();

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
        
        protected internal Action OnEntryCallback;
    }
}
