// Stand-in for ChaiFoxes.FMODAudio (Channel, ChannelGroup, Listener3D): a Channel is a handle onto a playback record
// shared by its copies; once the playback is stopped or over, the handle reads as not playing and ignores changes,
// as FMOD's do with an invalid handle.
using Microsoft.Xna.Framework;

namespace ChaiFoxes.FMODAudio
{
    internal sealed class Playback
    {
        internal readonly Sound Sound;
        internal int Loops;
        internal bool Paused;
        internal bool Stopped;
        internal bool Is3D;
        internal float Volume = 1;
        internal Vector3 Position3D;

        // Seconds played, up to the clock tick Mark.
        internal double Position;
        private long _mark;

        internal Playback(Sound sound, int loops, bool paused, long now)
        {
            Sound = sound;
            Loops = loops;
            Paused = paused;
            _mark = now;
        }

        internal void Advance(long now)
        {
            if (!Paused)
            {
                Position += (now - _mark) / (double)System.Diagnostics.Stopwatch.Frequency;
            }

            _mark = now;
        }
    }

    public readonly struct Channel
    {
        private readonly Playback _playback;

        internal Channel(Playback playback)
        {
            _playback = playback;
        }

        private bool Valid => _playback != null && !_playback.Stopped;

        // True while the channel lives, paused or not.
        public bool IsPlaying => Valid;

        public bool Is3D
        {
            get => Valid && _playback.Is3D;
            set
            {
                if (Valid)
                {
                    _playback.Is3D = value;
                }
            }
        }

        public bool Looping
        {
            get => Valid && _playback.Loops != 0;
            set
            {
                if (Valid)
                {
                    _playback.Loops = value ? (_playback.Loops == 0 ? -1 : _playback.Loops) : 0;
                }
            }
        }

        // Repeats left after the current pass: 0 ends it there, -1 loops forever.
        public int Loops
        {
            get => Valid ? _playback.Loops : 0;
            set
            {
                if (Valid)
                {
                    _playback.Loops = value;
                }
            }
        }

        public float Volume
        {
            get => Valid ? _playback.Volume : 0;
            set
            {
                if (Valid)
                {
                    _playback.Volume = value;
                }
            }
        }

        public Vector3 Position3D
        {
            get => Valid ? _playback.Position3D : Vector3.Zero;
            set
            {
                if (Valid)
                {
                    _playback.Position3D = value;
                }
            }
        }

        public void Pause()
        {
            if (Valid)
            {
                _playback.Advance(FMODManager.Now);
                _playback.Paused = true;
            }
        }

        public void Resume()
        {
            if (Valid)
            {
                _playback.Advance(FMODManager.Now);
                _playback.Paused = false;
            }
        }

        public void Stop()
        {
            if (Valid)
            {
                FMODManager.Stop(_playback);
            }
        }
    }

    public class ChannelGroup
    {
        public ChannelGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Listener3D
    {
        public Vector3 Position3D { get; set; }

        public Vector3 ForwardOrientation { get; set; } = Vector3.UnitZ;

        public Vector3 UpOrientation { get; set; } = Vector3.UnitY;
    }
}
