/*
 * Wraps a loaded shader and pushes camera and texture state into its named parameters. Each setter
 * keeps the value in a private field and writes it to the shader parameter of a fixed name. It
 * skips the write when the shader has no such parameter, so one wrapper serves shaders that
 * declare only some of them. UpdateFromCamera copies the camera's matrices, position, viewport
 * size and zoom through those setters in one call, so the shader sees the current camera once it
 * is called.
 */
using game.camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
    public class BaseEffect : Effect
    {
        private string _name;

        private Matrix _worldMatrix;
        private Matrix _viewMatrix;
        private Matrix _projectionMatrix;
        private Vector2 _cameraPosition;
        private float _viewportWidth;
        private float _viewportHeight;
        private float _zoom;
        private Texture2D _texture;

        /// <summary>
        /// The name is either the shader's asset name or a fixed subclass name; the loaded Effect
        /// is handed to the base Effect constructor.
        /// </summary>
        protected internal BaseEffect(string name, Effect effect) : base(effect)
        {
            _name = name;
        }

        /// <summary>
        /// Uses the camera returned by Camera.Get(); call the overload below to feed the shader
        /// from a different camera.
        /// </summary>
        public void UpdateFromCamera()
        {
            UpdateFromCamera(Camera.Get());
        }

        public void UpdateFromCamera(Camera camera)
        {
            WorldMatrix = camera.WorldMatrix;
            ViewMatrix = camera.ViewMatrix;
            ProjectionMatrix = camera.ProjectionMatrix;
            // Only the camera's X and Y are sent, and the viewport's integer width and height are
            // converted to float for the two viewport parameters.
            CameraPosition = new Vector2(camera.X, camera.Y);
            ViewportWidth = camera.Viewport.Width;
            ViewportHeight = camera.Viewport.Height;
            Zoom = camera.Zoom;
        }

        public Matrix WorldMatrix
        {
            set
            {
                _worldMatrix = value;
                // The indexer yields null for a parameter the shader doesn't declare, so such
                // shaders are skipped here instead of failing.
                if (Parameters["World"] != null)
                {
                    Parameters["World"].SetValue(value);
                }
            }
        }

        public Matrix ViewMatrix
        {
            set
            {
                _viewMatrix = value;
                if (Parameters["View"] != null)
                {
                    Parameters["View"].SetValue(value);
                }
            }
        }

        public Matrix ProjectionMatrix
        {
            set
            {
                _projectionMatrix = value;
                if (Parameters["Projection"] != null)
                {
                    Parameters["Projection"].SetValue(value);
                }
            }
        }

        public Vector2 CameraPosition
        {
            set
            {
                _cameraPosition = value;
                if (Parameters["CameraPosition"] != null)
                {
                    Parameters["CameraPosition"].SetValue(value);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters here, viewport width and height also have getters that return
        /// the last value set.
        /// </summary>
        public float ViewportWidth
        {
            get => _viewportWidth;
            set
            {
                _viewportWidth = value;
                if (Parameters["ViewportWidth"] != null)
                {
                    Parameters["ViewportWidth"].SetValue(value);
                }
            }
        }

        public float ViewportHeight
        {
            get => _viewportHeight;
            set
            {
                _viewportHeight = value;
                if (Parameters["ViewportHeight"] != null)
                {
                    Parameters["ViewportHeight"].SetValue(value);
                }
            }
        }

        public float Zoom
        {
            set
            {
                _zoom = value;
                if (Parameters["Zoom"] != null)
                {
                    Parameters["Zoom"].SetValue(value);
                }
            }
        }

        public Texture2D Texture
        {
            set
            {
                _texture = value;
                // The texture goes to the shader parameter named ModelTexture, not Texture.
                if (Parameters["ModelTexture"] != null)
                {
                    Parameters["ModelTexture"].SetValue(value);
                }
            }
        }
    }
}
