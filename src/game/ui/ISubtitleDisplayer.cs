namespace game.ui
{
    public interface ISubtitleDisplayer
    {
        SubtitleDialog GetSubtitle();

        void ShowSubtitle(SubtitleDialog dialog);

        void HideSubtitle(SubtitleDialog dialog);
    }
}
