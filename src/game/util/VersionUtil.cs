using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color=Microsoft.Xna.Framework.Color;
using game.logger;

namespace game.util
{
	public abstract class VersionUtil
	    {
		private static string _version;
		public static string Version
		    {
			get
			    {
				try
				    {
					if ( string.IsNullOrWhiteSpace(_version) )
					    {
						Stream stream = TitleContainer.OpenStream("version");
						StreamReader reader = new StreamReader(stream);
						string buff = reader.ReadToEnd();
						_version = buff;
					    }
				    } catch ( Exception exception )
				    {
					Logger.Error(exception, "Error while getting game version");
				    }
				
				return _version;
			    }
		    }
		
		private static string _build;
		public static string Build
		{
			get
			{
				try
				{
					if ( string.IsNullOrWhiteSpace(_build) )
					{
						Stream stream = TitleContainer.OpenStream("build");
						StreamReader reader = new StreamReader(stream);
						string buff = reader.ReadToEnd();
						_build = buff;
					}
				} catch ( Exception exception )
				{
					Logger.Error(exception, "Error while getting game build");
				}
				
				return _build;
			}
		}


		public static bool IsDemoVersion()
		    {
#if DEMO
			return true;
#else
				return false;
#endif
		    }
		
		private static readonly Logger Logger = LogManager.GetLogger(typeof(VersionUtil));
	    }
	}
