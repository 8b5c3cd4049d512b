// Stand-in for Theorafile (FNA's Theora video decoder binding): there is no Theora decoder on this platform, so
// Check() answers false and the game plays its cutscenes with its own slideshow player.
public static class Theorafile
{
    public static bool Check()
    {
        return false;
    }
}
