/*
 * Collects debug geometry and text during a frame and draws the geometry over the screen in one
 * pass. Callers add shapes in world units through the Draw* and VisualDebug* methods, which all
 * reduce to DrawLine and DrawTriangleSolid. Update copies the camera's view and projection into
 * the effect, and Draw submits everything to the back buffer when DrawDebug is on. Draw always
 * empties the vertex lists and returns the pooled texts afterwards, so shapes must be added again
 * every frame.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.batch;
using game.camera;
using game.common;
using game.level;
using game.logger;
using game.pool;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace game.component
{
    public class VisualDebugComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VisualDebugComponent));

        private static readonly Lazy<VisualDebugComponent> Lazy =
            new(() => new VisualDebugComponent());

        public static VisualDebugComponent Instance =>Lazy.Value;

        /// <summary>
        /// Serves both as the number of circle segments and as the tile size in world units: tile
        /// (x, y) spans x*32 to (x+1)*32.
        /// </summary>
        private const int CirclePrecision = 32;

        private readonly Color _drawLevelLinesColor = new Color(0, 0, 0, 0.5f);

        private PoolQ<DebugText> _debugTextPool;
        private List<DebugText> _debugTexts;
        /// <summary>
        /// True while Draw submits geometry; the add methods return early then, so nothing is
        /// queued into lists that are about to be cleared.
        /// </summary>
        private bool _drawingFlag;
        private BasicEffect _effect;
        private List<VertexPositionColor> _lineVertices;

        private List<VertexPositionColor> _triangleVertices;
        private bool _drawDebug;

        private VisualDebugComponent() {
        }

        public override void Initialize() {
            _effect = new BasicEffect(GraphicsDevice) {
                VertexColorEnabled = true
            };
            _lineVertices = [];
            _triangleVertices = [];

            // The second callback blanks a text's color, position and string.
            PoolObjectBuilderImpl<DebugText> builder = new(() => new DebugText(), text => {
                text.Color = Color.Transparent;
                text.Position = Vector2.Zero;
                text.Text = "";
                return text;
            });

            _debugTextPool = PoolManager.Instance.GetPoolQ("DebugText", builder);
            _debugTexts = [];

            base.Initialize();
        }

        protected override void LoadContent() {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime) {
            Camera camera = Camera.Get();
            // View and projection are refreshed every update so debug shapes follow the camera.
            _effect.View = camera.ViewMatrix;
            _effect.Projection = camera.ProjectionMatrix;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            if (DrawDebug) {
                // DRAW LEVEL LINES
                int gridHeight = TileLayerComponent.Instance.Height;
                int gridWidth = TileLayerComponent.Instance.Width;
                // Example: a 3 by 2 grid gives 4 vertical lines at x 0, 32, 64 and 96 running from
                // y 0 to 64, and 3 horizontal lines from x 0 to 96. They are queued before the
                // flag is set, so they are drawn this same frame.
                if (gridHeight > 0 && gridWidth > 0) {
                    int virtualWidth = gridWidth * CirclePrecision;
                    int virtualHeight = gridHeight * CirclePrecision;
                    for (int x = 0; x <= gridWidth; x++) {
                        int xExtract = x * CirclePrecision;
                        DrawLine(xExtract, 0, xExtract, virtualHeight, _drawLevelLinesColor);
                    }

                    for (int y = 0; y <= gridHeight; y++) {
                        int yExtract = y * CirclePrecision;
                        DrawLine(0, yExtract, virtualWidth, yExtract, _drawLevelLinesColor);
                    }
                }

                // Set before any submission so nothing added during base.Draw lands in the lists.
                _drawingFlag = true;
                // null selects the back buffer, so the overlay goes to the screen, not to the tile
                // layer's render target.
                GraphicsDevice.SetRenderTargets(null);
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                _effect.CurrentTechnique.Passes[0].Apply();
                if (_triangleVertices.Count > 0) {
                    // Triangles are submitted first, then lines; primitive counts are the vertex
                    // counts divided by 3 and by 2.
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _triangleVertices.ToArray(), 0,
                        _triangleVertices.Count / 3);
                }

                if (_lineVertices.Count > 0) {
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _lineVertices.ToArray(), 0,
                        _lineVertices.Count / 2);
                }

                base.Draw(gameTime);
                _drawingFlag = false;
            }

            // Runs even when debug drawing is off, so shapes queued while it is disabled never
            // pile up.
            Clear();
        }

        /// <summary>
        /// Each DebugText goes back to the pool before the list is cleared.
        /// </summary>
        private void Clear() {
            _lineVertices.Clear();
            _triangleVertices.Clear();
            for (int i = 0; i < _debugTexts.Count; i++) {
                _debugTextPool.GiveBack(_debugTexts[i]);
            }

            _debugTexts.Clear();
        }

        public override void Reset() {
            Logger.Info("- Resetting component : {0}", GetType().FullName);
            Clear();
            Logger.Info("- Resetted component : {0}", GetType().FullName);
        }

        /// <summary>
        /// Draws a 2 by 2 unit square centered on the point.
        /// </summary>
        public void DrawPoint(float xA, float yA, Color color) {
            if (_drawingFlag) {
                return;
            }

            float boldness = 1f;
            DrawRectSolid(xA - boldness, yA - boldness, xA + boldness, yA + boldness, color);
        }

        public void DrawLine(float xA, float yA, float xB, float yB, Color color) {
            if (_drawingFlag) {
                return;
            }

            _lineVertices.Add(new VertexPositionColor(new Vector3(xA, yA, 1), color));
            _lineVertices.Add(new VertexPositionColor(new Vector3(xB, yB, 1), color));
        }

        public void DrawLines(Color color, params float[] coords) {
            // Coordinates are x, y pairs forming a polyline, so n pairs give n−1 segments.
            // Example: 8 values give 3 segments, and with 7 values the last value is ignored.
            int len = coords.Length / 2 - 1;
            for (int i = 0; i < len; i++) {
                DrawLine(coords[i * 2], coords[i * 2 + 1], coords[i * 2 + 2], coords[i * 2 + 3], color);
            }
        }

        public void DrawRectOutline(float xA, float yA, float xB, float yB, Color color) {
            DrawLine(xA, yA, xA, yB, color);
            DrawLine(xA, yB, xB, yB, color);
            DrawLine(xB, yB, xB, yA, color);
            DrawLine(xB, yA, xA, yA, color);
        }

        public void DrawRectSolid(float xA, float yA, float xB, float yB, Color color) {
            // The two triangles share the diagonal from (xA, yB) to (xB, yA).
            DrawTriangleSolid(xA, yA, xA, yB, xB, yA, color);
            DrawTriangleSolid(xB, yB, xB, yA, xA, yB, color);
        }

        public void DrawTileSolid(int x, int y, Color color) {
            // Tile coordinates are scaled by 32, matching the level grid lines drawn in Draw.
            DrawRectSolid(x * CirclePrecision, y * CirclePrecision, (x + 1) * CirclePrecision, (y + 1) * CirclePrecision, color);
        }

        public void DrawTileOutline(int x, int y, Color color) {
            DrawRectOutline(x * CirclePrecision, y * CirclePrecision, (x + 1) * CirclePrecision, (y + 1) * CirclePrecision, color);
        }

        public void DrawTriangleOutline(float x0, float y0, float x1, float y1, float x2, float y2, Color color) {
            if (_drawingFlag) {
                return;
            }

            DrawLine(x0, y0, x1, y1, color);
            DrawLine(x1, y1, x2, y2, color);
            DrawLine(x0, y0, x2, y2, color);
        }

        public void DrawTriangleSolid(float x0, float y0, float x1, float y1, float x2, float y2, Color color) {
            if (_drawingFlag) {
                return;
            }

            _triangleVertices.Add(new VertexPositionColor(new Vector3(x0, y0, 1), color));
            _triangleVertices.Add(new VertexPositionColor(new Vector3(x1, y1, 1), color));
            _triangleVertices.Add(new VertexPositionColor(new Vector3(x2, y2, 1), color));
        }

        public void DrawCircleOutline(float xCenter, float yCenter, float xRadius, float yRadius, Color color) {
            // x and y radii are separate, so this draws an ellipse. The first pass, at angle 0,
            // lands on the start point, so the loop adds 31 real sides and the closing line adds
            // the 32nd.
            float increment = MathHelper.TwoPi / CirclePrecision;
            float xStart = (float)(Math.Cos(0) * xRadius) + xCenter;
            float yStart = (float)(Math.Sin(0) * yRadius) + yCenter;
            float xLast = xStart;
            float yLast = yStart;

            // Draw equal lines
            for (int i = 0; i < CirclePrecision; i++) {
                float angle = i * increment;
                float xx = (float)(Math.Cos(angle) * xRadius) + xCenter;
                float yy = (float)(Math.Sin(angle) * yRadius) + yCenter;
                DrawLine(xLast, yLast, xx, yy, color);
                xLast = xx;
                yLast = yy;
            }

            // Make sure end vertex is at right spot
            DrawLine(xLast, yLast, xStart, yStart, color);
        }

        public void DrawCircleSolid(float xCenter, float yCenter, float xRadius, float yRadius, Color color) {
            float increment = MathHelper.TwoPi / CirclePrecision;
            float xStart = (float)(Math.Cos(0) * xRadius) + xCenter;
            float yStart = (float)(Math.Sin(0) * yRadius) + yCenter;
            float xLast = xStart;
            float yLast = yStart;

            // Draw equal triangles
            for (int i = CirclePrecision; i > 0; i--) {
                float angle = i * increment;
                float xx = (float)(Math.Cos(angle) * xRadius) + xCenter;
                float yy = (float)(Math.Sin(angle) * yRadius) + yCenter;
                DrawTriangleSolid(xCenter, yCenter, xLast, yLast, xx, yy, color);
                xLast = xx;
                yLast = yy;
            }

            // Make sure end vertex is at right spot
            DrawTriangleSolid(xCenter, yCenter, xLast, yLast, xStart, yStart, color);
        }

        public void VisualDebugCircleZone(CircleZone zone, int offsetX, int offsetY, bool outline, Color color) {
            if (outline) {
                // The zone's Width and Height are used as the two radii.
                DrawCircleOutline(zone.CenterX + offsetX, zone.CenterY + offsetY, zone.Width, zone.Height, color);
            }
            else {
                DrawCircleSolid(zone.CenterX + offsetX, zone.CenterY + offsetY, zone.Width, zone.Height, color);
            }
        }

        public void VisualDebugSquareZone(SquareZone zone, int offsetX, int offsetY, bool outline, Color color) {
            if (outline) {
                // Corners are passed as (Left, Bottom) and (Right, Top).
                DrawRectOutline(zone.Left + offsetX, zone.Bottom + offsetY, zone.Right + offsetX, zone.Top + offsetY,
                    color);
            }
            else {
                DrawRectSolid(zone.Left + offsetX, zone.Bottom + offsetY, zone.Right + offsetX, zone.Top + offsetY, color);
            }
        }

        public void VisualDebugTileZone(TileZone zone, int offsetX, int offsetY, bool outline, Color color) {
            if (outline) {
                DrawRectOutline(zone.Left + offsetX, zone.Bottom + offsetY, zone.Right + offsetX, zone.Top + offsetY, color);
            }
            else {
                DrawRectSolid(zone.Left + offsetX, zone.Bottom + offsetY, zone.Right + offsetX, zone.Top + offsetY, color);
            }
        }

        public void VisualDebugTriangleZone(TriangleZone zone, int offsetX, int offsetY, bool outline, Color color) {
            if (outline) {
                // Six points give five segments, 0–1, 1–0, 0–2, 2–1 and 1–2, which cover all three
                // edges and draw two of them twice.
                DrawLines(color, zone.X0 + offsetX, zone.Y0 + offsetY, zone.X1 + offsetX, zone.Y1 + offsetY, zone.X0 + offsetX,
                    zone.Y0 + offsetY, zone.X2 + offsetX, zone.Y2 + offsetY, zone.X1 + offsetX, zone.Y1 + offsetY, zone.X2 + offsetX,
                    zone.Y2 + offsetY);
            }
            else {
                DrawTriangleSolid(zone.X0 + offsetX, zone.Y0 + offsetY, zone.X1 + offsetX, zone.Y1 + offsetY, zone.X2 + offsetX, zone.Y2 + offsetY,
                    color);
            }
        }

        public void VisualDebugZones(Zones zones, int offsetX, int offsetY, bool outline, Color color) {
            try {
                for (int i = 0; i < zones.Count; i++) {
                    Zone zone = zones[i];
                    Color tmpColor = color;
                    // Known zone types replace the caller's color with a fixed color at 0.3 alpha;
                    // any other type keeps the caller's color.
                    if (zone.ZoneType == ZoneType.NONE) {
                        tmpColor = new Color(Color.Green, 0.3f);
                    }
                    else if (zone.ZoneType == ZoneType.HIT) {
                        tmpColor = new Color(Color.Red, 0.3f);
                    }
                    else if (zone.ZoneType == ZoneType.DEFENSE) {
                        tmpColor = new Color(Color.Blue, 0.3f);
                    }

                    // The inner catch keeps one failing zone from stopping the rest, and the outer
                    // one covers access to the collection itself. Zones of any other shape are
                    // skipped.
                    try {
                        if (zone is CircleZone circleZone) {
                            VisualDebugCircleZone(circleZone, offsetX, offsetY, outline, tmpColor);
                        }
                        else if (zone is SquareZone squareZone) {
                            VisualDebugSquareZone(squareZone, offsetX, offsetY, outline, tmpColor);
                        }
                        else if (zone is TileZone tileZone) {
                            VisualDebugTileZone(tileZone, offsetX, offsetY, outline, tmpColor);
                        }
                        else if (zone is TriangleZone triangleZone) {
                            VisualDebugTriangleZone(triangleZone, offsetX, offsetY, outline, tmpColor);
                        }
                    }
                    catch (Exception e) {
                        Logger.Warn(e, "Error while drawing zone");
                    }
                }
            }
            catch (Exception e) {
                Logger.Warn(e, "Error while drawing zone");
            }
        }

        public void DrawText(float x, float y, string text) {
            DrawText(x, y, text, Color.White, true, true, true);
        }

        public void DrawText(float x, float y, string text, Color color, bool centerX, bool centerY, bool singleLine) {
            // Texts come from the pool and go back to it in Clear at the end of the next Draw.
            DebugText debugText = _debugTextPool.Get();
            debugText.Text = text;
            debugText.Position.X = x;
            debugText.Position.Y = y;
            debugText.Color = color;
            _debugTexts.Add(debugText);
        }

        public bool DrawDebug {
            // True only when both this component's flag and the global Game.Debug are true.
            get => _drawDebug && global::game.Game.Debug;
            set => _drawDebug = value;
        }

        /// <summary>
        /// Plain holder recycled through the pool; Position is a field, so its X and Y can be set
        /// in place.
        /// </summary>
        internal class DebugText
        {
            public Color Color;
            public Vector2 Position;
            public string Text;
        }
    }
}
