/*
 * Keeps one shared registry of loaded bitmap fonts and picks a font from the current locale
 * setting. Fonts must first be loaded with LoadFontContent, which caches them by name; the getters
 * only read that cache. Korean locales get one font, Chinese and Japanese another, and all other
 * locales the default.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.setting;
using game.common;
using Microsoft.Xna.Framework.Content;

namespace game.font
{
	public class BitmapFontsManager
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(BitmapFontsManager));

		public static readonly string BASE_FOLDER = "{0}/fonts/{1}";
		public static readonly string DEFAULT_FONT = "fairfax";
		public static readonly string DEFAULT_BOLD_FONT = "fairfax_bold";
		public static readonly string CJK_FONT = "indienova";
		/// <summary>
		/// The bold aliases point at the regular CJK and Korean names, so bold requests in those
		/// locales return the regular font.
		/// </summary>
		public static readonly string CJK_BOLD_FONT = BitmapFontsManager.CJK_FONT;
		public static readonly string KOREAN_FONT = "Gulim";
		public static readonly string KOREAN_BOLD_FONT = BitmapFontsManager.KOREAN_FONT;

		private static readonly Lazy<BitmapFontsManager> Lazy = new Lazy<BitmapFontsManager>(() =>  new BitmapFontsManager());

		private Dictionary<string, BitmapFontData> _fontMap;

		public static BitmapFontsManager Instance => Lazy.Value;

		private BitmapFontsManager()
		{
			_fontMap = new Dictionary<string, BitmapFontData>();
		}

		public string[] GetFontList()
		{
			// Lists only distinct font names; the bold CJK and Korean aliases are left out because
			// they repeat these names.
			return new[] {DEFAULT_FONT, DEFAULT_BOLD_FONT, CJK_FONT, KOREAN_FONT};
		}

		public BitmapFontData LoadFontContent(ContentManager contentManager, string fontName)
		{
			Logger.Info("Loading font content {0}...", fontName);

			BitmapFontData bitmapFontData = contentManager.Load<BitmapFontData>(string.Format("{0}/fonts/{1}", SettingsGlobal.ContentDirectory, fontName));

			Logger.Info("Loading font content {0} done", fontName);

			// Loading the same name again replaces the cached entry.
			_fontMap[fontName] = bitmapFontData;

			return bitmapFontData;
		}

		public bool IsCJK()
		{
			if (SettingsManager.Instance.Locale.StartsWith("zh"))
			{
				return true;
			}

			if (SettingsManager.Instance.Locale.StartsWith("ja"))
			{
				return true;
			}

			if (IsKorean())
			{
				return true;
			}

			return false;
		}

		public bool IsKorean()
		{
			return SettingsManager.Instance.Locale.StartsWith("ko");
		}

		private BitmapFontData GetFont(string name)
		{
			// The dictionary indexer throws KeyNotFoundException when the font has not been
			// loaded.
			return _fontMap[name];
		}

		public BitmapFontData GetDefaultFont()
		{
			return GetFont(DEFAULT_FONT);
		}

		public BitmapFontData GetDefaultBoldFont()
		{
			return GetFont(DEFAULT_BOLD_FONT);
		}

		public BitmapFontData GetFont()
		{
			// Korean is tested first because IsCJK also returns true for ko locales.
			if (IsKorean())
			{
				return GetFont(KOREAN_FONT);
			}

			if (IsCJK())
			{
				return GetFont(CJK_FONT);
			}

			return GetFont(DEFAULT_FONT);
		}

		public BitmapFontData GetBoldFont()
		{
			if (IsKorean())
			{
				return GetFont(KOREAN_BOLD_FONT);
			}

			if (IsCJK())
			{
				return GetFont(CJK_BOLD_FONT);
			}

			return GetFont(DEFAULT_BOLD_FONT);
		}
	}
}
