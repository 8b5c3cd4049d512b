/*
 * Holds an actor's own texture packs, keyed by asset path. The Add overloads either fetch
 * registered packs from TexturePackManager and store clones bound to the actor via CloneFor, or
 * build new packs from texture names. Keys with placeholders are expanded with string.Format over
 * every combination that ListUtil.ComputeCombinations yields from the parameter lists. Each
 * overload logs and swallows exceptions, returning the packs added before the failure.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.logger;
using game.util;

namespace game.texture;

public class TexturePackLibrary : Dictionary<string, TexturePack>
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TexturePackLibrary));
    /// <summary>
    /// The owner passed to CloneFor, so each fetched pack's zones point to it.
    /// </summary>
    protected readonly Actor actor;

    public TexturePackLibrary(Actor actor)
    {
        this.actor = actor;
    }

    /// <summary>
    /// Stores the clone under key, replacing any earlier pack with that key; a missing pack returns
    /// an empty list.
    /// </summary>
    public List<TexturePack> Add(string key)
    {
        Logger.Debug("Adding texture packs to library : {0}", key);

        var texturePacks = new List<TexturePack>();

        try
        {
            var assetPath = key;
            var texturePack = TexturePackManager.Instance.GetTexturePack(assetPath);
            if (texturePack is not null)
            {
                texturePack = texturePack.CloneFor(actor);
                this[key] = texturePack;
                texturePacks.Add(texturePack);
                Logger.Debug("- added texture pack : {0}", assetPath);
            }
            else
            {
                Logger.Debug("- texture pack : {0} NOT FOUND", assetPath);
            }
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while adding texture packs to library");
        }

        return texturePacks;
    }

    public List<TexturePack> Add(string key, List<List<string>> parameters)
    {
        Logger.Debug("Adding texture packs to library : {0}", key);

        var texturePacks = new List<TexturePack>();

        try
        {
            // Null or empty parameters behave like Add(key).
            if (parameters is null || parameters.Count == 0)
            {
                var assetPath = key;
                var texturePack = TexturePackManager.Instance.GetTexturePack(assetPath);
                if (texturePack is not null)
                {
                    texturePack = texturePack.CloneFor(actor);
                    this[key] = texturePack;
                    texturePacks.Add(texturePack);
                    Logger.Debug("- added texture pack : {0}", assetPath);
                }
                else
                {
                    Logger.Debug("- texture pack : {0} NOT FOUND", assetPath);
                }
            }
            else
            {
                var combinations = ListUtil.ComputeCombinations(parameters);
                var array = new string[parameters.Count];
                foreach (var list in combinations)
                {
                    Logger.Debug("- adding texture pack with parameters : {0}", string.Join("-", list));
                    array = list.ToArray();
                    // Each combination fills the placeholders: key "hair_{0}_{1}" with ["red",
                    // "long"] gives "hair_red_long", which is both the lookup name and the stored
                    // key. A placeholder index beyond the combination's length throws
                    // FormatException, ending the loop with earlier packs kept.
                    var assetPath = string.Format(key, array);
                    var texturePack = TexturePackManager.Instance.GetTexturePack(assetPath);
                    if (texturePack is not null)
                    {
                        texturePack = texturePack.CloneFor(actor);
                        // Stored under the expanded path, not under key, so one call can add
                        // several entries.
                        this[assetPath] = texturePack;
                        texturePacks.Add(texturePack);
                        Logger.Debug("- added texture pack : {0}", assetPath);
                    }
                    else
                    {
                        Logger.Debug("- texture pack : {0} NOT FOUND", assetPath);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while adding texture packs to library");
        }

        return texturePacks;
    }

    public List<TexturePack> Add(string key, List<List<string>> parameters, bool useOrientation,
        params int[] textures)
    {
        Logger.Debug("Adding texture packs to library : {0}", key);
        var texturePacks = new List<TexturePack>();
        try
        {
            var combinations = ListUtil.ComputeCombinations(parameters);
            var array = new string[parameters.Count];
            foreach (var list in combinations)
            {
                Logger.Debug("- adding texture pack with parameters : {0}", list);
                array = list.ToArray();
                // Built directly from texture names rather than fetched from TexturePackManager,
                // and never passed through CloneFor, so this method sets no ParentActor on its
                // zones. useOrientation decides whether orientation names are composed in.
                var texturePack = new TexturePack(string.Format(key, array), useOrientation, textures);
                this[string.Format(key, array)] = texturePack;
                texturePacks.Add(texturePack);
            }
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while adding texture packs to library");
        }

        return texturePacks;
    }

    public List<TexturePack> Add(string key, List<List<string>> parameters, bool useOrientation, bool stride,
        int firstTexture, int secondTexture)
    {
        Logger.Debug("Adding texture packs to library : {0}", key);
        var texturePacks = new List<TexturePack>();
        try
        {
            var combinations = ListUtil.ComputeCombinations(parameters);
            var array = new string[parameters.Count];
            foreach (var list in combinations)
            {
                Logger.Debug("- adding texture pack with parameters : {0}", list);
                array = list.ToArray();
                // Same as the overload above, with frames produced by ArrayUtil.FillArray from
                // firstTexture and secondTexture.
                var texturePack = new TexturePack(string.Format(key, array), useOrientation, stride, firstTexture,
                    secondTexture);
                this[string.Format(key, array)] = texturePack;
                texturePacks.Add(texturePack);
            }
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while adding texture packs to library");
        }

        return texturePacks;
    }
}
