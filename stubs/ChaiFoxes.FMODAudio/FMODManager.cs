// Stand-in for ChaiFoxes.FMODAudio (FMODManager, FMODMode, CoreSystem) over FMOD Core, with no audio output:
// sounds are read from the root folder for their length, and channels advance with the wall clock at each Update().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ChaiFoxes.FMODAudio
{
    public enum FMODMode
    {
        Core,
    }

    public static class FMODManager
    {
        internal static readonly List<Playback> Playing = new List<Playback>();
        internal static string RootDir;
        internal static int MaxChannels;
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static int _systemCount;

        internal static long Now => Clock.ElapsedTicks;

        // The DSP buffer settings and init flags shape FMOD's mixer output, which this stand-in has none of.
        public static void Init(FMODMode mode, string rootDir, int maxChannels = 256, uint dspBufferLength = 4,
            int dspBufferCount = 32,
            FMOD.INITFLAGS initFlags = FMOD.INITFLAGS.CHANNEL_LOWPASS | FMOD.INITFLAGS.CHANNEL_DISTANCEFILTER)
        {
            foreach (Playback playback in Playing)
            {
                playback.Stopped = true;
            }

            Playing.Clear();
            RootDir = rootDir;
            MaxChannels = maxChannels;
            CoreSystem.Native = new FMOD.System(new IntPtr(++_systemCount));
        }

        // Moves every unpaused channel on by the time since it was last brought up to date, looping it or ending it
        // at the end of its sound.
        public static void Update()
        {
            long now = Now;
            foreach (Playback playback in Playing.ToArray())
            {
                playback.Advance(now);
                double length = playback.Sound.Length;
                while (!playback.Stopped && playback.Position >= length)
                {
                    if (playback.Loops == 0 || length <= 0)
                    {
                        Stop(playback);
                    }
                    else
                    {
                        playback.Position -= length;
                        if (playback.Loops > 0)
                        {
                            playback.Loops--;
                        }
                    }
                }
            }
        }

        internal static void Start(Playback playback)
        {
            // All channels busy: FMOD steals one; here the oldest.
            if (Playing.Count >= MaxChannels)
            {
                Stop(Playing[0]);
            }

            Playing.Add(playback);
        }

        internal static void Stop(Playback playback)
        {
            playback.Stopped = true;
            Playing.Remove(playback);
        }
    }

    public static class CoreSystem
    {
        public static FMOD.System Native { get; internal set; }

        public static Sound LoadSound(string path)
        {
            return Load(path, false, null);
        }

        public static Sound LoadStreamedSound(string path)
        {
            return Load(path, true, null);
        }

        // patch changes the file's bytes before they are read (e.g. to restore a scrambled header).
        public static Sound LoadStreamedSound(string path, Action<byte[]> patch)
        {
            return Load(path, true, patch);
        }

        private static Sound Load(string path, bool streamed, Action<byte[]> patch)
        {
            if (Native.handle == IntPtr.Zero)
            {
                throw new InvalidOperationException("FMOD is not initialized: call FMODManager.Init first.");
            }

            string fullPath = Path.Combine(FMODManager.RootDir, path);
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("FMOD: file not found (ERR_FILE_NOTFOUND)", fullPath);
            }

            byte[] bytes = File.ReadAllBytes(fullPath);
            patch?.Invoke(bytes);
            return new Sound(path, SoundLength.Read(bytes, fullPath), streamed);
        }
    }
}
