/*
 * Gives a being a directional field of view made of tile rectangles and periodically checks
 * whether the hero stands inside it. SetFieldOfVision turns a profile of column heights into a
 * spot zone set (the nearer columns) and a warn zone set for every orientation at once. Update
 * swaps in the set for the current facing and re-anchors it when the being turns, changes tile or
 * a change is forced. Every PollingTime milliseconds it also calls CheckNow, which tests the spot
 * zones before the warn zones and needs a clear line to the hero. CheckNow latches SpottedBeing
 * and the zone flags until Reset or SetSpottedBeing replaces them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using game.actor;
using game.component;
using game.interactive;
using game.logger;
using game.sprite;
using game.util;
using game.zone;

namespace game.interaction.behaviour
{
    public class Watch 
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Watch));

        /// <summary>
        /// Per-column half-widths in tiles, indexed by distance ahead. A height h makes a column
        /// 2h+1 tiles wide, so {0,1,2,...} forms a cone that widens by one tile on each side per
        /// step.
        /// </summary>
        private static int[] _visionFieldNormal = { 0, 1, 2, 3, 4, 5};
        private static int[] _visionFieldSmall = { 0, 1, 1, 2, 2, 3 };
        private static int[] _visionFieldLarge = { 0, 1, 2, 3, 4, 5, 6 };
        
        /// <summary>
        /// Number of leading columns of the matching field that become spot zones; the rest become
        /// warn zones. For the normal field, heights 0,1,2 are spot and 3,4,5 are warn.
        /// </summary>
        private static int _visionSpotAreaNormal = 3;
        private static int _visionSpotAreaSmall = 2;
        private static int _visionSpotAreaLarge = 4;

        /// <summary>
        /// Milliseconds between hero checks; it is static, so one value is shared by every Watch.
        /// </summary>
        public static int PollingTime = 200;

        private readonly Being _parentBeing;
        /// <summary>
        /// Set to true by CheckNow and cleared only by Reset or SetSpottedBeing.
        /// </summary>
        private bool _isInDetectZone;
        private bool _isInWarnZone;
        private Being _spottedBeing;
        private Hero _hero;

        /// <summary>
        /// One precomputed zone set per orientation, filled by SetFieldOfVision, so turning only
        /// swaps references instead of rebuilding the geometry.
        /// </summary>
        private readonly Dictionary<OrientationType, Zones> _orientedSpotZones;
        private readonly Dictionary<OrientationType, Zones> _orientedWarnZones;
        private Zones _currentSpotZones;
        private Zones _currentWarnZones;

        private bool _enabled = true;
        private bool _changedOrientation;
        private bool _changedTile;
        private bool _forceChange;
        
        private OrientationType _lastOrientation;
        private int _lastX;
        private int _lastY;
        /// <summary>
        /// Milliseconds accumulated by Update since the last CheckNow.
        /// </summary>
        private long _lastWatchPollTime;

        private int _detectArea;

        private bool _forceTime;
        
        public Watch(Being parentBeing)
        {
            _parentBeing = parentBeing;

            _changedOrientation = true;
            _changedTile = true;
            _lastOrientation = _parentBeing.CurrentOrientation;
            // -1 makes the first Update see a tile change, so it anchors the zones right away.
            _lastX = -1;
            _lastY = -1;

            _spottedBeing = null;

            _orientedSpotZones = new Dictionary<OrientationType, Zones>();
            _orientedWarnZones = new Dictionary<OrientationType, Zones>();
        }

        public Watch(Being parentBeing, SightType sightType) : this(parentBeing)
        {
            SetFieldOfVision(sightType);
        }
        
        public Watch(Being parentBeing, int[] fieldOfVision, int spotArea) : this(parentBeing)
        {
            SetFieldOfVision(fieldOfVision, spotArea);
        }

        public void SetFieldOfVision(SightType sightType)
        {
            SetFieldOfVision(
                sightType == SightType.SMALL ? _visionFieldSmall :
                SightType.LARGE == sightType ? _visionFieldLarge : _visionFieldNormal,
                sightType == SightType.SMALL ? _visionSpotAreaSmall :
                SightType.LARGE == sightType ? _visionSpotAreaLarge : _visionSpotAreaNormal);
        }

        /// <summary>
        /// fieldOfVision needs at least spotArea entries or the copy below throws; entries past
        /// spotArea form the warn row.
        /// </summary>
        public void SetFieldOfVision(int[] fieldOfVision, int spotArea)
        {
            _detectArea = spotArea;

            int tileWidth = spotArea;
            int[] fov = fieldOfVision;

            int[] spotRow = new int[tileWidth];

            for (int i = 0; i < tileWidth; i++)
            {
                spotRow[i] = fov[i];
            }

            int[] warnRow = new int[fov.Length - tileWidth];
            for (int i = 0; i < warnRow.Length; i++)
            {
                warnRow[i] = fov[tileWidth + i];
            }

            // If the being has no zones yet, Zones[0] throws and both offsets stay 0; Update
            // recomputes them on the next change.
            int beingXOffset = 0;
            int beingYOffset = 0;
            try
            {
                // Offset from the being's X,Y to its first zone's centre after /32*32, which
                // rounds down to a multiple of 32 when the centre is an integer.
                beingXOffset = -(int)(_parentBeing.X - (_parentBeing.Zones[0].CenterX / 32 * 32));
                beingYOffset = -(int)(_parentBeing.Y - (_parentBeing.Zones[0].CenterY / 32 * 32));
            }
            catch (Exception)
            {
            }

            // Every orientation gets fresh zone sets, so calling this again replaces the old
            // geometry in both dictionaries.
            foreach (OrientationType orientation in OrientationType.Values)
            {
                Zones spotZones = new Zones(_parentBeing, beingXOffset, beingYOffset);
                _orientedSpotZones[orientation] = spotZones;

                Zones warnZones = new Zones(_parentBeing, beingXOffset, beingYOffset);
                _orientedWarnZones[orientation] = warnZones;

                int orientXAddition = 0;
                int orientYAddition = 0;

                // With a component of -1, the swap below plus this +1 makes column 0 span 0..1
                // instead of -1..0. It also keeps the sideways span at -h..h+1, as in the positive
                // case.
                if (orientation == OrientationType.LEFT || orientation == OrientationType.DOWN)
                {
                    orientXAddition = 1;
                    orientYAddition = 1;
                }

                Zones currentZones = spotZones;
                for (int i = 0; i < spotRow.Length + warnRow.Length; i++)
                {
                    int height;

                    // Columns switch from spot to warn once i reaches spotRow.Length, and
                    // currentZones stays on warnZones from then on.
                    if (i < spotRow.Length)
                    {
                        height = spotRow[i];
                    }
                    else
                    {
                        currentZones = warnZones;
                        height = warnRow[i - spotRow.Length];
                    }

                    // A negative height skips that column and leaves a gap in the cone.
                    if (height >= 0)
                    {
                        // Trace for GetXOrientation 1, GetYOrientation 0, i=2, h=2: x spans 2..3
                        // and y spans -2..3, a 1×5 strip two tiles ahead. For components 0 and 1
                        // the roles of x and y swap.
                        int xLeft = i * orientation.GetXOrientation() - height * orientation.GetYOrientation() +
                                    orientXAddition;
                        int xRight = (i + 1) * orientation.GetXOrientation() + (height + 1) * orientation.GetYOrientation() +
                                     orientXAddition;
                        int yLeft = i * orientation.GetYOrientation() - height * orientation.GetXOrientation() +
                                    orientYAddition;
                        int yRight = (i + 1) * orientation.GetYOrientation() + (height + 1) * orientation.GetXOrientation() +
                                     orientYAddition;

                        // Negative orientation components give reversed bounds; swapping them
                        // keeps the width and height positive.
                        if (xLeft > xRight)
                        {
                            int _ = xLeft;
                            xLeft = xRight;
                            xRight = _;
                        }

                        if (yLeft > yRight)
                        {
                            int _ = yLeft;
                            yLeft = yRight;
                            yRight = _;
                        }
                    
                        currentZones.Add(
                            new TileZone(
                                xLeft, 
                                yLeft,
                                xRight - xLeft,
                                yRight - yLeft
                            )
                        );
                    }
                }

                spotZones.UpdateCoordinates();
                warnZones.UpdateCoordinates();
            }

            // Until this runs the current zones are null and the dictionaries empty, so it must
            // run before Update or GetSpotZones; the two-argument constructors call it.
            _currentSpotZones = _orientedSpotZones[_parentBeing.CurrentOrientation];
            _currentWarnZones = _orientedWarnZones[_parentBeing.CurrentOrientation];
        }

        public void Update(int elapsedMilliseconds)
        {
            // A disabled watch neither accumulates time nor checks.
            if (!_enabled)
            {
                return;
            }

            _lastWatchPollTime += elapsedMilliseconds;

            // Compared every frame against the being; these flags only decide whether the zones
            // get re-anchored below.
            _changedOrientation = _lastOrientation != _parentBeing.CurrentOrientation;
            _changedTile = _lastX != _parentBeing.TileX || _lastY != _parentBeing.TileY;
            
            if(_changedOrientation || _changedTile || _forceChange)
            {
                _forceChange = false;
                if (_changedOrientation)
                {
                    _lastOrientation =  _parentBeing.CurrentOrientation;
                    _currentSpotZones = _orientedSpotZones[_lastOrientation];
                    _currentWarnZones = _orientedWarnZones[_lastOrientation];
                }

                if (_changedTile)
                {
                    _lastX = _parentBeing.TileX;
                    _lastY = _parentBeing.TileY;
                }

                // Same offset as in SetFieldOfVision, applied only to the set now in use; a newly
                // current orientation's set is re-anchored here when the being turns.
                int beingXOffset = -(int)(_parentBeing.X - (_parentBeing.Zones[0].CenterX / 32 * 32));
                int beingYOffset = -(int)(_parentBeing.Y - (_parentBeing.Zones[0].CenterY / 32 * 32));
                _currentSpotZones.BaseX = beingXOffset;
                _currentSpotZones.BaseY = beingYOffset;
                _currentSpotZones.UpdateCoordinates();
                _currentWarnZones.BaseX = beingXOffset;
                _currentWarnZones.BaseY = beingYOffset;
                _currentWarnZones.UpdateCoordinates();
            }

            if (Game.DrawDebug)
            {
                if (_currentSpotZones != null)
                {
                    _currentSpotZones.VisualDebug(0, 0, false, Color.Orange);
                    _currentSpotZones.VisualDebug(0, 0, true, Color.Red);
                }

                if (_currentWarnZones != null)
                {
                    _currentWarnZones.VisualDebug(0, 0, false, Color.Yellow);
                    _currentWarnZones.VisualDebug(0, 0, true, Color.Orange);
                }
            }

            // The comparison is strictly greater: with 16 ms frames the check fires on the 13th
            // frame (208 ms). The counter then restarts at 0, dropping the 8 ms excess.
            if (_forceTime || _lastWatchPollTime > PollingTime)
            {
                // The hero is looked up once and cached; a null result is retried on later polls.
                if (_hero == null) _hero = InteractivesComponent.Instance.GetHero(true);
                
                _forceTime = false;
                _lastWatchPollTime = 0;
                CheckNow();
            }
        }

        /// <summary>
        /// The warn zones are tested only when the hero does not touch the spot zones, so a hero in
        /// the spot zone with a blocked line sets nothing. Nothing here clears the flags.
        /// </summary>
        public void CheckNow()
	    {
		    // A hidden, disabled or sneaking hero is skipped entirely.
		    if (_hero != null && _hero.Visible && _hero.Enabled && !((InteractiveCharacter) _hero.InteractiveObject).Sneaking)
		    {
                if (Zones.IsZonesColliding(_currentSpotZones, 0, 0, _hero.Zones, 0, 0))
                {
                    if (InteractivesComponent.Instance.IsLineClearBetweenActors(_parentBeing, _hero, 3, true, false))
                    {
                        Logger.Debug("Foe {0} is seeing {1} in spotting zone", _parentBeing.Id, _hero.Id);
                        _spottedBeing = _hero;
                        _isInDetectZone = true;
                    }
                }
                else if (Zones.IsZonesColliding(_currentWarnZones, 0, 0, _hero.Zones, 0, 0))
                {
                    if (InteractivesComponent.Instance.IsLineClearBetweenActors(_parentBeing, _hero, 3, true, false))
                    {
                        Logger.Debug("Foe {0} is seeing {1} in warning zone", _parentBeing.Id, _hero.Id);
                        _spottedBeing = _hero;
                        _isInWarnZone = true;
                    }
                }
		    }
	    }

        /// <summary>
        /// Clears detection and forces the zones to re-anchor on the next Update, while keeping the
        /// orientation and tile tracking.
        /// </summary>
        public void Reset()
        {
            _lastWatchPollTime = 0;
            _isInDetectZone = false;
            _isInWarnZone = false;
            _spottedBeing = null;
            ForceChange();
        }

        public void ForceChange()
        {
            _forceChange = true;
        }

        public Being SpottedBeing => _spottedBeing;

        /// <summary>
        /// Sets the detection state directly, bypassing the zone and line checks; both flags are
        /// replaced, not merged.
        /// </summary>
        public void SetSpottedBeing(Being spottedBeing, bool warn, bool detect)
        {
            Logger.Debug("Foe {0} has been set a target manually : {1} ", _parentBeing, spottedBeing);
            _spottedBeing = spottedBeing;
            _isInWarnZone = warn;
            _isInDetectZone = detect;
        }

        public bool IsInDetectZone => _isInDetectZone;
        public bool IsInWarnZone => _isInWarnZone;

        /// <summary>
        /// Number of leading columns treated as spot zones.
        /// </summary>
        public int DetectArea => _detectArea;

        public bool Enabled { get => _enabled; set => _enabled = value; }

        /// <summary>
        /// Throws KeyNotFoundException if SetFieldOfVision has not run yet.
        /// </summary>
        public Zones GetSpotZones(OrientationType orientation)
        {
            return _orientedSpotZones[orientation];
        }

        public Zones GetWarnZones(OrientationType orientation)
        {
            return _orientedWarnZones[orientation];
        }
    }
}
