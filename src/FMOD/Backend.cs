#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace FMOD
{
	#region Classes

	public class VERSION
	{
		public const int    number    = 0x00020008;
        public const string dll       = "fmod";
    }

	#endregion

	#region Factory methods

	public struct Factory
    {
	    [DllImport(VERSION.dll)]
	    private static extern RESULT FMOD5_System_Create(out IntPtr system);
        public static RESULT System_Create(out System system) { return FMOD5_System_Create(out system.handle); }

	}

	#endregion

	#region Helper methods

	public struct Debug
    {
        [DllImport(VERSION.dll)]
        private static extern RESULT FMOD5_Debug_Initialize(DEBUG_FLAGS flags, DEBUG_MODE mode, DEBUG_CALLBACK callback, byte[] filename);
		public static RESULT Initialize(DEBUG_FLAGS flags, DEBUG_MODE mode = DEBUG_MODE.TTY, DEBUG_CALLBACK callback = null, String filename = null)
		{
			using (var stringHelper = StringHelper.GetFreeHelper())
			{
				return FMOD5_Debug_Initialize(flags, mode, callback, stringHelper.byteFromStringUTF8(filename));
			}
		}
    }

	#endregion
}
