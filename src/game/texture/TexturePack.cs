/*
 * Groups the textures of one sprite by orientation; each orientation also carries a pixel offset,
 * hit Zones and one TexturePackZones per texture. Packs come from TexturePackManager or the
 * content reader, or are built here. Building composes names like "<base>_<orientation>_frame<N>"
 * and resolves them through TextureManager. Copies share some data: Clone and the copy
 * constructors reuse texture and offset arrays but duplicate Zones, and CloneFor then binds the
 * duplicated zones to one Actor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using game.actor;
using game.logger;
using game.sprite;
using game.util;
using game.zone;

namespace game.texture;

public class TexturePack
{
    /// <summary>
    /// Frame numbers used when ComputeTexturePackForCharacters gets no explicit order; frame 2
    /// appears twice, so the resulting arrays have four entries.
    /// </summary>
    public static readonly int[] Default4X3FrameOrder = { 2, 1, 2, 3 };
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TexturePack));
    private readonly string _baseTextureName;

    /// <summary>
    /// Each orientation maps to an {x, y} pixel offset array, which may be shared with other packs
    /// (see the copy constructor and Clone).
    /// </summary>
    private readonly Dictionary<OrientationType, int[]> _orientationOffsets;

    private readonly Dictionary<OrientationType, Texture[]> _orientationTextures;

    private readonly Dictionary<OrientationType, TexturePackZones[]> _orientationTexturesPackZones;

    private readonly Dictionary<OrientationType, Zones> _orientationZones;
    private int[] _frames;
    private string _id;
    private bool _missingVerticalTextures;

    /// <summary>
    /// Oriented and unanimated: one texture per orientation, named
    /// "&lt;base&gt;_&lt;orientation&gt;".
    /// </summary>
    public TexturePack(string baseTextureName) : this(baseTextureName, true, null)
    {
    }

    /// <summary>
    /// Unoriented: every orientation gets the same frames, named "&lt;base&gt;_frame&lt;N&gt;".
    /// </summary>
    public TexturePack(string baseTextureName, params int[] frames) : this(baseTextureName, false, frames)
    {
    }

    public TexturePack(string baseTextureName, bool useOrientation, bool stride, int firstFrame, int lastFrame) : this(
        baseTextureName, useOrientation, ArrayUtil.FillArray(firstFrame, lastFrame))
    {
    }

    /// <summary>
    /// Every orientation first gets a zero offset, an empty Zones and null texture arrays. A null
    /// baseTextureName therefore leaves those arrays null for the caller to fill.
    /// </summary>
    public TexturePack(string baseTextureName, bool useOrientation, params int[] frames)
    {
        _baseTextureName = baseTextureName;
        _frames = frames;

        _orientationOffsets = new Dictionary<OrientationType, int[]>();
        _orientationZones = new Dictionary<OrientationType, Zones>();
        _orientationTextures = new Dictionary<OrientationType, Texture[]>();
        _orientationTexturesPackZones = new Dictionary<OrientationType, TexturePackZones[]>();
        foreach (var orientation in OrientationType.Values)
        {
            _orientationOffsets[orientation] = new int[] { 0, 0 };
            _orientationZones[orientation] = new Zones(0, 0);
            _orientationTextures[orientation] = null;
            _orientationTexturesPackZones[orientation] = null;
        }

        if (baseTextureName is not null)
        {
            foreach (var orientation in OrientationType.Values)
            {
                // With useOrientation false, passing null as the orientation leaves it out of the
                // composed name.
                var orientationTextureForCharacter = GetOrientationTextureForCharacter(baseTextureName,
                    useOrientation ? orientation : null, frames);
                _orientationTextures[orientation] = orientationTextureForCharacter;
                _orientationTexturesPackZones[orientation] =
                    ToTexturePackZones(orientation, orientationTextureForCharacter);
            }
        }
    }

    public TexturePack(TexturePack texturePack) : this(texturePack, false)
    {
    }

    /// <summary>
    /// Textures are rebuilt from the base name without orientation, in original or reversed frame
    /// order. The offset arrays are taken from the source by reference, so offset changes on either
    /// pack show on both.
    /// </summary>
    public TexturePack(TexturePack texturePack, bool reversed) : this(texturePack._baseTextureName, false,
        reversed ? ArrayUtil.ReverseIntArray(texturePack._frames) : texturePack._frames)
    {
        _orientationOffsets[OrientationType.RIGHT] = texturePack.OrientationOffsets[OrientationType.RIGHT];
        _orientationOffsets[OrientationType.LEFT] = texturePack.OrientationOffsets[OrientationType.LEFT];
        _orientationOffsets[OrientationType.DOWN] = texturePack.OrientationOffsets[OrientationType.DOWN];
        _orientationOffsets[OrientationType.UP] = texturePack.OrientationOffsets[OrientationType.UP];
    }

    public string Id
    {
        get => _id;
        set => _id = value;
    }

    public bool MissingVerticalTextures
    {
        get => _missingVerticalTextures;
        set => _missingVerticalTextures = value;
    }

    public Dictionary<OrientationType, Zones> OrientationZones => _orientationZones;

    public Dictionary<OrientationType, int[]> OrientationOffsets => _orientationOffsets;

    public Dictionary<OrientationType, Texture[]> OrientationTextures => _orientationTextures;

    public Dictionary<OrientationType, TexturePackZones[]> OrientationTexturesPackZones =>
        _orientationTexturesPackZones;

    public string BaseTextureName => _baseTextureName;
    public int[] Frames => _frames;

    public TexturePack Clone()
    {
        // Starts from an empty pack with a null base name, so no texture lookup happens.
        var texturePack = new TexturePack(null, true, null);
        texturePack.Id = Id;
        foreach (var orientation in OrientationType.Values)
        {
            // Texture and offset arrays are shared with this pack; zones and pack zones are cloned
            // below, and frames are copied.
            texturePack.OrientationTextures[orientation] = _orientationTextures[orientation];
            texturePack.OrientationOffsets[orientation] = _orientationOffsets[orientation];
            texturePack.OrientationZones[orientation] = _orientationZones[orientation].Clone();
            texturePack.OrientationTexturesPackZones[orientation] =
                new TexturePackZones[_orientationTexturesPackZones[orientation].Length];
            for (var i = 0; i < _orientationTexturesPackZones[orientation].Length; i++)
            {
                texturePack.OrientationTexturesPackZones[orientation][i] =
                    _orientationTexturesPackZones[orientation][i].Clone();
            }
        }

        if (_frames is not null)
        {
            texturePack._frames = new int[_frames.Length];
            Array.Copy(_frames, 0, texturePack._frames, 0, _frames.Length);
        }

        return texturePack;
    }

    public TexturePack CloneFor(Actor actor)
    {
        var clone = Clone();
        foreach (var orientation in OrientationType.Values)
        {
            // Runs on the clone only, so the zones of the shared source pack keep their own
            // ParentActor.
            foreach (var texturePackZone in clone.OrientationTexturesPackZones[orientation])
            {
                texturePackZone.Zones.ParentActor = actor;
            }

            clone.OrientationZones[orientation].ParentActor = actor;
        }

        return clone;
    }

    public static TexturePack ComputeTexturePackForCharacters(string textureName)
    {
        return ComputeTexturePackForCharacters(textureName, Default4X3FrameOrder);
    }

    /**
 * 
 * @param textureName , for example 'dude2' or 'dude2_down' or 'dude2_down_frame0'
 */
    public static TexturePack ComputeTexturePackForCharacters(string textureName, params int[] frames)
    {
        TexturePack texturePack = null;
        var validOrientation = textureName is not null;

        var originAssetPath = textureName;
        if (textureName is not null)
        {
            try
            {
                // 'dude2_down_frame0' splits into three parts; the last starts with "frame", so
                // the orientation is "down" and the name is cut twice to "dude2". 'dude2_down' is
                // cut once to "dude2". 'dude2' has no underscore, so its orientation is invalid
                // and LastIndexOf gives -1. Substring then throws, and the catch logs it, leaving
                // textureName unchanged.
                var split = textureName.Split('_');
                var orientation = split[split.Length - 1];
                if (orientation.StartsWith("frame"))
                {
                    // 'dude2_down_frame0'
                    orientation = split[split.Length - 2];
                }

                validOrientation = "right" == orientation || "left" == orientation || "up" == orientation ||
                                   "down" == orientation;

                textureName = textureName.Substring(0, textureName.LastIndexOf("_", StringComparison.Ordinal));
                if (split[split.Length - 1].StartsWith("frame"))
                {
                    textureName = textureName.Substring(0, textureName.LastIndexOf("_", StringComparison.Ordinal));
                }
            }
            catch (Exception e)
            {
                Logger.Warn("cannot create texture pack for : {0} ", textureName, e);
            }
        }

        if (validOrientation)
        {
            Logger.Debug("Trying to find texture pack with name : {0} from texture name : {1}", textureName,
                originAssetPath);
            // A registered pack is returned as is, not cloned, so callers share it.
            texturePack = TexturePackManager.Instance.GetTexturePack(textureName);
            if (texturePack is not null)
            {
                Logger.Debug("Found a texture pack with name : {0} from texture name : {1}", textureName,
                    originAssetPath);
                return texturePack;
            }

            Logger.Debug("No texture pack found, trying to generate one dynamically");

            // Otherwise each orientation tries "<base>_<orientation>_frame<N>" and falls back to
            // the full original name when a frame is missing.
            texturePack = new TexturePack(null, frames);
            foreach (var orientation in OrientationType.Values)
            {
                var orientationTextureForCharacter =
                    GetOrientationTextureForCharacter(textureName, originAssetPath, orientation, frames);
                texturePack._orientationTextures[orientation] = orientationTextureForCharacter;
                texturePack._orientationTexturesPackZones[orientation] =
                    ToTexturePackZones(orientation, orientationTextureForCharacter);
            }
        }
        else
        {
            Logger.Warn("cannot create full texture pack for : {0} - fallback to default", textureName);

            // Without a usable orientation, frames are looked up as "<original>_frame<N>", each
            // falling back to the original name itself. An entry is null only when both names are
            // missing.
            var orientationTextureForCharacter =
                GetOrientationTextureForCharacter(originAssetPath, originAssetPath, null, frames);
            validOrientation = true;
            foreach (var texture in orientationTextureForCharacter)
            {
                if (texture is null)
                {
                    validOrientation = false;
                    break;
                }
            }

            if (validOrientation)
            {
                Logger.Warn(" - created texture pack with no orientation");
                texturePack = new TexturePack(null, frames);
                foreach (var orientation in OrientationType.Values)
                {
                    texturePack._orientationTextures[orientation] = orientationTextureForCharacter;
                    texturePack._orientationTexturesPackZones[orientation] =
                        ToTexturePackZones(orientation, orientationTextureForCharacter);
                }
            }
            else
            {
                Logger.Warn(" - created texture pack with no orientation and no animation");

                // Last resort: a single, possibly null, texture for every orientation, with null
                // frames.
                texturePack = new TexturePack(null, null);
                var textures = new Texture[] { TextureManager.Instance.GetTexture(originAssetPath) };
                foreach (var orientation in OrientationType.Values)
                {
                    texturePack._orientationTextures[orientation] = textures;
                    texturePack._orientationTexturesPackZones[orientation] =
                        ToTexturePackZones(orientation, textures);
                }
            }
        }

        return texturePack;
    }

    public static Texture[] GetOrientationTextureForCharacter(string textureName, OrientationType orientation,
        params int[] frames)
    {
        return GetOrientationTextureForCharacter(textureName, textureName, orientation, frames);
    }

    public static Texture[] GetOrientationTextureForCharacter(string textureName, string fallbackTextureName,
        OrientationType orientation, params int[] frames)
    {
        var textureManager = TextureManager.Instance;

        // The builder is cut back to the base name on each pass, so every frame name starts fresh.
        var sb = new StringBuilder(textureName);
        var partialLength = textureName.Length;

        // Null or empty frames still yield one texture with no "_frame" suffix. Example: "dude2",
        // DOWN and {2, 1, 2, 3} ask for "dude2_down_frame2", "dude2_down_frame1",
        // "dude2_down_frame2" and "dude2_down_frame3", given a lower-cased orientation of "down".
        var size = frames is not null && frames.Length != 0 ? frames.Length : 1;
        var textures = new Texture[size];
        for (var i = 0; i < size; i++)
        {
            sb.Remove(partialLength, sb.Length - partialLength);
            if (orientation is not null)
            {
                sb.Append("_").Append(orientation.ToString().ToLowerInvariant());
            }

            //no frame case
            if (frames is not null && frames.Length != 0)
            {
                sb.Append("_").Append("frame").Append(frames[i]);
            }

            var texture = textureManager.GetTexture(sb.ToString());

            if (texture == null)
            {
                // A null fallback name makes GetTexture return null without a warning.
                texture = textureManager.GetTexture(fallbackTextureName);
            }

            textures[i] = texture;
        }

        return textures;
    }

    public static TexturePackZones[] ToTexturePackZones(OrientationType orientationType, Texture[] textures)
    {
        // One TexturePackZones per texture, in the same order; null entries are handed on as they
        // are.
        var texturePackZones = new TexturePackZones[textures.Length];
        for (var i = 0; i < textures.Length; i++)
        {
            var texture = textures[i];
            texturePackZones[i] = new TexturePackZones(orientationType, texture);
        }

        return texturePackZones;
    }

    public void SetOffsetCenteredForAllOrientation(int width, int height)
    {
        foreach (var orientationType in OrientationType.Values)
        {
            // Only the first texture of each orientation sets the size to center on.
            var texture = _orientationTextures[orientationType][0];
            if (width != 0)
            {
                // Integer division truncates toward zero: width 48 with a 32-wide texture gives 8,
                // and width 33 gives 0. A zero width or height leaves that axis unchanged.
                _orientationOffsets[orientationType][0] = (width - texture.Width) / 2;
            }

            if (height != 0)
            {
                _orientationOffsets[orientationType][1] = (height - texture.Height) / 2;
            }
        }
    }

    public void SetOffsetForAllOrientation(int offsetX, int offsetY)
    {
        foreach (var offsets in _orientationOffsets.Values)
        {
            // Writes into the existing arrays, so packs sharing them through Clone or the copy
            // constructor see the new values too.
            offsets[0] = offsetX;
            offsets[1] = offsetY;
        }
    }

    public void SetOffsetXForAllOrientation(int offsetX)
    {
        foreach (var offsets in _orientationOffsets.Values)
        {
            offsets[0] = offsetX;
        }
    }

    public void SetOffsetYForAllOrientation(int offsetY)
    {
        foreach (var offsets in _orientationOffsets.Values)
        {
            offsets[1] = offsetY;
        }
    }
}
