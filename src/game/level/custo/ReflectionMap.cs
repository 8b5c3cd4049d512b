/*
 * Custom map that draws a faded, upside-down copy of each character above it, like a mirror image.
 * At init it collects the actors of interactive characters and keeps those that pass
 * ExtraPredicate. It adds one sprite per being to the ground grid of the hero's layer. Each Update
 * copies position, orientation, frame and visibility from a being onto its sprite. Only beings
 * present at init get a reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.component;
using game.interactive;
using game.logger;
using game.sprite;
using game.tile;
using Microsoft.Xna.Framework;

namespace game.level.custo
{
    public class ReflectionMap : CustomMap
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_09_Art_Gallery));

        private List<Being> _beings = new List<Being>();
        /// <summary>
        /// Subclasses can replace this to limit which beings are reflected; the default accepts
        /// every being.
        /// </summary>
        protected Func<Being, bool> ExtraPredicate = being => true;
        private readonly Dictionary<Being, AnimatedOrientedSprite> _reflexions = new Dictionary<Being, AnimatedOrientedSprite>();
        /// <summary>
        /// White tint with alpha 50 of 255, which keeps the texture colours but leaves the copy
        /// mostly transparent.
        /// </summary>
        private readonly Color _transparent = new Color(255, 255, 255, 50);

        public override void InitCustomMap()
        {
            IEnumerable<InteractiveCharacter> beingInteractiveObjects = InteractivesComponent.Instance.InteractiveObjects.OfType<InteractiveCharacter>();
            // The cast throws if a character's actor is not a Being.
            IEnumerable<Being> beings = beingInteractiveObjects.Select(interactiveCharacter => (Being) interactiveCharacter.Actor);
            _beings = beings.Where(ExtraPredicate).ToList();
            _beings.ForEach(being => _reflexions[being] = new AnimatedOrientedSprite(0f, 0f, 0f));
            TileGrid grid = InteractivesComponent.Instance.GetHero().ParentLayer.GetTileGrid("ground");
            _reflexions.Values.ToList().ForEach(sprite => TileLayerComponent.Instance.AddSprite(grid, sprite));
            base.InitCustomMap();
        }

        public override void Update(int elapsedMilliseconds)
        {
            for (int i = 0; i < _beings.Count; i++)
            {
                Being being = _beings[i];
                AnimatedOrientedSprite reflexion = _reflexions[being];
                UpdateReflexion(elapsedMilliseconds, being, reflexion);
            }
            base.Update(elapsedMilliseconds);
        }

        private void UpdateReflexion(int elapsedMilliseconds, Being sourceBeing, AnimatedOrientedSprite reflexionSprite)
        {
            var texturePack = sourceBeing.TexturePack;
            if (texturePack != null)
            {
                // The texture pack is reassigned every frame, so the reflection follows a being
                // that swaps packs.
                reflexionSprite.SetTexturePack(texturePack);
                var orientationType = sourceBeing.CurrentOrientation;
                reflexionSprite.X = sourceBeing.X;
                int currentOrientationOffset = texturePack.OrientationOffsets[orientationType][1];
                // Places the copy above the being: Y 200, height 32 and an orientation offset of 4
                // give 200 - 32 - 8 - 2 = 158.
                reflexionSprite.Y = sourceBeing.Y - sourceBeing.Height - currentOrientationOffset * 2 - 2;
                reflexionSprite.SetCurrentOrientation(orientationType, true);
                reflexionSprite.ReverseY = true;
                reflexionSprite.Color = _transparent;
                reflexionSprite.CurrentFrame = sourceBeing.CurrentFrame;
                reflexionSprite.UpdateTexture();
                reflexionSprite.Update(elapsedMilliseconds);
                reflexionSprite.Visible = sourceBeing.Visible;
            }
            else
            {
                // A being without a texture pack has nothing to copy, so its reflection is hidden.
                reflexionSprite.Visible = false;
            }
        }
    }
}
