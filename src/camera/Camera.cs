/*
 * Follows a tracked actor with a 2D orthographic camera, using a critically damped spring on X, Y
 * and zoom, and keeps the visible frame inside the level boundaries. Each update steps the spring
 * by GameTimer's elapsed milliseconds, clamps the position, and rebuilds the visible frame and a
 * wider culling frame. It also flags when the frame moves onto another 32-unit tile. Zoom changes
 * set a target that the spring reaches; forced ones apply at once and request a recentring, which
 * runs on the next update. Get returns the most recently constructed instance.
 */
using System;
using Microsoft.Xna.Framework;

using game.manager;
using game.actor;
using game.logger;
using game.timer;
using game.util;
using game.interaction.behaviour;

namespace game.camera
{
    public class Camera : ACamera
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Camera));

        public static readonly float DefaultCameraOffset = 32f;
        public static readonly float DefaultCameraSpeed = 400f;
        public static readonly float DefaultCameraSpeedZoomFactor = 0.333333343f;
        /// <summary>
        /// Set by every constructor call, so Get returns the latest camera.
        /// </summary>
        private static Camera _instance = null;
        
        public static readonly float ZoomMin = 0.1f;
        public static readonly float ZoomMax = 10.0f;

        /// <summary>
        /// X and Y are the frame's lower-left world corner; Z is the current zoom.
        /// </summary>
        private Vector3 _cameraPosition = Vector3.Zero;

        private RectangleInvF _boundaries;
        private float _baseZoom = 1f;
        /// <summary>
        /// World units added on each side of the frame to form the culling frame.
        /// </summary>
        private readonly int _cullingExtraSize = 64;

        private RectangleInvF _frame;
        private bool _changedTile;

        private RectangleInvF _cullingFrame;

        private Actor _trackedSprite;

        /// <summary>
        /// Same layout as the camera position: X and Y for the frame corner, Z for the target zoom.
        /// </summary>
        private Vector3 _targetPosition = Vector3.Zero;
        private Vector3 _actorPosition = Vector3.Zero;
        private Vector3 _displacement = Vector3.Zero;
        private Vector3 _springAccel = Vector3.Zero;
        private Vector3 _cameraVelocity = Vector3.Zero;

        private float _springConstant;
        private float _dampConstant;
        private float _springConstantZoom;
        private float _dampConstantZoom;

        private bool _frozenV;
        private bool _frozenH;

        private float _offset;

        private Rectangle _previousTilePositions = Rectangle.Empty;
        private float _zoomFactor = 1f;
        private bool _requestedCentering;
        private RectangleInvF _securedBoundaries;

        public static Camera Get()
        {
            return _instance;
        }

        public Camera() : base()
        {
            _frame = new RectangleInvF();
            _cullingFrame = new RectangleInvF();
            // A very large square centred on the origin, so the camera is effectively unbounded
            // until SetBoundaries is called.
            _boundaries = new RectangleInvF(2.0f * -0.5f * 1.07374182E+09f, 2.0f * -0.5f * 1.07374182E+09f, 2.0f * 1.07374182E+09f, 2.0f * 1.07374182E+09f);
            _securedBoundaries = _boundaries;
            
            Init();
            _instance = this;
        }
        
        public void Init()
        {
            _frozenH = false;
            _frozenV = false;
            _changedTile = false;
            _previousTilePositions = Rectangle.Empty;
            KeepInBoundaries();
            CalculateFrames();
            // Only requests centring; it happens on the first update that has a tracked actor.
            CenterOnSprite();
            ResetToDefaultSettings();
        }

        public void ResetToDefaultSettings()
        {
            SetSpringConstant(DefaultCameraSpeed);
            _offset = DefaultCameraOffset;
        }

        protected override void ComputeMatrix()
        {
            // Y grows upward, from Y at the bottom to Y plus frame height at the top. An 800-pixel
            // viewport at zoom 2 spans 400 world units.
            ProjectionMatrix = Matrix.CreateOrthographicOffCenter(X, X + _frame.Width, Y, Y + _frame.Height, 0f,
                100000f);
            ViewMatrix = Matrix.CreateLookAt(Vector3.UnitZ,
                -Vector3.UnitZ, Vector3.UnitY);
        }
        
        protected override void UpdateCamera(GameTime gameTime)
        {
            int num = GameTimer.ElapsedMilliseconds;
            
            Update(num);
            
            // Tiles are 32 units, so an X of 100 falls in tile 3. Width and height are compared
            // too, so a zoom that changes the tile count also counts as a change.
            var currentTiles = new Rectangle((int) (X / 32), (int) (Y / 32), (int) (_frame.Width / 32),
                (int) (_frame.Height / 32));
            _changedTile = _previousTilePositions.X != currentTiles.X || _previousTilePositions.Y != currentTiles.Y
                                                                      || _previousTilePositions.Width !=
                                                                      currentTiles.Width ||
                                                                      _previousTilePositions.Height !=
                                                                      currentTiles.Height;

            _previousTilePositions = currentTiles;
        }

        private void Update(int elapsedMilliseconds)
        {
            // A pending centring replaces the normal step, since CenterOnSpriteImpl runs the
            // spring itself.
            if (_requestedCentering)
            {
                CenterOnSpriteImpl();
            }
            else
            {
                // With both axes frozen the whole step is skipped, including zoom and clamping.
                if (!_frozenV || !_frozenH)
                {
                    if (_trackedSprite != null)
                    {
                        // Zoom is stepped first because the X,Y target depends on Zoom.
                        _displacement.Z = _targetPosition.Z - _cameraPosition.Z;
                        if (_displacement.Z != 0f)
                        {
                            // Velocity is updated before position, both scaled by elapsed
                            // milliseconds. At the default speed the zoom stiffness is about
                            // 1.33e-5 and the damping about 0.0073.
                            _springAccel.Z = _displacement.Z * _springConstantZoom - _cameraVelocity.Z * _dampConstantZoom;
                            _cameraVelocity.Z += _springAccel.Z * elapsedMilliseconds;
                            _cameraPosition.Z += _cameraVelocity.Z * elapsedMilliseconds;
                            ComputeTargetPosition();

                            // This check uses the displacement from before the step. While
                            // zooming, X and Y snap to the target so the actor stays centred; once
                            // within 0.001 of the target zoom, Z snaps too.
                            if (Math.Abs(_displacement.Z) > 0.001f)
                            {
                                _cameraPosition.X = _targetPosition.X;
                                _cameraPosition.Y = _targetPosition.Y;
                            }
                            else if (_displacement.Z != 0f)
                            {
                                _cameraPosition.X = _targetPosition.X;
                                _cameraPosition.Y = _targetPosition.Y;
                                _cameraPosition.Z = _targetPosition.Z;
                            }
                        }
                        else
                        {
                            ComputeTargetPosition();
                        }

                        _displacement.X = _targetPosition.X - _cameraPosition.X;
                        
                        if (_displacement.X != 0.0 && !_frozenH)
                        {
                            // When MathUtils.IsAbsBetween accepts the displacement against 0.1, X
                            // snaps to the target; otherwise it takes a spring step. At speed 400
                            // the stiffness is 4e-5 and the damping about 0.0126.
                            if (MathUtils.IsAbsBetween(_displacement.X, 0.1f, true))
                            {
                                _cameraPosition.X = _targetPosition.X;
                            }
                            else
                            {
                                _springAccel.X = _displacement.X * _springConstant - _cameraVelocity.X * _dampConstant;
                                _cameraVelocity.X += _springAccel.X * elapsedMilliseconds;
                                _cameraPosition.X += _cameraVelocity.X * elapsedMilliseconds;
                            }
                        }

                        _displacement.Y = _targetPosition.Y - _cameraPosition.Y;
                        
                        if (_displacement.Y != 0.0 && !_frozenV)
                        {
                            if (MathUtils.IsAbsBetween(_displacement.Y, 0.1f, true))
                            {
                                _cameraPosition.Y = _targetPosition.Y;
                            }
                            else
                            {
                                _springAccel.Y = _displacement.Y * _springConstant - _cameraVelocity.Y * _dampConstant;
                                _cameraVelocity.Y += _springAccel.Y * elapsedMilliseconds;
                                _cameraPosition.Y += _cameraVelocity.Y * elapsedMilliseconds;
                            }
                        }
                    }

                    // Clamping and reframing run even without a tracked actor, so boundary and
                    // zoom changes still take effect.
                    KeepInBoundaries();
                    CalculateFrames();
                }
            }
        }

        /// <summary>
        /// Callers in this class check _trackedSprite for null first; the else branch reads it
        /// without a check.
        /// </summary>
        public void ComputeTargetPosition()
        {
            if (_trackedSprite is Being && _trackedSprite.Zones.Count > 0)
            {
                Being being = (Being) _trackedSprite;
                // Looks ahead in the facing direction, scaled by walk speed: at NORMAL speed with
                // offset 32 and XOrientation 1, the target is 32 units ahead. Y also sits 16 units
                // higher than the first zone's centre.
                float delta = being.WalkSpeed / SpeedType.NORMAL.WalkSpeed * _offset;
                _actorPosition.X = being.Zones[0].CenterX + being.XOrientation * delta;
                _actorPosition.Y = being.Zones[0].CenterY + 16 + being.YOrientation * delta;
            }
            else
            {
                _actorPosition.X = _trackedSprite.CenterX;
                _actorPosition.Y = _trackedSprite.CenterY;
            }

            // Subtracting half the visible world size centres the actor: an 800-wide viewport at
            // zoom 2 moves X back by 200.
            _targetPosition.X = _actorPosition.X - Viewport.Width / Zoom / 2f;
            _targetPosition.Y = _actorPosition.Y - Viewport.Height / Zoom / 2f;
        }

        private void ComputeZoom(bool force)
        {
            // Clamped to the range ZoomMin to ZoomMax: a base of 2 times a factor of 10 gives 20,
            // which is cut to 10.
            float targetZoom = _baseZoom * _zoomFactor;
            if (targetZoom < ZoomMin)
            {
                targetZoom = ZoomMin;
            }
            else if (targetZoom > ZoomMax)
            {
                targetZoom = ZoomMax;
            }

            _targetPosition.Z = targetZoom;
            Logger.Trace("Zooming  to {0}", targetZoom);
            
            // A forced zoom applies Z now, so the frame and secured boundaries, which depend on
            // it, are recomputed here, and the actor is recentred on the next update.
            if (force)
            {
                _requestedCentering = true;
                _cameraPosition.Z = targetZoom;
                CalculateFrames();                
                ComputeSecuredBoundaries();
                Logger.Trace("Zoomed to {0}", Zoom);
            }
        }

        public void CenterOnSprite()
        {
            _requestedCentering = true;
        }

        private void CenterOnSpriteImpl()
        {
            // Cleared first so the nested Update calls below take the normal spring branch instead
            // of coming back here.
            _requestedCentering = false;

            if (_trackedSprite != null)
            {
                ComputeTargetPosition();
                _cameraPosition.X = _targetPosition.X;
                _cameraPosition.Y = _targetPosition.Y;
                KeepInBoundaries();
                CalculateFrames();

                // 100 steps of 20 ms, two seconds of simulated motion, let the spring settle
                // before the next frame is drawn.
                for (var i = 0; i < 100; i++)
                {
                    Update(20);
                }
            }
        }

        private void KeepInBoundaries()
        {
            // Uses the current frame size, so CalculateFrames must follow. Bottom is the lower Y
            // limit and Top the upper. Assigning X or Y through the properties re-runs this clamp,
            // which then finds the value inside.
            if (X < _securedBoundaries.Left)
                X = _securedBoundaries.Left;
            else if (X + _frame.Width > _securedBoundaries.Right)
                X = _securedBoundaries.Right - _frame.Width;
            
            if (Y < _securedBoundaries.Bottom)
                Y = _securedBoundaries.Bottom;
            else if (Y + _frame.Height > _securedBoundaries.Top)
                Y = _securedBoundaries.Top - _frame.Height;
        }

        public override void Resize(Rectangle windowRectangle)
        {
            // Replaces ACamera.Resize rather than extending it, so AspectRatio and the Resized
            // event are not touched here. Viewport is set first because the BaseZoom setter below
            // rebuilds the frame from it.
            Viewport = new Rectangle(0, 0, windowRectangle.Width, windowRectangle.Height);

            BaseZoom = DisplayManager.Instance.Scale;
            // Emptied so the next UpdateCamera reports a tile change.
            _previousTilePositions = Rectangle.Empty;
            ComputeSecuredBoundaries();
            KeepInBoundaries();
            CalculateFrames();
            CenterOnSprite();
        }

        private void CalculateFrames()
        {
            // The frame is the viewport divided by zoom: 800x600 at zoom 2 gives 400x300. The
            // culling frame is then 528x428, starting 64 units left of and below the frame.
            _frame = new RectangleInvF(_cameraPosition.X, _cameraPosition.Y, Viewport.Width / Zoom,
                Viewport.Height / Zoom);
            _cullingFrame = new RectangleInvF(_frame.Left - _cullingExtraSize,
                _frame.Bottom - _cullingExtraSize,
                _frame.Width + 2 * _cullingExtraSize,
                _frame.Height + 2 * _cullingExtraSize);
        }

        public void ComputeSecuredBoundaries()
        {
            _securedBoundaries = new RectangleInvF(_boundaries.X, _boundaries.Y, _boundaries.Width, _boundaries.Height);

            // When the level is narrower than the view, the bounds widen to the frame and centre
            // on the level. Boundaries at X 0 and width 600, with a frame width of 800, become X
            // -100 and width 800, so the camera can only sit at -100.
            if (_securedBoundaries.Width < _frame.Width)
            {
                _securedBoundaries.X = _boundaries.Left - (_frame.Width - _boundaries.Width)/2f;
                _securedBoundaries.Width = _frame.Width;
            }

            if (_securedBoundaries.Height < _frame.Height)
            {
                _securedBoundaries.Y = _boundaries.Bottom - (_frame.Height - _boundaries.Height)/2f;
                _securedBoundaries.Height = _frame.Height;
            }
        }

        public float X
        {
            get => _cameraPosition.X;
            set
            {
                if (_cameraPosition.X == value) return;
                _cameraPosition.X = value;
                KeepInBoundaries();
                CalculateFrames();
            }
        }

        public float Y
        {
            get => _cameraPosition.Y;
            set
            {
                if (_cameraPosition.Y == value) return;
                _cameraPosition.Y = value;
                
                KeepInBoundaries();
                CalculateFrames();
            }
        }

        public void SetBoundaries(float x, float y, float width, float height)
        {
            _boundaries = new RectangleInvF(x, y, width, height);
            ComputeSecuredBoundaries();
        }

        public void SetBoundaries(Rectangle boundaries)
        {
            SetBoundaries(boundaries.X, boundaries.Y, boundaries.Width,  boundaries.Height);
        }

        public RectangleInvF Frame
        {
            get => _frame;
        }

        public RectangleInvF CullingFrame
        {
            get => _cullingFrame;
        }

        public Actor TrackedSprite {
            get => _trackedSprite;
            set => _trackedSprite = value;
        }

        public void SetSpringConstant(float value)
        {
            // Setting damping to twice the square root of stiffness makes the spring critically
            // damped. Zoom uses a third of the stiffness.
            _springConstant = value * 1E-07f;
            _dampConstant = (float) (2.0 * Math.Sqrt(_springConstant));
            value *= DefaultCameraSpeedZoomFactor;
            _springConstantZoom = value * 1E-07f;
            _dampConstantZoom = (float) (2.0 * Math.Sqrt(_springConstantZoom));
        }
        
        public void SetFrozen(bool frozenV, bool frozenH)
        {
            _frozenV = frozenV;
            _frozenH = frozenH;
        }
        
        public float BaseZoom
        {
            set
            {
                _baseZoom = value;
                ComputeZoom(true);
            }
        }

        public float ZoomFactor
        {
            // Not forced: only the target zoom changes, and the spring animates toward it.
            set { ForceZoomFactor(value, false); }
        }

        public void ForceZoomFactor(float zoomFactor, bool force)
        {
            _zoomFactor = zoomFactor;
            ComputeZoom(force);
        }

        public float Zoom
        {
            // The current zoom, which lags the target while animating.
            get => _cameraPosition.Z;
        }

        public float Offset
        {
            set => _offset = value;
        }

        public bool ChangedTile
        {
            get => _changedTile;
        }
    }
}
