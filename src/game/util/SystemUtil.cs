/*
 * Builds a multi-line text report of the operating system, processor environment variables, system
 * and current directories, domain, machine and user names, process path and runtime version.
 */
using System.Text;

namespace game.util
	{
	public abstract class SystemUtil
	    {
		public static bool openWebpage(string str)
		    {
			return false;
		    }


		public static string GetSystemInformation()
		    {
			StringBuilder sb = new StringBuilder(string.Empty);
			// If any lookup throws, the empty catch stops further lines and the report built so
			// far is returned.
			try
			    {
				sb.AppendFormat("Operation System:  {0}\n",
					System.Environment.OSVersion);
				// A missing environment variable formats as empty text after the label.
				sb.AppendFormat("Processor Architecture:  {0}\n",
					System.Environment.GetEnvironmentVariable(
							"PROCESSOR_ARCHITECTURE"));
				sb.AppendFormat(
						"Processor Model:  {0}\n",
						System.Environment.GetEnvironmentVariable(
								"PROCESSOR_IDENTIFIER"));
				sb.AppendFormat("Processor Level:  {0}\n",
					System.Environment.GetEnvironmentVariable(
							"PROCESSOR_LEVEL"));
				sb.AppendFormat("SystemDirectory:  {0}\n",
					System.Environment.SystemDirectory);
				sb.AppendFormat("ProcessorCount:  {0}\n",
					System.Environment.ProcessorCount);
				sb.AppendFormat("UserDomainName:  {0}\n",
					System.Environment.UserDomainName);

				sb.AppendFormat("MachineName: {0}\n",
					System.Environment.MachineName);
				sb.AppendFormat("UserName: {0}\n",
					System.Environment.UserName);
				sb.AppendFormat("CurrentDirectory: {0}\n",
					System.Environment.CurrentDirectory);
				sb.AppendFormat("ProcessPath: {0}\n",
					System.Environment.ProcessPath);
				sb.AppendFormat(".Net Version:  {0}", System.Environment.Version);
			    } catch
			    {
			    }

			return sb.ToString();
		    }
	    }
	}
