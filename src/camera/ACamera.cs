/*
 * Base class for cameras that hold a viewport, projection and view matrices, and leave movement
 * and matrix building to subclasses. The clip-plane and aspect setters recompute the matrices only
 * when the value changes. Update runs the subclass's UpdateCamera unless Locked, always rebuilds
 * the matrices afterwards, and leaves Moving equal to Moved.
 */
using game.common;
using game.logger;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.camera
{
    public abstract class ACamera : MonogameDrawableComponent, ICamera
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ACamera));

        private float _aspectRatio;
        private float _farClipPlane;
        private float _nearClipPlane;
        private Matrix _viewMatrix;

        protected bool Moved;
        protected bool Moving;

        public float AspectRatio
        {
            get => _aspectRatio;
            set
            {
                // Exact float comparison: only a changed value triggers a rebuild.
                if (_aspectRatio == value) return;

                _aspectRatio = value;
                ComputeMatrix();
            }
        }

        public float NearClipPlane
        {
            get => _nearClipPlane;
            set
            {
                if (_nearClipPlane == value) return;

                _nearClipPlane = value;
                ComputeMatrix();
            }
        }

        public float FarClipPlane
        {
            get => _farClipPlane;
            set
            {
                if (_farClipPlane == value) return;
                _farClipPlane = value;
                ComputeMatrix();
            }
        }

        public Rectangle Viewport { get; protected set; }

        public Vector2 Position { get; protected set; }

        public Vector3 LookAt { get; protected set; }

        public Matrix ProjectionMatrix { get; protected set; }

        public Matrix ViewMatrix { get => _viewMatrix; protected set => _viewMatrix= value; }

        public Matrix WorldMatrix { get; protected set; }
        
        public bool Locked { get; set; }

        public ACamera()
        {
            Viewport = Rectangle.Empty;
            _nearClipPlane = 1f;
            _farClipPlane = 20000f;
            Moving = false;
            Moved = false;
            LookAt = Vector3.Zero;
        }
        
        public override void Initialize()
        {
            Logger.Info("- Initializing component : {0}", GetType().FullName);
            
            base.Initialize();
            // WorldMatrix is set to identity here and is not changed by this class.
            WorldMatrix = Matrix.Identity;
            ComputeMatrix();
            
            Logger.Info("- Initialized component : {0}", GetType().FullName);
        }

        public override void Resize(Rectangle windowRectangle)
        {
            // Float division: a 1280x720 window gives about 1.78, and the setter rebuilds the
            // matrices if the ratio changed.
            AspectRatio = (float)windowRectangle.Width / windowRectangle.Height;
            Viewport = windowRectangle;
            base.Resize(windowRectangle);
        }

        public override void Update(GameTime gameTime)
        {
            // A locked camera keeps its position, but its matrices are still rebuilt every frame.
            if (!Locked)
            {
                UpdateCamera(gameTime);
            }

            ComputeMatrix();

            // The net effect is that Moving ends each update equal to Moved.
            if (Moved)
            {
                if (!Moving)
                {
                    Moving = true;
                }
            }
            else if (Moving)
            {
                Moving = false;
            }
            
            base.Update(gameTime);
        }

        protected abstract void UpdateCamera(GameTime gameTime);
        protected abstract void ComputeMatrix();

        public override void Reset()
        {
            // Only logs a warning; no state is reset.
            Logger.Warn("Not Implemented");
        }
    }
}
