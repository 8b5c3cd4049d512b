// Stand-in for FMOD's low-level C# wrapper (fmod.cs, 2.00.08): the types that the game's fragment of it
// (src/FMOD/Backend.cs: VERSION, Factory, Debug) and FMODPlayer name. No native library is loaded.
using System;
using System.Text;

namespace FMOD
{
    public enum RESULT : int
    {
        OK = 0,
        ERR_FILE_NOTFOUND = 18,
        ERR_FORMAT = 19,
        ERR_INVALID_HANDLE = 30,
        ERR_INVALID_PARAM = 31,
    }

    [Flags]
    public enum INITFLAGS : uint
    {
        NORMAL = 0x00000000,
        CHANNEL_LOWPASS = 0x00000100,
        CHANNEL_DISTANCEFILTER = 0x00000200,
    }

    [Flags]
    public enum DEBUG_FLAGS : uint
    {
        NONE = 0x00000000,
        ERROR = 0x00000001,
        WARNING = 0x00000002,
        LOG = 0x00000004,
    }

    public enum DEBUG_MODE : int
    {
        TTY,
        FILE,
        CALLBACK,
    }

    public delegate RESULT DEBUG_CALLBACK(DEBUG_FLAGS flags, IntPtr file, int line, IntPtr func, IntPtr message);

    public struct System
    {
        public IntPtr handle;

        public System(IntPtr ptr)
        {
            handle = ptr;
        }

        // Checks the call as FMOD does (the running system's handle, no negative scale, a distance factor > 0); with no
        // audio output there is nothing to attenuate.
        public RESULT set3DSettings(float dopplerscale, float distancefactor, float rolloffscale)
        {
            if (handle == IntPtr.Zero || handle != ChaiFoxes.FMODAudio.CoreSystem.Native.handle)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }

            if (dopplerscale < 0 || distancefactor <= 0 || rolloffscale < 0)
            {
                return RESULT.ERR_INVALID_PARAM;
            }

            return RESULT.OK;
        }
    }

    public static class StringHelper
    {
        public sealed class ThreadSafeEncoding : IDisposable
        {
            // A zero-terminated UTF-8 string, or null for null, as the native API takes it.
            public byte[] byteFromStringUTF8(string s)
            {
                return s == null ? null : Encoding.UTF8.GetBytes(s + "\0");
            }

            public void Dispose()
            {
            }
        }

        public static ThreadSafeEncoding GetFreeHelper()
        {
            return new ThreadSafeEncoding();
        }
    }
}
