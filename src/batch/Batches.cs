/*
 * Splits a frame's sprite quads into a sequence of Batch objects and draws them in order. A new
 * batch starts whenever the texture changes, the current batch is full or the caller forces one.
 * Batches come from a named pool and stay in BatchList between frames: Init rewinds to the first
 * one so they are refilled in place, while Clear hands them all back. In Optimized mode quads are
 * queued and only batched in Finish, after sorting by texture. A frame therefore runs Init,
 * AddQuad or AddQuads, Finish, then Draw.
 */
using System;
using System.Collections.Generic;
using game.effect;
using game.logger;
using game.pool;
using game.sprite;
using Microsoft.Xna.Framework.Graphics;
using Logger = game.logger.Logger;

namespace game.batch
{
    public class Batches
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Batches));

        /// <summary>
        /// When set, Draw leaves the effect and device textures untouched.
        /// </summary>
        private bool _noTexture;
        /// <summary>
        /// Index in BatchList of the batch being filled; -1 means no batch has been used since
        /// Init.
        /// </summary>
        private int _index;

        /// <summary>
        /// Set after the first buffered upload, so vertex buffers are built once per Init cycle
        /// however many times Draw runs.
        /// </summary>
        private bool _synced;
        
        public string Id;
        public object Data1;
        public object Data2;
        public object Data3;

        private PoolQ<Batch> _poolBatch;
        private List<Batch> _batchList;
        
        private Batch _currentBatch;
        
        private List<Quad> _quadsToBatch;

        /// <summary>
        /// Maps a quad to the texture that decides batch splits; when null, batches split only when
        /// full or forced.
        /// </summary>
        Func<Quad, Texture2D> _getTextureFunc = quad => quad.Texture.TextureAtlas.Texture;

        public Batches(string id, 
            int batchPoolInitialSize = 16, int batchInitialVerticesCount = Batch.InitialSize,
            bool buffered = false,
            bool optimized = false,
            bool logPool = false)
        {
            Id = id;
            Buffered = buffered;
            Optimized = optimized;
            _poolBatch = PoolManager.Instance.GetPoolQ(string.Format("Batch_pool_{0}", Id), batchPoolInitialSize,
                new PoolObjectBuilderImpl<Batch>(
                    () => new Batch(batchInitialVerticesCount) {ParentBatches = this, Data1 = Data1, Data2 = Data2, Data3 = Data3},
                    batch =>
                    {
                        // The pool's reset runs Init, which relies on the ParentBatches set by the
                        // builder above.
                        batch.Init(null);
                        return batch;
                    }), true, logPool);
            BatchList = new List<Batch>();
            _quadsToBatch = new List<Quad>();
        }

        public void Init()
        {
            // BatchList is kept, so GetBatch reuses its batches instead of drawing new ones from
            // the pool.
            _index = -1;
            _currentBatch = null;
            _noTexture = false;
            _synced = false;
            _quadsToBatch.Clear();
        }

        public bool AddQuad(Quad quad, bool forceNewBatch = false)
        {
            if (quad == null) return false;
            if (forceNewBatch || !Optimized)
            {
                return BatchQuad(quad, forceNewBatch);
            }

            _quadsToBatch.Add(quad);
            return true;
        }

        public bool AddQuads(List<Quad> quads, bool forceNewBatch = false)
        {
            if (quads == null) return false;
            if (forceNewBatch || !Optimized)
            {
                for (var i = 0; i < quads.Count; i++)
                {
                    // Only the first quad of the list forces a new batch; later ones follow the
                    // normal texture and full checks.
                    BatchQuad(quads[i], i == 0);
                }
            }
            else
            {
                for (var i = 0; i < quads.Count; i++)
                {
                    AddQuad(quads[i]);
                }
            }

            return true;
        }

        public bool Finish()
        {
            if (_quadsToBatch.Count > 0)
            {
                // Sorting puts quads with the same texture string next to each other. Queued
                // textures A,B,A would make three batches; sorted, they make two. Quads are not
                // kept in insertion order.
                if (Optimized && _quadsToBatch.Count > 1 &&_getTextureFunc != null)
                    _quadsToBatch.Sort(ComparisonTs);
                BatchQuads(_quadsToBatch);
                _quadsToBatch.Clear();
            }

            return true;
        }

        protected bool BatchQuad(Quad quad, bool forceNewBatch = false)
        {
            if (quad == null) return false;
            var created = false;
            if (_getTextureFunc != null)
            {
                var newTexture = _getTextureFunc(quad);
                if (_currentBatch == null || _currentBatch.Full || forceNewBatch)
                {
                    _currentBatch = GetBatch(newTexture);
                    created = true;
                }
                else
                {
                    var currentTexture = _currentBatch.Texture;
                    // Any texture change starts a new batch, so textures A,A,B,A unsorted give
                    // three batches.
                    if (newTexture != currentTexture)
                    {
                        _currentBatch = GetBatch(newTexture);
                        created = true;
                    }
                }
            }
            else
            {
                if (_currentBatch == null || _currentBatch.Full || forceNewBatch)
                {
                    _currentBatch = GetBatch(null);
                    created = true;
                }
            }

            _currentBatch.AddQuad(quad);
            // True only when this quad opened a new batch.
            return created;
        }

        protected bool BatchQuads(List<Quad> shapes)
        {
            if (shapes == null) return false;
            for (var i = 0; i < shapes.Count; i++)
            {
                BatchQuad(shapes[i]); 
            }
            return true;
        }

        protected Batch GetBatch(Texture2D texture2D)
        {
            _index++;
            Batch batch;
            // Past the batches kept from earlier frames a fresh one comes from the pool; otherwise
            // the next kept one is reused.
            if (BatchList.Count - 1 < _index)
            {
                batch = _poolBatch.Get();
                BatchList.Add(batch);
            }
            else
            {
                batch = BatchList[_index];
            }

            // Init rewinds the vertex count, clears Full and sets the texture.
            batch.Init(texture2D);
            return batch;
        }

        public void Draw(GraphicsDevice graphicsDevice, BaseEffect effect)
        {
            if (Buffered && !_synced)
            {
                _synced = true;
                // Count is the last used index, hence <=; the second bound keeps i inside the
                // list.
                for (var i = 0; i <= Count() && i < BatchList.Count; i++)
                {
                    var batch = BatchList[i];
                    batch.PrepareVertexBuffer(graphicsDevice);
                }
            }

            for (var i = 0; i <= Count() && i < BatchList.Count; i++)
            {
                var batch = BatchList[i];
                if (!_noTexture) {
                    effect.Texture = batch.Texture;
                    // Texture slot 0 is set as well as the effect's Texture property.
                    graphicsDevice.Textures[0] = (Texture)batch.Texture;
                }
                                                    
                batch.Draw(graphicsDevice, effect);
            }
        }

        public void Clear()
        {
            Init();
            for (var i = 0; i < BatchList.Count; i++)
            {
                _poolBatch.GiveBack(BatchList[i]);
            }
            BatchList.Clear();
        }

        public int Count()
        {
            // The last used index, not a total: one batch gives 0 and none gives -1.
            return _index;
        }

        public bool HasData()
        {            
            return _index >= 0;
        }

        public bool Optimized { get; private set; }
        public bool Buffered { get; private set; }

        public List<Batch> BatchList
        {
            get => _batchList;
            set => _batchList = value;
        }
        
        public void SetNoTexture()
        {
            _noTexture = true;
            // Without a texture function, BatchQuad ignores textures entirely.
            _getTextureFunc = null;
        }
        
        public Func<Quad, Texture2D> GetTextureFunc
        {
            get => _getTextureFunc;
            set => _getTextureFunc = value;
        }

        protected int ComparisonTs(Quad first, Quad second)
        {
            if (_getTextureFunc == null || first == null || second == null) return 0;
            var tFirst = _getTextureFunc(first);
            var tSecond = _getTextureFunc(second);
            if (tFirst == null || tSecond == null) return 0;
            // Textures are ordered by the ordinal order of their string forms; a null texture
            // compares equal to anything.
            return string.Compare(tFirst.ToString(), tSecond.ToString(), StringComparison.Ordinal);
        }
    }
}
