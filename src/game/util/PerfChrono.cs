using System.Diagnostics;

namespace game.util
{
    /// <summary>
    /// A chronometer running since the start, to time loads
    /// </summary>
    public static class PerfChrono
    {
        private static readonly Stopwatch Stopwatch = Stopwatch.StartNew();

        public static long ElapsedMilliseconds => Stopwatch.ElapsedMilliseconds;
    }
}
