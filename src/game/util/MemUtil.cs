/*
 * Logs managed memory along with pool and sound linker state, and unless Game.NoGC is set runs a
 * full garbage collection on every CollectThreshold-th call or whenever forced, then frees unused
 * sounds. The call counter is static, so it counts across every caller.
 */
using System;
using System.Globalization;
using System.Runtime;
using game.logger;
using game.pool;
using game.sound;

namespace game.util
{
	public abstract class MemUtil
	    {
		private static readonly Logger Logger = LogManager.GetLogger(typeof(MemUtil));

		/// <summary>
		/// With the value 1 every call collects; with 3, two calls in a row skip and the third
		/// collects.
		/// </summary>
		public static int CollectThreshold = 1;

		private static int _collectCount = 0; // to controle how many GC collection occurs
		
		public static void Collect(bool force = false)
		    {
			Logger.Info("Memory Collecting...");
			long prevMemory = GC.GetTotalMemory(false);

			Logger.Info(
					"////////////////////////////////////////////////////////////////////////////////////");
			Logger.Info("// Current managed mem = {0} MB",
				ConvertBytesToMegabytes(prevMemory)
					.ToString(CultureInfo.InvariantCulture));
			ChaiFoxes.FMODAudio.Sound._linker.Log();

			PoolManager.Instance.Log();

			if ( !Game.NoGC )
			    {
				_collectCount++;
				if ( force || _collectCount >= CollectThreshold)
				    {
					_collectCount = 0;
					
					Logger.Info("Calling GC 1/3");
					// GetTotalMemory(true) already forces a collection before measuring; the
					// logged "new" figure is this value, taken before the GC.Collect and finalizer
					// wait that follow.
					prevMemory = GC.GetTotalMemory(true);

					Logger.Info("Calling GC 2/3");
					GC.Collect();

					Logger.Info("Calling GC 3/3");
					GC.WaitForPendingFinalizers();
					Logger.Info(
							"New managed mem = {0} MB",
							ConvertBytesToMegabytes(prevMemory)
									.ToString(CultureInfo.InvariantCulture));
				    } else
				    {
					Logger.Info("Skipping GC... {0}/{1}",_collectCount.ToString(),CollectThreshold.ToString());
				    }

				Logger.Info("Cleaning unused sounds");
				// Unused sounds are cleared on every call while GC is allowed, including calls
				// that skipped the collection.
				SoundMusicComponent.Instance.ClearUnusedSounds();
				ChaiFoxes.FMODAudio.Sound._linker.Log();
				Logger.Info("Cleaned unused sounds");
			    } else
			    {
				Logger.Info("Skipping GC : deactivated");
			    }

			Logger.Info(
					"////////////////////////////////////////////////////////////////////////////////////");
		    }


		/// <summary>
		/// Divides by 1024 twice in floating point, so 5,242,880 bytes gives 5 and 1,572,864 gives
		/// 1.5.
		/// </summary>
		public static double ConvertBytesToMegabytes(long bytes)
		    {
			return ( bytes / 1024f ) / 1024f;
		    }


		public static double ConvertKilobytesToMegabytes(long kilobytes)
		    {
			return kilobytes / 1024f;
		    }
	    }
}
