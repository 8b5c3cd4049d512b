/*
 * Opens a URI by starting explorer.exe with the URI in quotes; any exception from starting the
 * process is logged and reported as false.
 */
using System.Diagnostics;
using game.logger;

namespace game.util
{
	public abstract class OSUtil
	    {
		private static readonly Logger Logger = LogManager.GetLogger(typeof(OSUtil));


		public static bool OpenWebpage(string uri)
		    {
			try
			    {
				Process.Start("explorer.exe", $"\"{uri}\"");
				return true;
			    } catch ( System.Exception ex )
			    {
				Logger.Error(ex, "Error while opening web page : {0}", uri);
				return false;
			    }
		    }
	    }
}
