namespace game.video
{
    public enum VideoState
    {
        REQUEST_START,
        PLAYING,
        PAUSED,
        FINISHED,
        END
    }
}
