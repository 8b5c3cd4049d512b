/*
 * Shows a short text message in a ninepatch box with a border line under the text, then hides it
 * after displayTime milliseconds. Setup stores the text. Display lays out the box and schedules
 * the hide. Update keeps the box centered at the top of its parent.
 */
using game.font;
using game.logger;
using game.ninepatch;
using game.texture;
using game.timer;
namespace game.ui
{
	public class Toast : Ninepatch
	{
		readonly static int DEFAULT_Z = 1;

		static readonly Logger Logger = LogManager.GetLogger(typeof(Toast));

		readonly static int TOAST_WIDTH = 300;
		readonly static int TOAST_HEIGHT = 32;

		TimedCallback currentTimedCallback;
		private int displayTime=1000;

		string text;

		Image line;
		BitmapText textBitmapText;

		public Toast():base("toast", NinepatchManager.Instance.GetNinepatchData("ui_dialog2_main"), 0, TOAST_HEIGHT, DEFAULT_Z, TOAST_WIDTH, TOAST_HEIGHT, true)
		{
			Visible = false;
			
			textBitmapText = new BitmapText("text-toast", BitmapFontsManager.Instance.GetFont(), "", 0, 0, DEFAULT_Z, 0, 0, false);
			AddChildComponent(textBitmapText);

			line = new Image("line", TextureManager.Instance.GetTexture("ui_dialog2_border"), 0, 0, 0);
			AddChildComponent(line);
		}

		public override void Display() 
		{
			Width = TOAST_WIDTH;
			Height = TOAST_HEIGHT;
			textBitmapText.Text = this.text;
			textBitmapText.Width = ContentItem.Width;
			textBitmapText.X = 0;
			// Sets the text's Y from the text height minus one font line height. A text height of
			// 20 with UiHeight 16 gives Y = 4.
			textBitmapText.Y = textBitmapText.GetTextHeight() - textBitmapText.Font.UiHeight;
			textBitmapText.Update(0);
			// Shrinks the box to the measured text height after the layout pass at the base width.
			Height = textBitmapText.GetTextHeight();
			Update(0);
			line.X = 0;
			line.Y = textBitmapText.Y + textBitmapText.Font.UiHeight + NinepatchData.SourceInsetTop + 1;
			// Fits the line between the left and right insets. A width of 300 with insets of 8 and
			// 8 gives 284.
			line.Width = Width - (NinepatchData.SourceInsetLeft + NinepatchData.SourceInsetRight);
			if(currentTimedCallback != null) {
				// Marking the earlier timer done keeps it from hiding a toast that was shown
				// again.
				currentTimedCallback.Done = true;
				currentTimedCallback = null;
			}
			if(currentTimedCallback == null) {
				currentTimedCallback = new TimedCallbackImpl(displayTime, 1, false, () => {
					Hide();
				});
				
				TimerComponent.Instance.AddUpdatableCallback(currentTimedCallback, true);
			}
			base.Display();
		}

		public override void Update(int elapsedMilliseconds) 
		{
			// Centers the toast horizontally. A parent width of 800 and toast width of 300 give X
			// = 250.
			X = (ParentItem.Width-Width) / 2;
			Y = 4;
			base.Update(elapsedMilliseconds);
		}


		public void Setup(string text) {
			Logger.Debug("setup toast with text :"+text);
			this.text=text;
		}
	}
}
