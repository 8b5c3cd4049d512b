// Stand-in for ChaiFoxes.FMODAudio (Sound, and the project's Sound._linker that logs the loaded sounds): a sound is
// its file's length, read from the WAV (RIFF fmt/data) or Ogg Vorbis headers; other formats fail as FMOD_ERR_FORMAT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ChaiFoxes.FMODAudio
{
    public class Sound : IDisposable
    {
        public static readonly SoundLinker _linker = new SoundLinker();

        private int _loops;
        private bool _disposed;

        internal Sound(string name, double length, bool streamed)
        {
            Name = name;
            Length = length;
            Streamed = streamed;
            _linker.Link(this);
        }

        public string Name { get; }

        // In seconds.
        public double Length { get; }

        public bool Streamed { get; }

        // Looping with no count set loops forever, as FMOD's LOOP_NORMAL does by default.
        public bool Looping
        {
            get => _loops != 0;
            set => _loops = value ? (_loops == 0 ? -1 : _loops) : 0;
        }

        // Repeats after the first play: 0 plays once, -1 forever.
        public int Loops
        {
            get => _loops;
            set => _loops = value;
        }

        // A stream has one decoder: playing it again takes the channel it was playing on.
        public Channel Play(ChannelGroup group, bool paused = false)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(Name);
            }

            if (Streamed)
            {
                StopChannels();
            }

            Playback playback = new Playback(this, _loops, paused, FMODManager.Now);
            FMODManager.Start(playback);
            return new Channel(playback);
        }

        // Releasing a sound stops the channels playing it.
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                StopChannels();
                _linker.Unlink(this);
            }
        }

        private void StopChannels()
        {
            foreach (Playback playback in FMODManager.Playing.ToArray())
            {
                if (playback.Sound == this)
                {
                    FMODManager.Stop(playback);
                }
            }
        }
    }

    public class SoundLinker
    {
        private readonly HashSet<Sound> _sounds = new HashSet<Sound>();

        internal void Link(Sound sound)
        {
            _sounds.Add(sound);
        }

        internal void Unlink(Sound sound)
        {
            _sounds.Remove(sound);
        }

        public void Log()
        {
            int streamed = 0;
            foreach (Sound sound in _sounds)
            {
                streamed += sound.Streamed ? 1 : 0;
            }

            Console.WriteLine("FMOD sounds: {0} loaded ({1} streamed), {2} channels playing", _sounds.Count, streamed,
                FMODManager.Playing.Count);
        }
    }

    internal static class SoundLength
    {
        internal static double Read(byte[] bytes, string path)
        {
            if (Tag(bytes, 0, "RIFF") && Tag(bytes, 8, "WAVE"))
            {
                return ReadWav(bytes, path);
            }

            if (Tag(bytes, 0, "OggS"))
            {
                return ReadOggVorbis(bytes, path);
            }

            throw new InvalidDataException("FMOD: unsupported format (ERR_FORMAT): " + path);
        }

        private static double ReadWav(byte[] bytes, string path)
        {
            long byteRate = 0;
            for (int offset = 12; offset + 8 <= bytes.Length;)
            {
                long size = BitConverter.ToUInt32(bytes, offset + 4);
                if (Tag(bytes, offset, "fmt ") && offset + 16 <= bytes.Length - 4)
                {
                    byteRate = BitConverter.ToUInt32(bytes, offset + 16);
                }
                else if (Tag(bytes, offset, "data") && byteRate > 0)
                {
                    return Math.Min(size, bytes.Length - offset - 8) / (double)byteRate;
                }

                offset += 8 + (int)Math.Min(size + (size & 1), bytes.Length);
            }

            throw new InvalidDataException("FMOD: WAV without fmt and data chunks (ERR_FORMAT): " + path);
        }

        // Length = granule position of the last page / sample rate of the Vorbis identification header.
        private static double ReadOggVorbis(byte[] bytes, string path)
        {
            int packet = 27 + (bytes.Length > 26 ? bytes[26] : 0);
            if (packet + 16 > bytes.Length || bytes[packet] != 1 || !Tag(bytes, packet + 1, "vorbis"))
            {
                throw new InvalidDataException("FMOD: Ogg without Vorbis header (ERR_FORMAT): " + path);
            }

            uint rate = BitConverter.ToUInt32(bytes, packet + 12);
            for (int page = bytes.Length - 27; page >= 0 && rate > 0; page--)
            {
                long granule;
                if (Tag(bytes, page, "OggS") && (granule = BitConverter.ToInt64(bytes, page + 6)) >= 0)
                {
                    return granule / (double)rate;
                }
            }

            throw new InvalidDataException("FMOD: Ogg Vorbis without length (ERR_FORMAT): " + path);
        }

        private static bool Tag(byte[] bytes, int offset, string tag)
        {
            return offset >= 0 && offset + tag.Length <= bytes.Length
                && Encoding.ASCII.GetString(bytes, offset, tag.Length) == tag;
        }
    }
}
