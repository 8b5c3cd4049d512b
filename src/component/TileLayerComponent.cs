/*
 * Singleton that groups the tile grids of every tile layer into sets keyed by draw order. Each
 * update it rebuilds one quad batch from all their textured sprites, and Draw renders that batch
 * into the component's own window-sized render target. TileLayers must be assigned before
 * InitTileGrids runs. InitTileGrids prepares each sprite's depth, texture and animation frame,
 * adds a grid named TileGrid.GridIcons to every layer, and builds the sets from scratch. Later
 * edits go through AddTileGrid, ChangeDrawOrder, AddSprite and RemoveSprite, which keep the sets
 * in step and raise NeedCullingUpdate on the sets they touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.batch;
using game.camera;
using game.common;
using game.effect;
using game.level;
using game.logger;
using game.manager;
using game.sprite;
using game.texture;
using game.tile;
using game.timer;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Texture = game.texture.Texture;

namespace game.component
{
    public class TileLayerComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TileLayerComponent));

        /// <summary>
        /// List order matters: ChangeDrawOrder inserts a new set before the first set with a higher
        /// draw order.
        /// </summary>
        private readonly List<TileGridSet> _tileGridSets;
        private readonly Batches _atlasBatches;
        private List<TileLayer> _tileLayers;

        /// <summary>
        /// Sized to the window frame; it is recreated, and the old one disposed, on Initialize and
        /// on every Resize.
        /// </summary>
        private RenderTarget2D? _renderTarget;
        private StandardEffect _effect;
        /// <summary>
        /// Height and Width are only stored here; the debug overlay reads them to draw the level
        /// grid in 32-unit cells.
        /// </summary>
        private int _height;
        private int _width;

        Color _backgroundColor = Color.Black;

        private static readonly Lazy<TileLayerComponent> Lazy =
            new(() => new TileLayerComponent());

        public static TileLayerComponent Instance =>Lazy.Value;

        /// <summary>
        /// Private, so the only instance is the one Instance creates on first access.
        /// </summary>
        private TileLayerComponent() {
            UseClipping = true;
            _tileGridSets = [];
            _atlasBatches = new Batches("TileLayerComponent");
        }

        public override void Initialize() {
            base.Initialize();

            _effect = EffectManager.Instance.GetStandardEffect();
            ResetRenderTarget();
        }

        public override void Resize(Rectangle windowRectangle) {
            base.Resize(windowRectangle);

            ResetRenderTarget();
        }

        public override void Reset() {
        }

        /// <summary>
        /// Disposing first keeps each resize from holding on to the previous GPU target.
        /// </summary>
        private void ResetRenderTarget() {
            _renderTarget?.Dispose();
            _renderTarget = new RenderTarget2D(GraphicsDevice, DisplayManager.Instance.WindowFrame.Width,
                DisplayManager.Instance.WindowFrame.Height);
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            int lastElapsed = GameTimer.ElapsedMilliseconds;
            bool cameraChangedTile = Camera.Get().ChangedTile;
            // UPDATE TILE GRID
            for (int i = 0; i < _tileGridSets.Count; i++) {
                TileGridSet tileGridSet = _tileGridSets[i];
                // The flag is only raised here, never lowered, so a set already flagged stays
                // flagged even when the camera stays within its tile.
                if (tileGridSet.NeedCullingUpdate == false) {
                    tileGridSet.NeedCullingUpdate = cameraChangedTile;
                }

                tileGridSet.Update(lastElapsed);
            }

            // The batch is rebuilt from scratch every update from every sprite of every set;
            // sprites without a texture are skipped.
            _atlasBatches.Init();
            // DRAW SPRITES
            for (int i = 0; i < _tileGridSets.Count; i++) {
                List<Sprite> tileSprites = _tileGridSets[i].Sprites;
                for (int j = 0; j < tileSprites.Count; j++) {
                    Sprite tileSprite = tileSprites[j];
                    if (tileSprite.Texture != null) {
                        _atlasBatches.AddQuad(tileSprite);
                    }
                }
            }

            _atlasBatches.Finish();
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);

            _effect.UpdateFromCamera();
            // Draws into the component's render target rather than the back buffer, cleared to
            // BackgroundColor first. Point-clamp sampling and no depth test apply to the whole
            // batch.
            GraphicsDevice.SetRenderTarget(_renderTarget);
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            GraphicsDevice.Clear(_backgroundColor);

            _atlasBatches.Draw(GraphicsDevice, _effect);
        }

        public void InitTileGrids() {
            Logger.Debug("init tile grids");

            for (int l = 0; l < _tileLayers.Count; l++) {
                // Example: grids with draw orders 0, 2 and 2 give 2, so the added grid gets order
                // 3. Starting from 0 means a layer whose orders are all negative still gets order
                // 1.
                int layerDrawOrder = 0;
                TileLayer tileLayer = _tileLayers[l];
                for (int g = 0; g < tileLayer.TileGrids.Count; g++) {
                    TileGrid tileGrid = tileLayer.TileGrids[g];
                    if (tileGrid.DrawOrder > layerDrawOrder) {
                        layerDrawOrder = tileGrid.DrawOrder;
                    }

                    // Sprites of mask grids skip InitTile here, and mask grids are left out of the
                    // sets built below.
                    if (tileGrid.IsMaskGrid() == false) {
                        foreach (Sprite currentSprite in tileGrid.SpriteList) {
                            InitTile(tileGrid, currentSprite);
                        }
                    }
                }

                // AddTileGrid also adds a set to _tileGridSets, but that list is cleared just
                // below. The new grid is picked up again by the rebuild through the layer's
                // TileGrids unless it reports itself as a mask grid.
                AddTileGrid(TileGrid.GridIcons, layerDrawOrder + 1, tileLayer.TileGrids.Count, tileLayer);
            }

            _tileGridSets.Clear();
            foreach (TileLayer tileLayer in _tileLayers) {
                // Builds one set per distinct draw order, ascending within each layer, with layers
                // taken in TileLayers order. An order whose grids are all masks yields an empty
                // set, which is dropped.
                foreach (int drawOrder in tileLayer.TileGrids.Select(grid => grid.DrawOrder).Distinct().OrderBy(i => i).ToList()) {
                    TileGridSet newTileGridSet = new(tileLayer, drawOrder);
                    foreach (TileGrid tileGrid in tileLayer.TileGrids) {
                        if (tileGrid.IsMaskGrid() == false && tileGrid.DrawOrder == drawOrder) {
                            newTileGridSet.AddTileGrid(tileGrid);
                        }
                    }

                    if (newTileGridSet.TileGrids.Count > 0) {
                        // Each kept set runs Update(0) with culling requested, so it has been
                        // updated once before the first frame.
                        newTileGridSet.NeedCullingUpdate = true;
                        newTileGridSet.Update(0);
                        _tileGridSets.Add(newTileGridSet);
                    }
                }
            }

            Logger.Debug(GetTileCount() + " tiles created");
        }

        /// <summary>
        /// Reuses the first set with a matching draw order, searching sets of all layers; otherwise
        /// it appends a new set for this layer at the end of the list. Either way the set is
        /// updated once with zero elapsed time, and the grid the layer created at position index is
        /// returned.
        /// </summary>
        public TileGrid AddTileGrid(string name, int drawOrder, int index, TileLayer layer) {
            TileGrid newTileGrid = layer.AddTileGrid(name, index);

            newTileGrid.DrawOrder = drawOrder;

            TileGridSet? newTileGridSet = null;
            foreach (TileGridSet getTileGridSet in _tileGridSets) {
                if (getTileGridSet.DrawOrder == drawOrder) {
                    newTileGridSet = getTileGridSet;
                    break;
                }
            }

            if (newTileGridSet == null) {
                newTileGridSet = new TileGridSet(layer, drawOrder);
                _tileGridSets.Add(newTileGridSet);
            }

            newTileGridSet.AddTileGrid(newTileGrid);
            newTileGridSet.NeedCullingUpdate = true;
            newTileGridSet.Update(0);
            return newTileGrid;
        }

        /// <summary>
        /// Only sets of the grid's own layer are considered. Nothing moves when the set for the
        /// grid's current order is not found; if the target order has no set yet, one is created
        /// first.
        /// </summary>
        public void ChangeDrawOrder(TileGrid grid, int drawOrder) {
            if (grid.DrawOrder != drawOrder) {
                TileLayer tileLayer = grid.ParentTileLayer;
                TileGridSet? oldTileGridSet = null;
                TileGridSet? tileGridSetToMove = null;

                foreach (TileGridSet tileGridSet in _tileGridSets) {
                    if (tileGridSet.ParentLayer == tileLayer) {
                        if (tileGridSet.DrawOrder == grid.DrawOrder) {
                            oldTileGridSet = tileGridSet;
                        }
                        else if (tileGridSet.DrawOrder == drawOrder) {
                            tileGridSetToMove = tileGridSet;
                        }

                        if (oldTileGridSet != null && tileGridSetToMove != null) {
                            break;
                        }
                    }
                }

                if (oldTileGridSet != null && tileGridSetToMove == null) {
                    tileGridSetToMove = new TileGridSet(oldTileGridSet.ParentLayer, drawOrder);

                    // Inserts before the first set of higher draw order. Example: orders 0, 2, 5
                    // and target 3 insert at index 2, giving 0, 2, 3, 5. The break right after
                    // Insert ends the enumeration before the changed list is read again.
                    int index = 0;
                    foreach (TileGridSet tileGridSet in _tileGridSets) {
                        if (tileGridSet.DrawOrder > drawOrder) {
                            _tileGridSets.Insert(index, tileGridSetToMove);
                            break;
                        }

                        index++;
                    }

                    // After an insert Count has grown past index, so this append runs only when no
                    // higher set was found.
                    if (index == _tileGridSets.Count) {
                        _tileGridSets.Add(tileGridSetToMove);
                    }
                }

                if (oldTileGridSet != null && tileGridSetToMove != null) {
                    // Unlike AddTileGrid, no Update(0) runs here; both sets are only flagged.
                    oldTileGridSet.RemoveTileGrid(grid);
                    oldTileGridSet.NeedCullingUpdate = true;

                    tileGridSetToMove.AddTileGrid(grid);
                    grid.DrawOrder = drawOrder;
                    tileGridSetToMove.NeedCullingUpdate = true;
                }
            }
        }

        /// <summary>
        /// Sets depth, quad position, texture and animation frame for one sprite; a null sprite is
        /// ignored.
        /// </summary>
        public void InitTile(TileGrid currentTileGrid, Sprite currentSprite) {
            if (currentSprite != null) {
                // Z is the grid's Z plus a height offset and a width offset. When TileY plus
                // UnitHeight equals 1 the height offset is 0, otherwise it is UnitHeight × 0.001;
                // TileX and UnitWidth give UnitWidth × 0.0001 by the same rule. Example: TileY 3,
                // UnitHeight 2, TileX 0 and UnitWidth 1 give grid Z + 0.002.
                currentSprite.Z = currentTileGrid.Z + (((currentSprite.TileY + (float)currentSprite.UnitHeight) == 1 ? 0 : currentSprite.UnitHeight) *
                                                       0.001f) + (((currentSprite.TileX + (float)currentSprite.UnitWidth) == 1
                                                                      ? 0
                                                                      : currentSprite.UnitWidth) * 0.0001f);

                currentSprite.UpdateQuadPosition();

                if (currentSprite.Texture != null) {
                    Texture[] animatedTextures = TextureManager.Instance.GetAnimatedTextures(currentSprite.Texture.Name);
                    // Frames are used only when the texture manager returns a frame array for this
                    // texture name and the sprite is an AnimatedSprite; any other sprite uses its
                    // single texture.
                    if (animatedTextures != null && currentSprite is AnimatedSprite animatedSprite) {
                        animatedSprite.Textures = animatedTextures;
                        int frame = 0;
                        try {
                            // The number after LevelParser.TileFrame in the texture name is
                            // one-based; it becomes zero-based and is floored at 0. Example: a
                            // suffix of 3 selects frame 2. If parsing throws, a warning is logged
                            // and frame stays 0.
                            frame = int.Parse(currentSprite.Texture.Name.Substring(
                                currentSprite.Texture.Name.IndexOf(LevelParser.TileFrame, StringComparison.Ordinal) +
                                LevelParser.TileFrame.Length));
                            frame -= 1;
                            if (frame < 0) {
                                frame = 0;
                            }
                        }
                        catch (Exception) {
                            Logger.Warn("Error while trying to find animation frame for texture {0}", currentSprite.Texture);
                        }

                        animatedSprite.CurrentFrame = frame;
                    }
                    else {
                        currentSprite.UseTexture();
                    }

                    currentSprite.UpdateQuadTexture();

                    // DIRTY WAY OF HIDING THE TILE MASKS???
                    if (currentSprite is MaskTile) {
                        // Mask tiles get the same setup as other tiles but are made invisible.
                        currentSprite.Visible = false;
                    }

                    if (currentSprite is Actor) {
                        // Actors get their quad position recomputed after the texture update.
                        currentSprite.UpdateQuadPosition();
                    }
                }
            }
        }

        /// <summary>
        /// Counts the sprites in every grid of every layer, mask grids and untextured sprites
        /// included. The result can therefore exceed the number of quads batched.
        /// </summary>
        public int GetTileCount() {
            int count = 0;
            for (int l = 0; l < _tileLayers.Count; l++) {
                TileLayer tileLayer = _tileLayers[l];
                for (int g = 0; g < tileLayer.TileGrids.Count; g++) {
                    TileGrid tileGrid = tileLayer.TileGrids[g];
                    count += tileGrid.SpriteList.Count;
                }
            }

            return count;
        }

        /// <summary>
        /// A null layer accepts any tile; otherwise only the bounds are checked. Example: width 10
        /// accepts tileX 0 to 9 and rejects 10.
        /// </summary>
        public bool IsTileAvailable(Actor being, int tileX, int tileY, TileLayer tileLayer) {
            if (tileLayer == null) {
                return true;
            }

            bool result = true;
            try {
                if (tileX < 0 || tileX >= tileLayer.Width || tileY < 0 || tileY >= tileLayer.Height) {
                    result = false;
                }
            }
            catch (Exception e) {
                Logger.Error(e, "");
            }

            return result;
        }

        /// <summary>
        /// Linear search over all sets; returns null when no set holds the grid, as for a mask grid
        /// after InitTileGrids.
        /// </summary>
        public TileGridSet GetTileGridSet(TileGrid grid) {
            foreach (TileGridSet tileGridSet in _tileGridSets) {
                if (tileGridSet.TileGrids.Contains(grid)) {
                    return tileGridSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool SetAllGridNeedClippingUpdate(bool clipping) {
            foreach (TileGridSet tileGridSet in _tileGridSets) {
                tileGridSet.NeedCullingUpdate = clipping;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the sprite or its ParentGrid is null or no set holds that grid, and
        /// true once the flag is written.
        /// </summary>
        public bool SetSpriteTileGridNeedClippingUpdate(Sprite sprite, bool clipping) {
            if (sprite != null && sprite.ParentGrid != null) {
                TileGridSet tileGridSet = GetTileGridSet(sprite.ParentGrid);
                if (tileGridSet != null) {
                    tileGridSet.NeedCullingUpdate = clipping;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same lookup and return values as the method above, but it writes NeedZOrdering.
        /// </summary>
        public bool SetSpriteTileGridNeedZOrderingUpdate(Sprite sprite, bool zOder) {
            if (sprite != null && sprite.ParentGrid != null) {
                TileGridSet tileGridSet = GetTileGridSet(sprite.ParentGrid);
                if (tileGridSet != null) {
                    tileGridSet.NeedZOrdering = zOder;
                    return true;
                }
            }

            return false;
        }

        private void ForceZOrdering() {
            for (int i = 0; i < _tileGridSets.Count; i++) {
                _tileGridSets[i].NeedCullingUpdate = true;
            }
        }

        /// <summary>
        /// A null grid or sprite makes this a silent no-op. The set is flagged only if the grid
        /// already belongs to one.
        /// </summary>
        public void AddSprite(TileGrid grid, Sprite sprite) {
            if (grid == null || sprite == null) {
                return;
            }

            grid.AddSprite(sprite);
            sprite.ParentGrid = grid;
            TileGridSet tileGridSet = GetTileGridSet(grid);
            if (tileGridSet != null) {
                tileGridSet.NeedCullingUpdate = true;
            }
        }

        public void RemoveSprite(Sprite sprite) {
            if (sprite == null || sprite.ParentGrid == null) {
                return;
            }

            // ParentGrid is cleared last because the set lookup needs it.
            sprite.ParentGrid.RemoveSprite(sprite);
            TileGridSet tileGridSet = GetTileGridSet(sprite.ParentGrid);
            if (tileGridSet != null) {
                tileGridSet.NeedCullingUpdate = true;
            }

            sprite.ParentGrid = null;
        }

        public RenderTarget2D? RenderTarget => _renderTarget;

        public int Height {
            get => _height;
            set => _height = value;
        }

        public int Width {
            get => _width;
            set => _width = value;
        }

        public List<TileLayer> TileLayers {
            get => _tileLayers;
            set => _tileLayers = value;
        }

        /// <summary>
        /// Returns the first layer with a matching name, or null; TileLayers must already be set.
        /// </summary>
        public TileLayer GetTileLayer(string tileLayerName) {
            for (int i = 0; i < _tileLayers.Count; i++) {
                if (_tileLayers[i].Name == tileLayerName) {
                    return _tileLayers[i];
                }
            }

            return null;
        }

        public Color BackgroundColor {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public bool UseClipping { get; set; }
    }
}
