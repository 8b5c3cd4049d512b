/*
 * Deserializes a bitmap font from content pipeline data in three parts: font-wide settings, then a
 * counted list of glyphs, then a counted code-to-glyph index table. All glyphs share one texture
 * atlas created from the font name.
 */
using Microsoft.Xna.Framework.Content;
using game.common;
using game.logger;
using game.texture;

namespace game.font
{
	public class BitmapFontContentReader : ContentTypeReader<BitmapFontData>
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(BitmapFontContentReader));

		protected override BitmapFontData Read(ContentReader input, BitmapFontData existingInstance)
		{
			Logger.Info("Loading font...");
			BitmapFontData bitmapFontData = new BitmapFontData();

			// Fields are read by position, so this order must match the writer exactly; reordering
			// or adding a field shifts every later value.
			bitmapFontData.Name = input.ReadString();
			bitmapFontData.Filename = input.ReadString();
			bitmapFontData.Base = input.ReadInt32();
			bitmapFontData.FixedWidth = input.ReadInt32();
			bitmapFontData.LineHeight = input.ReadInt32();
			bitmapFontData.UiHeight = input.ReadInt32();
			bitmapFontData.WordBreak = input.ReadBoolean();
			bitmapFontData.HasFixedWidth = input.ReadBoolean();
			// The atlas is created before the glyphs so each glyph can point at this same
			// instance.
			bitmapFontData.Atlas = new TextureAtlas(bitmapFontData.Name, bitmapFontData.Name);

			Logger.Info("- font : {0}", bitmapFontData.Name);

			// A zero count gives an empty glyph array, and GetDefaultChar then returns null.
			int numBitmapCharData = input.ReadInt32();
			bitmapFontData.Chardatas = new BitmapCharData[numBitmapCharData];

			Logger.Debug("- reading {0} chardatas", numBitmapCharData);

			for (int i = 0; i < numBitmapCharData; i++)
			{
				BitmapCharData bitmapCharData = new BitmapCharData();
				bitmapCharData.Base = input.ReadInt32();
				bitmapCharData.Code = input.ReadInt32();
				bitmapCharData.Halfwidth = input.ReadBoolean();
				bitmapCharData.AdvanceX = input.ReadInt32();
				bitmapCharData.LineHeight = input.ReadInt32();
				bitmapCharData.OffsetX = input.ReadInt32();
				bitmapCharData.OffsetY = input.ReadInt32();
				bitmapCharData.X = input.ReadInt32();
				bitmapCharData.Y = input.ReadInt32();
				bitmapCharData.Width = input.ReadInt32();
				bitmapCharData.Height = input.ReadInt32();
				bitmapCharData.U0 = input.ReadInt32();
				bitmapCharData.V0 = input.ReadInt32();
				bitmapCharData.U1 = input.ReadInt32();
				bitmapCharData.V1 = input.ReadInt32();
				bitmapCharData.TextureAtlas = bitmapFontData.Atlas;
				bitmapFontData.Chardatas[i] = bitmapCharData;
			}

			// The index table comes from the stream, so InitFontDataIndices is not needed for
			// fonts loaded here.
			int indicesCount = input.ReadInt32();
			bitmapFontData.Indices = new int[indicesCount];

			Logger.Debug("- reading {0} indices", indicesCount);

			for (int i = 0; i < indicesCount; i++)
			{
				bitmapFontData.Indices[i] = input.ReadInt32();
			}

			return bitmapFontData;
		}
	}
}
