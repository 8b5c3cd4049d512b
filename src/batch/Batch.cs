/*
 * Collects quads that share one texture into a flat triangle-list vertex array and draws them with
 * every pass of an effect. An owning Batches sets ParentBatches, then calls Init with a texture,
 * AddQuad for each quad, optionally PrepareVertexBuffer, and then Draw. ParentBatches must be set
 * before Init, because Init copies its Buffered flag and growth logs its Id. The array keeps its
 * grown size across Init calls, so a reused batch stops reallocating once it reaches its peak.
 */
using game.logger;
using Microsoft.Xna.Framework.Graphics;
using Logger = game.logger.Logger;

namespace game.batch
{
    public class Batch
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Batches));

        public const int InitialSize = 512;
        private const int MaxSize = 100000000;
        private const float GrowthFactor = 1.5f;

        private bool _buffered;
        
        private VertexBuffer _vertexBuffer;
        private int _vertexIndex;
        private VertexPositionColorTexture[] _vertices;
 
        public bool Full { get; private set; }

        public object Data1, Data2, Data3;
        public Texture2D Texture;
        public Batches ParentBatches;
        
        public Batch(int initialVerticesCount = InitialSize)
        {
            _vertexIndex = 0;
            _vertices = new VertexPositionColorTexture[initialVerticesCount];
        }

        public virtual void Init(Texture2D texture)
        {
            Texture = texture;
            _vertexIndex = 0;
            Full = false;
            _buffered = ParentBatches.Buffered;
        }

        public void AddQuad(sprite.Quad quad)
        {
            // Grows by half until six more vertices fit; from 512 it goes to 768, then 1152. Full
            // is set once a new size would pass MaxSize, and Batches then starts another batch for
            // the next quad.
            while (_vertexIndex + 6 > _vertices.Length)
            {
                var newSize = (int) (_vertices.Length * GrowthFactor);
                if (newSize > MaxSize) Full = true;
                Logger.Debug("Increasing batch for {0} from {1} to {2}", ParentBatches.Id, _vertices.Length, newSize);
                var newVertices = new VertexPositionColorTexture[newSize];
                // Only the filled part is copied.
                System.Array.Copy(_vertices, newVertices, _vertexIndex);
                _vertices = newVertices;
            }

            // Each quad becomes two triangles, (1,2,3) and (2,4,3), sharing vertices 2 and 3, so
            // the quad's vertex order decides winding.
            _vertices[_vertexIndex] = quad.Vertex1;
            _vertices[_vertexIndex + 1] = quad.Vertex2;
            _vertices[_vertexIndex + 2] = quad.Vertex3;
            _vertices[_vertexIndex + 3] = quad.Vertex2;
            _vertices[_vertexIndex + 4] = quad.Vertex4;
            _vertices[_vertexIndex + 5] = quad.Vertex3;
            _vertexIndex += 6;
        }

        protected internal virtual void PrepareVertexBuffer(GraphicsDevice graphicsDevice)
        {
            if (_buffered)
            {
                // The buffer is rebuilt on every call and sized to the whole array, unused tail
                // included; the previous one is disposed first.
                if (_vertexBuffer != null) _vertexBuffer.Dispose();
                _vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionColorTexture.VertexDeclaration,
                    _vertices.Length, BufferUsage.WriteOnly) {Name = ParentBatches.Id};
                _vertexBuffer.SetData(_vertices);
            }
        }

        protected internal virtual void Draw(GraphicsDevice graphicsDevice, Effect effect)
        {
            for (var a = 0; a < effect.CurrentTechnique.Passes.Count; a++)
            { 
                effect.CurrentTechnique.Passes[a].Apply();
                if (_buffered)
                {
                    graphicsDevice.SetVertexBuffer(_vertexBuffer);
                    // Six vertices per quad make two triangles, so three quads give 18 vertices
                    // and 6 primitives.
                    graphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, _vertexIndex / 3);
                }
                else
                {
                    graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _vertices, 0, _vertexIndex / 3);
                }
            }
        }
    }
}
