/*
 * Process-wide registry of atlases and textures, reached through Instance. ContentManager must be
 * assigned before LoadContent or LoadTexture is called. LoadContent loads the atlas list and
 * assigns it to TextureAtlases, whose setter fills three maps: atlases by Id, textures by part
 * name, and animations under "<name>_frame1" keys with frames in order. Image loading is a
 * separate step: LoadTexture(TextureAtlas) attaches the Texture2D to an atlas, which fixes its
 * Width and Height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.common;
using game.logger;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace game.texture;

public class TextureManager
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TextureManager));
    public static readonly string SUFFIX_FRAME = "_frame";
    public static readonly string SUFFIX_FRAME1 = SUFFIX_FRAME + "1";
    private static readonly Lazy<TextureManager> Lazy = new(() => new TextureManager());
    /// <summary>
    /// Keyed by animation name plus SUFFIX_FRAME1; each array holds the frames of that animation
    /// from one atlas group, sorted by frame number.
    /// </summary>
    private readonly Dictionary<string, Texture[]> _animatedTextureMap;

    private readonly Dictionary<string, TextureAtlas> _textureAtlasMap;
    private readonly Dictionary<string, Texture> _textureMap;
    public ContentManager ContentManager;

    private TextureManager()
    {
        _textureAtlasMap = new Dictionary<string, TextureAtlas>();
        _textureMap = new Dictionary<string, Texture>();
        _animatedTextureMap = new Dictionary<string, Texture[]>();
    }

    public static TextureManager Instance => Lazy.Value;

    public void LoadContent()
    {
        Logger.Info("Loading textures content...");
        TextureAtlases = ContentManager.Load<List<TextureAtlas>>(
            $"{SettingsGlobal.ContentDirectory}/data/textures"
        );
        Logger.Info("Loading textures content done");
    }

    public Texture2D LoadTexture(TextureAtlas textureAtlas)
    {
        // Atlas images live under "atlas/<Id>" inside the content directory.
        textureAtlas.Texture = LoadTexture($"atlas/{textureAtlas.Id}");
        return textureAtlas.Texture;
    }

    public Texture2D LoadTexture(string assetPath)
    {
        Logger.Info("Loading texture : {0}", assetPath);
        return ContentManager.Load<Texture2D>($"{SettingsGlobal.ContentDirectory}/{assetPath}");
    }

    public Texture GetTexture(String textureName)
    {
        Texture texture = null;
        // A null name returns null without logging. A missing name returns null and logs a warning
        // unless it ends in "_look".
        if (textureName is { } && !_textureMap.TryGetValue(textureName, out texture))
        {
            if (!textureName.EndsWith("_look"))
                Logger.Warn("Texture not found : {0}", textureName);
        }

        return texture;
    }

    public Texture[] GetAnimatedTextures(String textureName)
    {
        // Any name containing "_frame" maps to its first-frame key, so "dude_down_frame3" becomes
        // "dude_down_frame1". The indexer throws KeyNotFoundException when no such animation was
        // registered, and names without "_frame" return null.
        if (textureName.EndsWith(SUFFIX_FRAME1))
        {
            return _animatedTextureMap[textureName];
        }

        if (textureName.Contains(SUFFIX_FRAME))
        {
            textureName = textureName.Substring(0, textureName.IndexOf(SUFFIX_FRAME, StringComparison.Ordinal)) +
                          SUFFIX_FRAME1;
            return _animatedTextureMap[textureName];
        }

        return null;
    }

    public List<TextureAtlas> TextureAtlases
    {
        get
        {
            // Returns a new list sorted by atlas Name using ordinal comparison; editing that list
            // leaves the manager unchanged.
            var list = new List<TextureAtlas>(_textureAtlasMap.Count);
            list.AddRange(_textureAtlasMap.Values);
            list.Sort((atlas1, atlas2) => string.CompareOrdinal(atlas1.Name, atlas2.Name));
            return list;
        }
        set
        {
            //sort textures pack by name first then by frame number
            var textureMapByAtlasByAnimName = new Dictionary<String, Dictionary<String, List<Texture>>>();
            // Merges into the existing maps without clearing them: an atlas with a known Id, or a
            // part with a known name, replaces the earlier entry.
            foreach (var textureAtlas in value)
            {
                _textureAtlasMap[textureAtlas.Id] = textureAtlas;
                foreach (var texture2D in textureAtlas.TextureParts)
                {
                    _textureMap[texture2D.Key] = texture2D.Value;

                    // Animations are grouped by atlas Name first, so frames from differently named
                    // atlases are sorted in separate lists.
                    if (!textureMapByAtlasByAnimName.TryGetValue(textureAtlas.Name, out var textureMapByAnimName))
                    {
                        textureMapByAnimName = new Dictionary<string, List<Texture>>();
                        textureMapByAtlasByAnimName[textureAtlas.Name] = textureMapByAnimName;
                    }

                    // The animation name is everything before the last "_frame", e.g.
                    // "dude_down_frame2" gives "dude_down". Parts without "_frame" are not treated
                    // as animated.
                    var suffixFrameIndex = texture2D.Key.LastIndexOf(SUFFIX_FRAME, StringComparison.Ordinal);
                    if (suffixFrameIndex != -1)
                    {
                        var animName = texture2D.Key.Substring(0, suffixFrameIndex);

                        if (!textureMapByAnimName.TryGetValue(animName, out var textureList))
                        {
                            textureList = new List<Texture>();
                            textureMapByAnimName[animName] = textureList;
                        }

                        textureList.Add(texture2D.Value);
                    }
                }
            }

            Logger.Info("Sorting textures...");
            Comparison<Texture> comparison = (texture, texture2) =>
            {
                // The frame number is the text after the first "_frame", parsed as an integer. A
                // suffix that does not parse gets 10000 and so sorts after numbered frames.
                var f1 = texture.Name.Substring(
                    texture.Name.IndexOf("_frame", StringComparison.Ordinal) + "_frame".Length);
                var i1 = 10000;
                try
                {
                    i1 = int.Parse(f1);
                }
                catch (Exception)
                {
                }

                var f2 = texture2.Name.Substring(
                    texture.Name.IndexOf("_frame", StringComparison.Ordinal) + "_frame".Length);
                var i2 = 10000;
                try
                {
                    i2 = int.Parse(f2);
                }
                catch (Exception)
                {
                }

                return i1 - i2;
            };
            foreach (var textureMapByAnimName in textureMapByAtlasByAnimName.Values)
            {
                foreach (var (animName, textures) in textureMapByAnimName)
                {
                    textures.Sort(comparison);
                    // When an animation name appears in several atlas groups, the map keeps the
                    // array of whichever group is enumerated last.
                    _animatedTextureMap[animName + SUFFIX_FRAME1] = textures.ToArray();
                }
            }

            Logger.Info("Sorting textures - done");
        }
    }

    public List<Texture> GetTextures()
    {
        return _textureMap.Values.ToList();
    }

    public TextureAtlas GetTextureAtlas(string textureAtlasName)
    {
        // Looks up by atlas Id, the map's key, and throws KeyNotFoundException if it is absent.
        return _textureAtlasMap[textureAtlasName];
    }
}
