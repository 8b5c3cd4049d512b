/*
 * Holds the texture packs loaded from the content pipeline, keyed by pack id, as a process-wide
 * singleton. LoadContent must run before lookups can find anything. Each later load or
 * SetTexturePacks call adds packs and replaces those with the same id. Lookups return the shared
 * pack, a copy made for a given actor, or the first pack and direction whose frames include a
 * texture with a given name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.common;
using game.actor;
using game.logger;
using game.sprite;
using Microsoft.Xna.Framework.Content;

namespace game.texture
{
    public class TexturePackManager
    {
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof (TexturePackManager));
        
        private readonly Dictionary<string, TexturePack> _texturePacks;

        private static readonly Lazy<TexturePackManager> Lazy = new Lazy<TexturePackManager>(() => new TexturePackManager());
        
        public static TexturePackManager Instance => Lazy.Value;

        private TexturePackManager()
        {
            _texturePacks = new Dictionary<string, TexturePack>();
        }

        public void LoadContent(ContentManager contentManager)
        {
            Logger.Info("Loading texture packs content...");

            SetTexturePacks(contentManager.Load<List<TexturePack>>($"{SettingsGlobal.ContentDirectory}/data/packs"));
            
            Logger.Info("Loading textures content done");
        }

        /// <summary>
        /// Returns the stored pack itself; a missing key is logged at debug level and gives null.
        /// </summary>
        public TexturePack GetTexturePack(string key)
        {
            if (_texturePacks.TryGetValue(key, out var value))
            {
                return value;
            }
            
            Logger.Debug("No texture pack found for {0}", key);
            return null;
        }

        /// <summary>
        /// Unlike GetTexturePack, returns the result of CloneFor for the actor instead of the
        /// stored pack; a missing key gives null.
        /// </summary>
        public TexturePack GetTexturePackForActor(string key, Actor actor)
        {
            if (_texturePacks.TryGetValue(key, out var value))
            {
                return value.CloneFor(actor);
            }
            
            Logger.Debug("No texture pack found for {0}", key);
            return null;
        }

        /// <summary>
        /// Scans packs and directions in dictionary order and returns the first match, so a name
        /// present in several packs maps to whichever is enumerated first. An exception during the
        /// scan, such as a null frame array, is logged and gives null, the same result as no match.
        /// </summary>
        public Tuple<TexturePack, OrientationType> GetTexturePackContainingTexture(string texture)
        {
            try
            {
                foreach (var pack in _texturePacks.Values)
                {
                    foreach (var orientationType in pack.OrientationTextures.Keys)
                    {
                        if (pack.OrientationTextures[orientationType].Any(texture1 => texture1.Name == texture))
                        {
                            return new Tuple<TexturePack, OrientationType>(pack, orientationType);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Logger.Error("Error while trying to get Texture Pack from texture {0}", texture);
            }

            return null;
        }

        public Dictionary<string, TexturePack> TexturePacks => _texturePacks;

        /// <summary>
        /// Packs whose Id is already present replace the old entry; packs with other ids are kept.
        /// </summary>
        public void SetTexturePacks(List<TexturePack> packs)
        {
            foreach (var pack in packs)
            {
                _texturePacks[pack.Id] = pack;
            }
        }
    }
}
