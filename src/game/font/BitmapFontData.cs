/*
 * Stores a loaded bitmap font and maps characters to glyphs through Indices. Indices is an array
 * indexed by character code, and each entry is a position in Chardatas or -1 when there is no
 * glyph. A code without a glyph falls back to the first non-null glyph.
 */
using System.Linq;

using game.logger;

namespace game.font
{
	public class BitmapFontData
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(BitmapFontData));

		public BitmapFontData()
		{
			FixedWidth = 12;
			HasFixedWidth = false;
			WordBreak = false;
		}

		public void InitFontDataIndices()
		{
			// Sizes the table from the last glyph's code, so Chardatas must be sorted by code; for
			// example, codes 32..126 give 127 slots.
			int indexCount = Chardatas[Chardatas.Length-1].Code + 1;
			Indices = new int[indexCount];

			Indices =(from n in Enumerable.Repeat(-1, indexCount) select n).ToArray();

			for (int i = 0; i < Chardatas.Length; i++)
			{
				BitmapCharData bitmapCharData = Chardatas[i];
				Indices[bitmapCharData.Code] = (short) i;
			}
		}

		public BitmapCharData GetChar(char unicode)
		{
			if (unicode < Indices.Length)
			{
				int index = Indices[unicode];
				
				if (index != -1)
				{
					return GetCharWithIndex(index);
				}
			}
			
			// Code 12540 without its own glyph is drawn with the '-' glyph.
			if (unicode == 12540)
			{
				return GetChar('-');
			}


			Logger.Warn("Unable to get char with unicode #{0}{1}, sending default char instead", unicode, (int) unicode);
			return GetDefaultChar();
		}

		public BitmapCharData GetCharWithIndex(int index)
		{
			if (index != -1 && index<Chardatas.Length)
			{
				return Chardatas[index];
			}

			return GetDefaultChar();
		}

		public BitmapCharData GetDefaultChar()
		{
			// Returns the first non-null glyph, or null when the array is empty or holds only
			// nulls.
			BitmapCharData result = null;

			for (int i = 0; i < Chardatas.Length; i++)
			{
				result = Chardatas[i];
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		public string Filename { get; set; }

		public string Name { get; set; }

		public game.texture.TextureAtlas Atlas { get; set; }
			
		public string Path { get; set; }

		public int[] Indices { get; set; }

		public BitmapCharData[] Chardatas { get; set; }

		public int LineHeight { get; set; }

		public int UiHeight { get; set; }

		public int Base { get; set; }

		public bool WordBreak { get; set; }

		public bool HasFixedWidth { get; set; }

		public int FixedWidth { get; set; }
	}
}
