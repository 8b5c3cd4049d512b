/*
 * Holds one timed text block, with Duration derived as end minus start; times 1000 and 4500 give a
 * Duration of 3500.
 */
namespace game.ui
{
    public class Scroll
    {
        public int TimeStart;

        public int TimeEnd;

        public int Duration;

        public string Text;

        public Scroll(int timeStart, int timeEnd, string text)
        {
            TimeStart = timeStart;
            TimeEnd = timeEnd;
            Duration = timeEnd - timeStart;
            Text = text;
        }
    }
}
