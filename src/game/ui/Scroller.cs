/*
 * Builds a column of centered, shadowed text lines from a localized text and moves them up
 * steadily while shown. PrepareText turns each line into a BitmapText child, using the bold font
 * for lines that start with an underscore. It stacks the lines at decreasing Y values starting at
 * -20. Display sizes the scroller to its parent's height. Each Update recenters the scroller and
 * raises every child by whole units at 28 units per second.
 */
using System.IO;
using game.font;
using game.text;
using game.texture;

namespace game.ui
{
    public class Scroller : UiItem
    {
        private float _scroll;

        private int _scrolled;

        public Scroller(string text) : base("scroll", 0, 0, 0, 300, 300)
        {
            PrepareText(text);
        }

        public void PrepareText(string textToScroll)
        {
            var font = BitmapFontsManager.Instance.GetFont();
            var title = BitmapFontsManager.Instance.GetBoldFont();
            textToScroll = TextManager.Instance.GetText(textToScroll);

            var index = 0;
            var isTitle = false;
            var textStartX = -20;
            try
            {
                using var reader = new StringReader(textToScroll);
                while (reader.Peek() >= 0)
                {
                    var text = reader.ReadLine();
                    if (text != null)
                    {
                        isTitle = false;
                        if (text.StartsWith("_"))
                        {
                            text = text.Substring(1);
                            isTitle = true;
                        }
                        // Lines are 8 narrower than the scroller, which is 292 at the initial
                        // width of 300. textStartX is passed in the Y position.
                        var bitmapText = new BitmapText("credits-line-" + index++, isTitle ? title : font, text, 0, textStartX, 0, Width - 8, Height, true);
                        bitmapText.Shadowed = true;
                        bitmapText.SetAlignCenter();
                        bitmapText.Update(0);
                        AddChildComponent(bitmapText);
                        // Each line moves the next one down by one font line, plus one more line
                        // when it wraps. A line that wraps to three rows still gets only one extra
                        // line. With UiHeight 16, lines sit at -20, then -36, then -68 after a
                        // wrapped line.
                        textStartX -= bitmapText.Font.UiHeight;
                        if (bitmapText.GetTextHeight() > bitmapText.Font.UiHeight)
                        {
                            textStartX -= bitmapText.Font.UiHeight;
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
            }
        }

        public override void Display()
        {
            Height = ParentItem.Height;
            Y = 0;
            Updatable = false;
            base.Display();
            Updatable = true;
            Inputable = false;
        }

        public override void Update(int elapsedMilliseconds)
        {
            Height = ParentItem.Height;
            // Size and horizontal centering follow the parent on every frame, so resizing the
            // parent is picked up while the text scrolls.
            X = (ParentItem.Width - Width) / 2;
            PositionChanged = true;
            GeometryChanged = true;
            // Fractional progress accumulates, and each whole unit moves every child up by one.
            // Three 16 ms frames add 1.344, which gives one step and leaves 0.344.
            _scroll += 2.8f * elapsedMilliseconds / 100f;
            while (_scroll > 1)
            {
                _scroll--;
                _scrolled++;
                foreach (var child in Children)
                {
                    child.Y = child.Y + 1;
                    child.PositionChanged = true;
                }
            }
            base.Update(elapsedMilliseconds);
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        public override void Hide()
        {
            Inputable = false;
            base.Hide();
        }
    }
}
