/*
 * Loads Xmlnode trees through the game's content manager and caches them by asset path. A repeated
 * request for the same path returns the cached instance instead of reading the asset again.
 */
using game.common;
using game.logger;
using game.util;

namespace game.xml
{
	public class XmlManager
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(XmlManager));

		private const int CacheSize = 30;

		public static XmlManager Instance { get; private set; }

		private Cache<Xmlnode> _cache;
		private readonly Microsoft.Xna.Framework.Content.ContentManager _contentManager;

		public XmlManager(CommonGame game)
		{
			// The most recently constructed manager becomes the global instance that XmlParser's
			// path overload uses.
			Instance = this;
			_contentManager = game.Content;

			_cache = new Cache<Xmlnode>("xml", CacheSize);
		}

		public Xmlnode GetXml(string path)
		{
			Logger.Info("getting xml : {0}", path);
			if (!_cache.Get(path, out var xmlnode))
			{
				Logger.Info(" - putting xml in cache");
				
				xmlnode = _contentManager.Load<Xmlnode>(path);
				_cache.Add(path, xmlnode);
				_cache.FlushEntries(CacheSize, null);
			}
			else
			{
				Logger.Info(" - loading xml from cache");
			}

			return xmlnode;
		}
	}
}
