/*
 * Lays out a string as pooled per-glyph quads from a bitmap font, with word wrapping, alignment,
 * scrolling, drop shadows, inline colour tags, embedded textures and a timed
 * character-by-character reveal. UpdateGeometry is the main pass: ParseFormatting swaps texture
 * tags for private characters and strips colour tags into a per-character colour list, then each
 * character is collected into words that ComputePastWord wraps and PastWord turns into
 * BitmapChars, and ComputeHorizontalAlign shifts each line into place. Later moves and scrolling
 * only shift the existing BitmapChars by a delta. Update3DObject rebuilds the quad list from
 * visible glyphs, putting shadows first. Glyphs and shadows are returned to the shared pool before
 * each rebuild and on Hide.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using game.font;
using game.input;
using game.logger;
using game.pool;
using game.sound;
using game.sprite;
using game.texture;
using game.util;
using Microsoft.Xna.Framework;

namespace game.ui;

public class BitmapText : UiItem
{
	private static readonly Logger Logger = LogManager.GetLogger(typeof(BitmapText));

	private readonly BitmapFontData _font;
	private string _text;
	private bool _singleLine;

	private int _previousX;
	private int _previousY;

	private int _textOffsetX;

	private int _textOffsetY;

	private int _previousTextOffsetX;

	private int _previousTextOffsetY;

	private bool _textOffsetChanged;

	/// <summary>
	/// Glyphs of the word being collected. They are placed only when the word is flushed, so a
	/// whole word can move to the next line.
	/// </summary>
	private List<BitmapCharData> _word;
	/// <summary>
	/// Pen position within the current line, relative to the text origin. Alignment adds this.X
	/// afterwards.
	/// </summary>
	private int _letterOffsetX;
	/// <summary>
	/// Index of the current line. Each line sits UiHeight lower in Y than the one before, and after
	/// a build this equals the line count minus one.
	/// </summary>
	private int _letterOffsetLine;

	/// <summary>
	/// One colour per character of the formatted text. Indices of spaces and newlines are removed
	/// after layout so that entry i matches _bitmapChars[i].
	/// </summary>
	private readonly List<Color> _charColors;
	private readonly ListArrayStruct<int> _charColorsToRemove;
	private readonly Dictionary<char, Texture> _charTexturesMap;

	private readonly string TAG_COLOR_REGEX = "<[0-9a-fA-F]{6,8}>";

	private readonly string TAG_CLOSE_REGEX = "</>";

	/// <summary>
	/// First private character used to stand in for an inline texture. Each distinct texture tag
	/// gets the next code up from here.
	/// </summary>
	private readonly char _charTextureIndex = (char)0xFFEF;

	private BitmapChar _tmpChar;

	/// <summary>
	/// One pool shared by every BitmapText. Every glyph and shadow quad is taken from it and must
	/// be given back before its list is cleared.
	/// </summary>
	public static PoolQ<BitmapChar> PoolBitmapChar = PoolManager.Instance.GetPoolQ<BitmapChar>(nameof(BitmapText),
		12288, new PoolObjectBuilderImpl<BitmapChar>(() => new BitmapChar(), bitmapChar => bitmapChar));

	private List<BitmapChar> _bitmapChars = new List<BitmapChar>();
	private List<BitmapChar> _bitmapCharsShadow = new List<BitmapChar>();

	private bool _shadowed;

	private Color _shadowColor;

	private int _shadowOffsetX;

	private int _shadowOffsetY;

	private bool _alignLeft = true;
	private bool _alignCenter;
	private bool _alignRight;

	private bool _revealing;
	private List<BitmapChar> _tmpCharLine = new List<BitmapChar>();
	
	public static int DefaultRevealSpeed = 40;

	private int _revealTime = 100;

	private readonly float _speedFactor = 2.5f;
	private int _revealStartLine;
	private int _revealEndLine;
	private int _revealSpeed;
	private int _revealIndex;
	private int _revealEndIndex;
	private int _revealTimeLeft;

	/// <summary>
	/// Sanitize runs before the optional build so that "\r\n" never reaches layout. Passing build
	/// as false leaves the text without glyphs until UpdateGeometry is called.
	/// </summary>
	public BitmapText(string id, BitmapFontData font, string text, int x = 0, int y = 0, int z = 0, int width = 0, int height = 0, bool build = true)
		: base(id, x, y, z, width, height, 1)
	{
		this._previousX = x;
		this._previousY = y;
		this._font = font;
		this._text = text;
		this._letterOffsetX = 0;
		this._letterOffsetLine = 0;
		this._word = new List<BitmapCharData>();
		this._textOffsetChanged = false;

		this._charColors = new List<Color>();
		this._charColorsToRemove = new ListArrayStruct<int>(nameof(BitmapText) + "_charsColorsToRemove");
		this._charTexturesMap = new Dictionary<char, Texture>();

		this.Sanitize();

		if (build) this.UpdateGeometry(0);
	}

	public override void Update(int elapsedMilliseconds)
	{
		if (this.Updatable)
		{
			if (this._revealing)
			{
				// Each reveal step costs _revealTime ms, and several steps can run in one frame.
				// For example, with 100 ms per step, a time left of 0 and 250 ms elapsed, three
				// glyphs are shown and 50 ms is carried over.
				this._revealTimeLeft -= elapsedMilliseconds;
				while (this._revealTimeLeft <= 0)
				{
					this._revealTimeLeft += this._revealTime;
					try
					{
						this._tmpChar = this._bitmapChars[this._revealIndex];
						this._tmpChar.Visible = true;
						this.Need3DUpdate = true;

						this._revealIndex++;
						// Reaching the end of the range calls StopReveal, which also makes every
						// glyph visible.
						if (this._revealIndex >= this._bitmapChars.Count || this._revealIndex >= this._revealEndIndex)
						{
							this.StopReveal();
							break;
						}
					}
					catch (Exception e)
					{
						Logger.Error(e, "Error while revealing text");
						this.StopReveal();
						break;
					}
				}
			}

			if (this.PositionChanged) this.UpdatePosition(elapsedMilliseconds);

			if (this._textOffsetChanged) this.UpdateOffsetPosition();
		}

		base.Update(elapsedMilliseconds);
	}

	public override void UpdateGeometry(int elapsedMilliseconds)
	{
		// Rebuilds everything from _text: the old glyphs go back to the pool, and the pen, the
		// line count and the scroll offsets start again from zero.
		this._word.Clear();

		this.Quads.Clear();

		BitmapCharData bitmapCharData = null;

		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			PoolBitmapChar.GiveBack(this._bitmapChars[i]);
		}

		this._bitmapChars.Clear();

		for (int i = 0; i < this._bitmapCharsShadow.Count; i++)
		{
			PoolBitmapChar.GiveBack(this._bitmapCharsShadow[i]);
		}

		this._bitmapCharsShadow.Clear();
		this._textOffsetX = 0;
		this._textOffsetY = 0;
		this._previousTextOffsetX = 0;
		this._previousTextOffsetY = 0;
		this._letterOffsetLine = 0;
		this._letterOffsetX = 0;

		this._charColorsToRemove.Clear();

		string formattedText = this.ParseFormatting();

		char[] charArray = formattedText.ToCharArray();

		for (int i = 0; i < formattedText.Length; i++)
		{
			try
			{
				char s = charArray[i];

				//创建字符数据
				bitmapCharData = s > ' ' ?
					s >= this._charTextureIndex ?
						this._charTexturesMap.TryGetValue(s, out Texture texture) ?
							new BitmapCharData()
							{
								TextureAtlas = texture.TextureAtlas,
								IsTexture = true,
								Height = texture.Height,
								Name = texture.Name,
								U0 = texture.U0,
								U1 = texture.U1,
								V0 = texture.V0,
								V1 = texture.V1,
								Width = texture.Width,
								X = texture.X,
								Y = texture.Y
							}
							:
							LogChar(s)
						:
						this._font.GetChar(s)
					:
					null;

				//检查当前字符是否破坏字符
				bool isBreakOnCurrentChar = bitmapCharData == null;

				//现在检查，如果当前字母是一个休息字符，如果下一个字母是休息字符
				//这意味着文本应该在左侧呈现或自动居中
				if (!isBreakOnCurrentChar)
				{
					// A break character splits a word only when it is not the last character and
					// the next character is not also a break character. For "a--b", the first '-'
					// stays in the word and the second one ends "a--".
					isBreakOnCurrentChar = this.IsBreakChar(s);

					if (isBreakOnCurrentChar)
					{
						//检查它是否是字符串或文本中的最后一个字符
						isBreakOnCurrentChar = i != formattedText.Length - 1 && (i >= formattedText.Length || !this.IsBreakChar(charArray[i + 1]));
					}
				}

				if (isBreakOnCurrentChar)
				{
					//对当前单词和字符进行后处理（在OpenGL中渲染）
					//如果是换行符或者是一个空格，放在一个提供的单词结束时的任何后续行上
					if (s == '\n' || s == ' ') this._charColorsToRemove.Add(i);

					//收集最后一个字符或文本结束字符到当前单词
					else if (bitmapCharData != null) this._word.Add(bitmapCharData);

					//发布“完成”这个词
					this.ComputePastWord();

					//在向右写之前检查此信的空间量
					if (s == ' ') this._letterOffsetX += this.GetSpaceOffset(bitmapCharData);

					//在最后检查为下一个单词换线
					if (s == '\n')
					{
						this._letterOffsetX = 0;
						this._letterOffsetLine++;
					}
				}
				else
				{
					//始终收集文本中遇到的第一个和之前的字母
					this._word.Add(bitmapCharData);

					//如果字体被强制换行，我们需要将字母写到文本中，而不仅仅是在收集的最后一个字符之后
					//因此，每次遇到一个常规字符时，我们都会触发字符的渲染模式
					if (this._font.WordBreak) this.ComputePastWord();
				}
			}
			catch (Exception e)
			{
				int c = charArray[i];
				Logger.Warn("Error while creating bitmap text at char #{0} with code {1}", i, c, e);
			}
		}

		//最后，为文本中的最后一个单词或字符调用完成时的方法
		this.ComputePastWord();

		//设置文本的宽度和高度
		if (this._singleLine)
		{
			// Single-line text has its size taken from the laid-out run instead of wrapping to a
			// given width.
			this.Width = this._letterOffsetX;
			this.Height = this._font.UiHeight;
		}

		//检查文本的水平对齐
		this.ComputeHorizontalAlign();

		// Removal runs from the highest recorded index down so that earlier indices are not
		// shifted by earlier removals.
		for (int i = this._charColorsToRemove.Size - 1; i >= 0; i--)
		{
			try
			{
				int index = this._charColorsToRemove[i];
				if (index < this._charColors.Count && index >= 0) this._charColors.RemoveAt(index);
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while handling colors in text");
			}
		}

		// Scale is reapplied to all glyphs only when the first glyph's scale differs from the
		// item's.
		if (this._bitmapChars.Count != 0 && this.Scale != this._bitmapChars[0].Scale)
		{
			for (int i = 0; i < this._bitmapChars.Count; i++)
			{
				this._tmpChar = this._bitmapChars[i];
				this._tmpChar.Scale = this.Scale;
				this._tmpChar.ComputeVerticesPosition();
			}
		}

		base.UpdateGeometry(elapsedMilliseconds);
	}

	public override void Hide()
	{
		// Glyphs go back to the pool here. Showing the text again needs a fresh UpdateGeometry.
		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			PoolBitmapChar.GiveBack(this._bitmapChars[i]);
		}

		this._bitmapChars.Clear();

		for (int i = 0; i < this._bitmapCharsShadow.Count; i++)
		{
			PoolBitmapChar.GiveBack(this._bitmapCharsShadow[i]);
		}

		this._bitmapCharsShadow.Clear();

		base.Hide();
	}

	private bool IsBreakChar(char s)
	{
		for (int i = 0; i < BitmapText.breakChars.Length; i++)
		{
			if (s == BitmapText.breakChars[i])
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the text with texture tags replaced by private characters and colour tags stripped.
	/// Any exception returns the raw _text unchanged.
	/// </summary>
	protected string ParseFormatting()
	{
		string previousText = this._text;

		this._charTexturesMap.Clear();

		//解析其他文件的纹理参考,如果提供了纹理引用，则将其替换为一个特殊字符，该字符被引用到hashmap中的一个textureAtlas条目对象
		while (previousText.Contains("{") && previousText.Contains("}"))
		{
			try
			{
				int startImgIndex = previousText.IndexOf('{');
				int endImgIndex = previousText.IndexOf('}', startImgIndex);

				char chart = (char)(this._charTextureIndex + this._charTexturesMap.Count);

				string stringTexture = previousText.Substring(startImgIndex, endImgIndex - startImgIndex + 1);

				previousText = previousText.Replace(stringTexture, chart.ToString());

				Texture texture = TextureManager.Instance.GetTexture(stringTexture.Substring(1, stringTexture.Length - 2));

				this._charTexturesMap[chart] = texture;
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while parsing text {0} for textures", this._text);
				return this._text;
			}
		}

		//解析文本的颜色
		this._charColors.Clear();

		// Colour parsing runs only when the text contains a close tag, so an opening tag with no
		// "</>" anywhere is left in the output as literal text.
		if (this._text.Contains(this.TAG_CLOSE_REGEX))
		{
			try
			{
				Stack<Color> colors = new Stack<Color>();

				colors.Push(Color.White); // 堆栈底部始终为colorWhite

				int lastIndex = 0;

				while (true)
				{
					// Each pass handles whichever of the first colour tag and the first close tag
					// comes earlier. When neither exists, both indices are int.MaxValue and the
					// loop ends.
					Match match = Regex.Match(previousText, this.TAG_COLOR_REGEX);
					int indexStart = match.Success ? match.Index : int.MaxValue;

					Match matchClose = Regex.Match(previousText, this.TAG_CLOSE_REGEX);
					int indexClose = matchClose.Success ? matchClose.Index : int.MaxValue;

					//如果第二个字符串存在
					//并且它的结束标记不在此之前
					if (indexStart < indexClose)
					{
						int startIndex = match.Index;
						// This is the end index of the tag inside the string, not a length.
						int substringLength = startIndex + match.Length;

						string color = previousText.Substring(startIndex, match.Length);

						previousText = previousText.Substring(0, startIndex) + previousText.Substring(substringLength);

						// Characters before the tag get the colour on top of the stack. For
						// example, "a<FF0000>bc</>d" gives the colours white, red, red, white over
						// "abcd".
						for (; lastIndex < startIndex; lastIndex++)
						{
							this._charColors.Add(colors.Peek());
						}

						// 删除色标字母
						color = color.Substring(1, color.Length - 2);

						colors.Push(ColorUtil.ImportHexColor(color));
					}
					else if (indexStart > indexClose)
					{
						int startIndex = matchClose.Index;
						int substringLength = startIndex + matchClose.Length;

						previousText = previousText.Substring(0, indexClose) + previousText.Substring(substringLength);

						for (; lastIndex < indexClose; lastIndex++)
						{
							this._charColors.Add(colors.Peek());
						}

						colors.Pop();
					}
					else
					{
						break;
					}
				}

				// Trailing characters after the last tag take the colour now on top of the stack.
				for (; lastIndex < previousText.Length; lastIndex++)
				{
					this._charColors.Add(colors.Peek());
				}

				this.ColorChanged = true;
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while parsing text {0}", this._text);
				return this._text;
			}
		}

		return previousText;
	}

	//调用此方法将最后一个单词从渲染图中删除，注意自动行换行
	private void ComputePastWord()
	{
		if (this._word.Count > 0)
		{
			//计算当前单词中字符的宽度，需要换行单词
			int totalWordWidth = 0;

			if (this._font.HasFixedWidth)
			{
				for (int i = 0; i < this._word.Count; i++)
				{
					BitmapCharData bitmapCharData = this._word[i];
					// In fixed-width fonts, a half-width glyph counts as half a cell. For example,
					// with FixedWidth 16, a three-glyph word with one half-width glyph measures
					// 40, so at pen 90 with Width 120 it wraps.
					totalWordWidth += bitmapCharData.Halfwidth ? this._font.FixedWidth / 2 : this._font.FixedWidth;
				}
			}
			else
			{
				for (int i = 0; i < this._word.Count; i++)
				{
					BitmapCharData bitmapCharData = this._word[i];
					totalWordWidth += bitmapCharData.IsTexture ? bitmapCharData.Width : bitmapCharData.AdvanceX;
				}
			}

			//如果按照当前的行偏移量，当前单词的宽度将到达切割零件的末端，只需强制换行
			if (!this._singleLine && totalWordWidth + this._letterOffsetX > this.Width)
			{
				this._letterOffsetX = 0;
				this._letterOffsetLine++;
			}

			this.PastWord();
		}
	}

	/// <summary>
	/// Creates one pooled BitmapChar per collected glyph at the current pen and line, advances the
	/// pen, and empties the word.
	/// </summary>
	private void PastWord()
	{
		BitmapCharData bitmapCharData;

		if (this._font.HasFixedWidth)
		{
			for (int i = 0; i < this._word.Count; i++)
			{
				bitmapCharData = this._word[i];
				if (bitmapCharData != null)
				{
					//使用addChar添加到要渲染的列表
					int totalWidth = bitmapCharData.Halfwidth ? this._font.FixedWidth / 2 : this._font.FixedWidth;

					BitmapChar bitmapChar = PoolBitmapChar.Get();

					if (bitmapCharData.IsTexture)
					{
						// A texture wider than one cell takes as many whole cells as it needs and
						// is centred in them. For example, width 20 with FixedWidth 16 takes 32
						// pixels and is drawn 6 pixels in.
						if (bitmapCharData.Width > this._font.FixedWidth)
						{
							totalWidth = this._font.FixedWidth * MathUtils.CeilPositive((float)bitmapCharData.Width / this._font.FixedWidth);
						}
						else
						{
							totalWidth = this._font.FixedWidth;
						}

						// Line offsets subtract from Y, so later lines sit lower. Texture glyphs
						// are centred vertically on the font's LineHeight.
						bitmapChar.Init(this._letterOffsetX + (totalWidth - bitmapCharData.Width) / 2, this.Y + (this._font.LineHeight - bitmapCharData.Height - bitmapCharData.OffsetY) / 2 - this._letterOffsetLine * this._font.UiHeight, 0, bitmapCharData, this.Color);
					}
					else
					{
						bitmapChar.Init(this._letterOffsetX + (totalWidth - bitmapCharData.Width) / 2, this.Y + (bitmapCharData.LineHeight - bitmapCharData.Height - bitmapCharData.OffsetY) - this._letterOffsetLine * this._font.UiHeight, 0, bitmapCharData, this.Color);
					}

					bitmapChar.Scale = this.Scale;
					bitmapChar.LineIndex = this._letterOffsetLine;

					this._bitmapChars.Add(bitmapChar);

					// 移动到水平轨迹上的下一个字符位置
					this._letterOffsetX += totalWidth;
				}
			}
		}
		else
		{
			for (int i = 0; i < this._word.Count; i++)
			{
				bitmapCharData = this._word[i];
				if (bitmapCharData != null)
				{
					//使用addChar添加到要渲染的列表
					BitmapChar bitmapChar = PoolBitmapChar.Get();

					if (bitmapCharData.IsTexture)
					{
						bitmapChar.Init(this._letterOffsetX, this.Y - this._letterOffsetLine * this._font.UiHeight, 0, bitmapCharData, this.Color);
					}
					else
					{
						bitmapChar.Init(this._letterOffsetX, this.Y + (bitmapCharData.LineHeight - bitmapCharData.Height - bitmapCharData.OffsetY) - this._letterOffsetLine * this._font.UiHeight, 0, bitmapCharData, this.Color);
					}

					bitmapChar.Scale = this.Scale;
					bitmapChar.LineIndex = this._letterOffsetLine;

					this._bitmapChars.Add(bitmapChar);

					// 移动到水平轨迹上的下一个字符位置
					this._letterOffsetX += bitmapCharData.OffsetX + bitmapCharData.Width;
				}
			}
		}

		//当前单词列表已渲染
		this._word.Clear();
	}

	/// <summary>
	/// Converts the pen-relative X of every glyph to an absolute X. Right and centre alignment also
	/// shift each line by the space left over in Width.
	/// </summary>
	private void ComputeHorizontalAlign()
	{
		if (this._bitmapChars.Count > 0)
		{
			if (this._alignRight || this._alignCenter)
			{
				// 如果对齐设置为center或right，计算此行中每个bitmapchar的正确偏移量
				//当开始新行或在文本末尾时
				try
				{
					//备份线的起始索引
					int currentLine = this._bitmapChars[0].LineIndex;

					this._tmpCharLine.Clear();

					//根据当前偏移量更改位置
					foreach (BitmapChar bitmapCharLastOnLine in this._bitmapChars)
					{
						// IndexOf scans the list for each glyph, so this pass grows with the
						// square of the glyph count.
						bool end = this._bitmapChars.IndexOf(bitmapCharLastOnLine) == this._bitmapChars.Count - 1;

						if (end) this._tmpCharLine.Add(bitmapCharLastOnLine);

						// The flush happens when a glyph from a new line arrives, before that
						// glyph is added, so _tmpCharLine holds only the previous line. The final
						// glyph is added first so that the last line is flushed too.
						if (bitmapCharLastOnLine.LineIndex != currentLine | end)
						{
							float currentOffset = 0;

							try
							{
								BitmapChar ch;
								// On the final line in centre mode, the measured end is the glyph
								// before the last one. A one-glyph line makes index -1 throw, and
								// the catch then uses the last glyph.
								if (end && this._alignCenter) ch = this._tmpCharLine[this._tmpCharLine.Count - 2];
								else ch = this._tmpCharLine[this._tmpCharLine.Count - 1];

								currentOffset = ch.X + ch.Width;
							}
							catch (Exception)
							{
								BitmapChar ch = this._tmpCharLine[this._tmpCharLine.Count - 1];

								currentOffset = ch.X + ch.Width;
							}

							// For example, with Width 200 and a line ending at 140, right
							// alignment shifts by 60 and centre by 30. With FixedWidth 16, centre
							// is snapped down to 16.
							float hOffset = this.Width - currentOffset;

							if (this._alignCenter)
							{
								hOffset /= 2;

								if (this._font.HasFixedWidth)
								{
									hOffset -= hOffset % this._font.FixedWidth;
								}
							}

							foreach (BitmapChar bitmapChar in this._tmpCharLine)
							{
								bitmapChar.X = this.X + hOffset + bitmapChar.X;
								bitmapChar.ComputeVerticesPosition();
							}

							currentLine = bitmapCharLastOnLine.LineIndex;

							this._tmpCharLine.Clear();
						}

						if (!end) this._tmpCharLine.Add(bitmapCharLastOnLine);
					}
				}
				catch (Exception)
				{
					// Any failure switches to left alignment, which also sets GeometryChanged, and
					// lays out again as left-aligned.
					this.SetAlignLeft();
					this.ComputeHorizontalAlign();
				}
			}
			else
			{
				for (int i = 0; i < this._bitmapChars.Count; i++)
				{
					BitmapChar bitmapChar = this._bitmapChars[i];
					bitmapChar.X = this.X + bitmapChar.X;
					bitmapChar.ComputeVerticesPosition();
				}
			}
		}
	}

	/// <summary>
	/// Moves every glyph by the change since the last applied position instead of laying out again.
	/// </summary>
	public override void UpdatePosition(int elapsedMilliseconds)
	{
		//计算当前位置和之前位置之间的差值
		int diffx = this.X - this._previousX;
		int diffy = this.Y - this._previousY;

		//为渲染计划的字母表顶点的更新位置，每个vertice组都应该以类似的方式移动
		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			this._tmpChar = this._bitmapChars[i];
			this._tmpChar.X += diffx;
			this._tmpChar.Y += diffy;
			this._tmpChar.ComputeVerticesPosition();
		}

		this._previousX = this.X;
		this._previousY = this.Y;

		// 调用基类适合处理基本的东西，类似于实际的渲染内容
		base.UpdatePosition(elapsedMilliseconds);
	}

	//与UpdatePosition相同，但使用文本偏移量而不是x和y，并且不影响文本的实际开始位置
	private void UpdateOffsetPosition()
	{
		// Scrolling shifts glyphs by the change in offset. Raising TextOffsetY moves glyphs up by
		// that amount, so lower lines come into view.
		this._textOffsetChanged = false;

		int diffx = this._textOffsetX - this._previousTextOffsetX;
		int diffy = this._textOffsetY - this._previousTextOffsetY;

		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			this._tmpChar = this._bitmapChars[i];
			this._tmpChar.X += diffx;
			this._tmpChar.Y += diffy;
			this._tmpChar.ComputeVerticesPosition();
		}

		this._previousTextOffsetX = this._textOffsetX;
		this._previousTextOffsetY = this._textOffsetY;

		this.Need3DUpdate = true;
	}

	public override void UpdateColor(int elapsedMilliseconds)
	{
		try
		{
			for (int i = 0; i < this._bitmapChars.Count; i++)
			{
				this._tmpChar = this._bitmapChars[i];
				// Glyphs past the end of the colour list use the item's Color.
				if (i < this._charColors.Count)
					this._tmpChar.CharColor = this._charColors[i];
				else
					this._tmpChar.CharColor = this.Color;
			}
		}
		catch (Exception)
		{
			//以防错过的颜色令牌
		}

		this.ColorChanged = false;
		this.Need3DUpdate = true;
	}

	public override void UpdateScissorRectangle()
	{
		// The clip starts at the bottom of the last line and covers all built lines, scaled. For
		// example, UiHeight 10 with two lines gives y = Y - 10 and height 20.
		int yOffset = this.Y - this._font.UiHeight * this._letterOffsetLine;
		int height = this._font.UiHeight * (this._letterOffsetLine + 1);
		this.ScissorRectangle = new Rectangle(this.X * this.Scale, yOffset * this.Scale, this.Width * this.Scale, height * this.Scale);
	}

	public override void Update3DObject()
	{
		// Colours are refreshed and the quad list is rebuilt on every 3D update. Only visible
		// glyphs are emitted, so glyphs hidden by a reveal have no shadow either.
		this.UpdateColor(0);

		//在渲染之前，重置所有顶点和纹理坐标，并重新计算它们
		this.Quads.Clear();

		for (int i = 0; i < this._bitmapCharsShadow.Count; i++)
		{
			PoolBitmapChar.GiveBack(this._bitmapCharsShadow[i]);
		}

		this._bitmapCharsShadow.Clear();

		//如果字体有阴影，需要检查字母阴影
		//我们需要在主字符之前渲染它们，以保持适当的顺序
		if (this._shadowed)
		{
			// Shadow quads are added before the glyphs so that they are drawn underneath. They are
			// rebuilt from pooled objects each time.
			for (int i = 0; i < this._bitmapChars.Count; i++)
			{
				this._tmpChar = this._bitmapChars[i];
				if (this._tmpChar.Visible)
				{
					BitmapChar bitmapChar = PoolBitmapChar.Get();
					bitmapChar.Scale = this._tmpChar.Scale;
					bitmapChar.LineIndex = this._tmpChar.LineIndex;

					bitmapChar.Init(this._tmpChar.X + this._shadowOffsetX, this._tmpChar.Y + this._shadowOffsetY, this._tmpChar.Z, this._tmpChar.Texture, this._shadowColor);
					this._bitmapCharsShadow.Add(bitmapChar);

					this.Quads.Add(bitmapChar);
				}
			}
		}

		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			this._tmpChar = this._bitmapChars[i];
			if (this._tmpChar.Visible)
			{
				this._tmpChar.SetVerticesColor(this._tmpChar.CharColor);
				this.Quads.Add(this._tmpChar);
			}
		}

		base.Update3DObject();
	}

	/// <summary>
	/// 滚动文本 保持结构元素的显示不变
	/// </summary>
	/// <param name="lineCount">要滚动的行数</param>
	public void ScrollUp(int lineCount)
	{
		// Each step scrolls one line and stops early at the top. Any reveal in progress is ended,
		// which shows all glyphs.
		for (int i = 0; i < lineCount; i++)
		{
			if (!this.HasTextUp) break;
			this.TextOffsetY -= this._font.UiHeight;
		}

		this.StopReveal();
	}

	public void ScrollDown(int lineCount, bool force = false)
	{
		// When nothing is below, this does nothing even with force. Past that check, force keeps
		// scrolling the full count.
		if (!this.HasTextDown) return;
		for (int i = 0; i < lineCount; i++)
		{
			//如果没有设置强制，并且没有更多的文本被剪切
			if (!force && !this.HasTextDown) break;

			this.TextOffsetY += this._font.UiHeight;
		}

		// A set reveal range moves on to the next window of the same size.
		if (this._revealEndLine != 0) this.NextReveal();
	}

	//检查当前文本的起始行是否大于0
	public bool HasTextUp
	{
		get => this._textOffsetY > 0;
	}

	public bool HasTextDown
	{
		// A Height of 0 means unclipped text, so there is never text below.
		get => this.Height != 0 && this._textOffsetY + this.Height < this.GetTextHeight();
	}

	/// <summary>
	/// 获取此文本中所有字体行的总高度。
	/// </summary>
	public int GetTextHeight()
	{
		if (this._text.Length == 0) return 0;
		// Counts the lines from the last build, not the current _text, so the result is stale
		// until the geometry is rebuilt.
		return (this._letterOffsetLine + 1) * this._font.UiHeight;
	}

	/// <summary>
	/// 获取由此文本中的格式不一致的字体字母占用的实际像素值
	/// </summary>
	public int GetRealTextHeight()
	{
		int min = int.MaxValue;
		int max = int.MinValue;

		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			this._tmpChar = this._bitmapChars[i];
			int start = (int)this._tmpChar.Y;
			int end = start + (int)this._tmpChar.Height;
			min = min < start ? min : start;
			max = max > end ? max : end;
		}

		return max - min;
	}

	public void SetShadow(Color shadowColor, int shadowOffsetX = 1, int shadowOffsetY = 0)
	{
		this._shadowed = true;
		this._shadowColor = shadowColor;
		this._shadowOffsetX = shadowOffsetX;
		this._shadowOffsetY = shadowOffsetY;
		this.Need3DUpdate = true;
	}

	/// <summary>
	/// Hides every glyph and then reveals from the first glyph of lineStart to the last glyph of
	/// lineEnd - 1, one glyph per _revealTime ms. A lineEnd at or below lineStart becomes lineStart
	/// + 1.
	/// </summary>
	public void StartReveal(int lineStart, int lineEnd, int speed)
	{
		this._revealing = true;

		try
		{
			List<List<BitmapChar>> charLines = this.GetCharLines();
			if (charLines.Count > 0)
			{
				// A lineStart equal to the line count passes this clamp, and the list access below
				// then throws into the catch, which stops the reveal.
				if (lineStart > charLines.Count) lineStart = charLines.Count;
				else if (lineStart < 0) lineStart = 0;

				if (lineEnd > charLines.Count) lineEnd = charLines.Count;
				else if (lineEnd <= lineStart) lineEnd = lineStart + 1;

				this._revealStartLine = lineStart;
				this._revealEndLine = lineEnd;
				this._revealSpeed = speed;
				// The speed is divided by 2.5, so the default speed of 40 gives 16 ms per glyph.
				this._revealTime = (int)(this._revealSpeed / this._speedFactor);

				List<BitmapChar> firstLine = charLines[this._revealStartLine];
				List<BitmapChar> lastLine = charLines[this._revealEndLine - 1];

				int indexOfFirstChar = this._bitmapChars.IndexOf(firstLine[0]);
				int indexOfLastChar = this._bitmapChars.IndexOf(lastLine[lastLine.Count - 1]);

				for (int i = 0; i < this._bitmapChars.Count; i++)
				{
					this._tmpChar = this._bitmapChars[i];
					this._tmpChar.Visible = false;
				}

				this.Need3DUpdate = true;

				this._revealIndex = indexOfFirstChar;
				this._revealEndIndex = indexOfLastChar;
			}
		}
		catch (Exception e)
		{
			Logger.Warn(e, "Error while trying to reveal text");
			this.StopReveal();
		}
	}

	public void NextReveal()
	{
		int diff = this._revealEndLine - this._revealStartLine;
		this.StartReveal(this._revealEndLine, this._revealEndLine + diff, this._revealSpeed);
	}

	/// <summary>
	/// Clears the range as well, so ScrollDown no longer chains a NextReveal.
	/// </summary>
	public void StopReveal()
	{
		this._revealing = false;
		this._revealStartLine = 0;
		this._revealEndLine = 0;

		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			this._tmpChar = this._bitmapChars[i];
			this._tmpChar.Visible = true;
		}

		this.Need3DUpdate = true;
	}

	public bool IsRevealing()
	{
		return this._revealing;
	}

	/// <summary>
	/// Groups glyphs into lists, one per run of equal LineIndex, in layout order.
	/// </summary>
	private List<List<BitmapChar>> GetCharLines()
	{
		List<List<BitmapChar>> charLines = new List<List<BitmapChar>>();

		int currentLine = 0;
		List<BitmapChar> charLine = new List<BitmapChar>();

		for (int i = 0; i < this._bitmapChars.Count; i++)
		{
			BitmapChar bitmapCharLastOnLine = this._bitmapChars[i];
			bool endPart = i == this._bitmapChars.Count - 1;

			bool nextLine = !(bitmapCharLastOnLine.LineIndex == currentLine) | endPart;

			if (endPart) charLine.Add(bitmapCharLastOnLine);

			if (nextLine)
			{
				charLines.Add(charLine);

				charLine = new List<BitmapChar>();
				currentLine = bitmapCharLastOnLine.LineIndex;
			}

			charLine.Add(bitmapCharLastOnLine);
		}

		return charLines;
	}

	private void Sanitize()
	{
		// Only '\n' drives line breaks. A stray '\r' would act as a break with no glyph.
		this._text = this._text.Replace("\r\n", "\n");
	}

	public override TextureAtlas TextureAtlas
	{
		get => this._font.Atlas;
	}

	//存储X以备将来读取
	public override int X
	{
		get => base.X;

		set
		{
			// Keeps the position from before the first change in a frame. For example, moving X
			// from 10 to 20 and then 30 before Update still gives a delta of 20 from 10.
			if (!this.PositionChanged) this._previousX = this.X;
			base.X = value;
		}
	}

	//存储Y以备将来读取
	public override int Y
	{
		get => base.Y;

		set
		{
			if (!this.PositionChanged) this._previousY = this.Y;
			base.Y = value;
		}
	}

	/// <summary>
	/// 文本属性
	/// </summary>
	public string Text
	{
		get => this._text;

		set
		{
			// Setting new text only marks the geometry as changed. Layout runs on the next
			// UpdateGeometry.
			if (this._text == null || this._text != value)
			{
				this._text = value;

				this.Sanitize();

				this.GeometryChanged = true;
			}
		}
	}

	/// <summary>
	/// 文本偏移量
	/// </summary>
	public int TextOffsetX
	{
		get => this._textOffsetX;

		set
		{
			if (this._textOffsetX != value)
			{
				this._textOffsetX = value;
				this._textOffsetChanged = true;
			}
		}
	}

	/// <summary>
	/// 文本偏移量
	/// </summary>
	public int TextOffsetY
	{
		get => this._textOffsetY;

		set
		{
			if (this._textOffsetY != value)
			{
				this._textOffsetY = value;
				this._textOffsetChanged = true;
			}
		}
	}

	public bool SingleLine
	{
		get => this._singleLine;
		set => this._singleLine = value;
	}

	public BitmapFontData Font
	{
		get => this._font;
	}

	/// <summary>
	/// 阴影属性
	/// </summary>
	public bool Shadowed
	{
		get => this._shadowed;

		set => this._shadowed = value;
	}

	public Color ShadowColor
	{
		get => this._shadowColor;

		set => this._shadowColor = value;
	}

	public int ShadowOffsetX
	{
		get => this._shadowOffsetX;

		set => this._shadowOffsetX = value;
	}

	public int ShadowOffsetY
	{
		get => this._shadowOffsetY;

		set => this._shadowOffsetY = value;
	}

	// 这些方法是用来控制对齐方式的

	public bool AlignLeft
	{
		get => this._alignLeft;
	}

	/// <summary>
	/// Alignment setters mark the geometry as changed because the offsets are baked into glyph X
	/// during layout.
	/// </summary>
	public void SetAlignLeft()
	{
		if (!this._alignLeft)
		{
			this._alignLeft = true;
			this._alignCenter = false;
			this._alignRight = false;
			this.GeometryChanged = true;
		}
	}

	public bool AlignCenter
	{
		get => this._alignCenter;
	}

	public void SetAlignCenter()
	{
		if (!this._alignCenter)
		{
			this._alignLeft = false;
			this._alignCenter = true;
			this._alignRight = false;
			this.GeometryChanged = true;
		}
	}

	public bool AlignRight
	{
		get => this._alignRight;
	}

	public void SetAlignRight()
	{
		if (!this._alignRight)
		{
			this._alignLeft = false;
			this._alignCenter = false;
			this._alignRight = true;
			this.GeometryChanged = true;
		}
	}

	/// <summary>
	/// Fixed fonts advance a space by half a cell. Proportional fonts use the glyph's OffsetX plus
	/// AdvanceX, or 4 when there is no glyph data.
	/// </summary>
	public int GetSpaceOffset(BitmapCharData bitmapCharData = null)
	{
		if (this._font.HasFixedWidth)
		{
			return this._font.FixedWidth / 2;
		}

		if (bitmapCharData == null)
		{
			return 4;
		}

		return bitmapCharData.OffsetX + bitmapCharData.AdvanceX;
	}

	private BitmapCharData LogChar(char currentChar)
	{
		// A texture placeholder with no map entry is logged and then looked up in the font as an
		// ordinary character.
		Logger.Error("Impossible to find mapped character {1} for texture for text {0}", this._text, currentChar);
		return this._font.GetChar(currentChar);
	}

	// ReSharper disable once InconsistentNaming
	private static readonly char[] breakChars = { '\t', '\n', ' ', '!', '-', '.', '/', ':', ';', '<', '=', '>', '?', '\\', '_', '|' };
}
