namespace game.ui
{
    public interface IScrollerDisplayer
    {
        void ShowScroller(Scroller scroller);

        void HideScroller(Scroller scroller);
    }
}
