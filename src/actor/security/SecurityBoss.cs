/*
 * Boss that cycles through red, ground and dizzy phases over a fixed grid of floor lights, and
 * switches to attack when the hero stands on a lit cell. Update runs the phase logic. Each phase
 * has a state flag and a start flag, and the start flag runs one-time setup on the first frame of
 * that phase. Red, Attack, Ground, Dizzy and Reset set these flags. The constructor builds the
 * light grid once; during red and dizzy, UpdateLights runs every 200 ms, casts one ray per half
 * row and lights the cells past any obstruction. Persisted variables read at each red start can
 * replace the phase lengths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using game.component;
using game.fight.weapon;
using game.interaction.behaviour;
using game.light;
using game.logger;
using game.persistence;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.ui;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor.security;

public class SecurityBoss : Foe
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(SecurityBoss));
    /// <summary>
    /// Milliseconds between light updates and hero checks.
    /// </summary>
    private static readonly int _watchPolling = 200;

    /// <summary>
    /// The transition methods always set all four state flags together, so at most one is true.
    /// </summary>
    private bool _stateRed = true;
    private bool _stateAttacking;
    private bool _stateGround;
    private bool _stateDizzy;
    
    /// <summary>
    /// Milliseconds spent in the current phase; in dizzy it counts toward the next color flash
    /// instead.
    /// </summary>
    private int _timeSpent;
    /// <summary>
    /// Phase lengths in milliseconds; persisted values may replace them at each red start.
    /// </summary>
    private int TIME_RED = 7000;
    private int TIME_GROUND = 3000;
    private const int TIME_DIZZY_FLASH = 40;
    private int TIME_DIZZY = 3000;

    /// <summary>
    /// While this is positive, no light can trigger an attack; it counts down every frame and is
    /// set from outside through TimeGrace.
    /// </summary>
    private int _timeGrace;

    // at start of state
    private bool _flagStartRed = true;
    private bool _flagStartAttacking;
    private bool _flagStartGround;
    private bool _flagStartDizzy;

    /// <summary>
    /// Indexed [row, column, half]; the list holds the same lights for flat iteration.
    /// </summary>
    private readonly SecurityBossLight[,,] _securityLights;
    private readonly List<SecurityBossLight> _securityLightList;
    private readonly SquareZone _testTileZone = new(0, 0, 32, 16);
    private long _lastWatchPollTime;

    /// <summary>
    /// Tile coordinates in 32-pixel units. Lights cover columns _endX1 to _startX (5 to 56) and
    /// rows _startY to _endY (21 to 29). Rays start at _limitX (49), and _endX1, _endX2 and _endX3
    /// (5, 21, 34) are the possible far ends of a ray.
    /// </summary>
    private readonly int _startX = 55 + 1;
    private readonly int _limitX = 48 + 1;
    private readonly int _endX1 = 6-1;
    private readonly int _endX2 = 22-1;
    private readonly int _endX3 = 33+1;
    private readonly int _startY = 20+1;
    private readonly int _endY = 28+1;

    private readonly ScanBoss _scanBoss;
    private readonly TexturePack _packStill;
    private readonly TexturePack _packAttack;
    private readonly TexturePack _packGroundStart;
    private readonly TexturePack _packGroundStay;
    private readonly TexturePack _packGroundEnd;
    private readonly TexturePack _packDizzy;

    private AnimatedOrientedSprite _bloodsplat;
    private readonly TexturePack _packGroundBlood;

    private readonly List<SoundFx> _soundsCry;
    private readonly SoundFx _soundYell;
    private readonly SoundFx _soundCrash;
    private SoundFx _soundCry;

    /// <summary>
    /// The latest timer scheduled by a phase, kept so Reset can cancel it.
    /// </summary>
    private UpdatableCallback _latestRunningCallback;

    #region constructors

    public SecurityBoss(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
    {
        TimeBetweenFrame = 120;
        SpeedType = SpeedType.STOP;
        Behaviour = Behaviour.GetBehaviour(this, WalkType.STILL);

        // 9 rows by 52 columns by 2 halves makes 936 lights; all are created once, registered with
        // the light component and left off.
        _securityLights = new SecurityBossLight[
            1 + _endY - _startY, 
            1 + _startX - _endX1, 
            2];
        _securityLightList = new List<SecurityBossLight>(_securityLights.GetLength(0) * _securityLights.GetLength(1) * 2);
        for (int b = 0; b < _securityLights.GetLength(0); b++)
        {
            for (int d = 0; d < _securityLights.GetLength(1); d++)
            {
                for (int h = 0; h < 2; h++)
                {
                    // Half 1 lights are built with the up flag, which places them 16 pixels
                    // further down in Y within their tile.
                    SecurityBossLight sbl = new(this, h == 1);
                    sbl.ParentActor = this;
                    sbl.PointPositionX = _endX1 + d;
                    sbl.PointPositionY = _startY + b;
                    sbl.On = false;
                    _securityLights[b, d, h] = sbl;
                    _securityLightList.Add(sbl);
                    LightComponent.Instance.AddLight(sbl);
                }
            }
        }

        // scan
        _scanBoss = new ScanBoss(this);
        Weapon = _scanBoss;

        // pack
        _packStill = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_stand", this);
        _packAttack = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_attack", this);
        _packGroundStart = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_ground_begin", this);
        _packGroundStay = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_ground", this);
        _packGroundEnd = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_ground_finish", this);
        _packDizzy = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_dizzy", this);
        _packGroundBlood = TexturePackManager.Instance.GetTexturePackForActor("foe_security_boss_blood", this);

        // sound
        _soundsCry = new List<SoundFx>
        {
            SoundMusicComponent.Instance.GetSound("Security Boss_cry_01"),
            SoundMusicComponent.Instance.GetSound("Security Boss_cry_02"),
            SoundMusicComponent.Instance.GetSound("Security Boss_cry_03"),
            SoundMusicComponent.Instance.GetSound("Security Boss_cry_04"),
            SoundMusicComponent.Instance.GetSound("Security Boss_cry_05"),
            SoundMusicComponent.Instance.GetSound("Security Boss_cry_06")
        };
        _soundYell = SoundMusicComponent.Instance.GetSound("Security_Boss_yell");
        _soundCrash = SoundMusicComponent.Instance.GetSound("Security_Boss_crash");

        // The state flags already say red, so this call only resets the timer and stops sounds.
        Red();
    }

    #endregion

    #region blood splat

    /// <summary>
    /// Builds the blood sprite on the ground details layer, 36 pixels left of and 32 pixels above
    /// the boss. It starts hidden and paused so the ground phase can reveal it.
    /// </summary>
    public void CreateBloodSplat()
    {
        _bloodsplat = new AnimatedOrientedSprite(X - 36, Y - 32, 0, 200);
        TileLayerComponent.Instance.AddSprite(ParentLayer.GroundDetailsGrid, _bloodsplat);
        TileLayerComponent.Instance.InitTile(_bloodsplat.ParentGrid, _bloodsplat);
        TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(_bloodsplat, true);
        _bloodsplat.UpdateZOrdering();

        _bloodsplat.SetTexturePack(_packGroundBlood);
        _bloodsplat.Visible = false;
        _bloodsplat.Animate = false;
        _bloodsplat.Loop = false;
        _bloodsplat.LoopCount = 0;
        _bloodsplat.Update(0);
    }

    #endregion

    #region update

    public override void Update(int elapsedMilliseconds)
    {
        // The splat is created on the first update.
        if (_bloodsplat == null)
        {
            CreateBloodSplat();
        }
        _bloodsplat.Update(elapsedMilliseconds);

        Hero hero = InteractivesComponent.Instance.GetHero(true);
        // The grace timer counts down even while the boss is disabled or the UI is frozen.
        if (_timeGrace > 0)
        {
            _timeGrace -= elapsedMilliseconds;
        }
        
        base.Update(elapsedMilliseconds);

        // Phases advance only while the boss is enabled and the UI is not frozen.
        if (Enabled && !UiComponent.Instance.IsFrozen)
        {
            _timeSpent += elapsedMilliseconds;
            _lastWatchPollTime += elapsedMilliseconds;

            if (_stateRed)
            {
                if (_flagStartRed)
                {
                    _flagStartRed = false;

                    // start
                    SetTexturePack(_packStill);
                    Animate = true;
                    Loop = true;

                    // update lights now
                    _lastWatchPollTime = _watchPolling;

                    if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist("security_red"))
                    {
                        // int.Parse throws if the stored value is not an integer.
                        TIME_RED = int.Parse(PersistenceManager.Instance.VariablePersistenceManager.GetVarString("security_red"));
                    }
                    if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist("security_ground"))
                    {
                        TIME_GROUND = int.Parse(PersistenceManager.Instance.VariablePersistenceManager.GetVarString("security_ground"));
                    }
                    if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist("security_dizzy"))
                    {
                        TIME_DIZZY = int.Parse(PersistenceManager.Instance.VariablePersistenceManager.GetVarString("security_dizzy"));
                    }
                }

                // Red ends once its time is used up; Ground then resets the timer.
                if (_timeSpent >= TIME_RED)
                {
                    _timeSpent %= TIME_RED;

                    Ground();
                    return;
                }

                // In the last 400 ms of red the yell plays, and is not restarted while it is still
                // going. Before that, a new cry starts whenever none is playing.
                if (_timeSpent + 400 >= TIME_RED)
                {
                    // end, play sound
                    if (_soundYell == null ||
                        !SoundMusicComponent.Instance.IsSoundPlayingForSprite(_soundYell, this))
                    {
                        SoundMusicComponent.Instance.Play(_soundYell, this, null, 0);
                    }
                }
                else
                {
                    // not end, play cry
                    if (_soundCry == null ||
                        !SoundMusicComponent.Instance.IsSoundPlayingForSprite(_soundCry, this))
                    {
                        // Redraws until the pick differs from the last cry played.
                        SoundFx soundCry = _soundsCry[RandomUtil.Random(_soundsCry.Count)];
                        while (_soundCry == soundCry)
                        {
                            soundCry = _soundsCry[RandomUtil.Random(_soundsCry.Count)];
                        }
                        _soundCry = soundCry;
                        SoundMusicComponent.Instance.Play(_soundCry, this, null, 1);
                    }
                }

                // update lights, and check
                bool pollNow = _lastWatchPollTime >= _watchPolling;
                if (pollNow)
                {
                    _lastWatchPollTime %= _watchPolling;
                    UpdateLights();
                }
                if (pollNow)
                {
                    int y = hero.Zones[0].CenterY / 32;
                    int x = hero.Zones[0].CenterX / 32;

                    // Converts the hero's tile to grid indices: iX is the row and iY the column. A
                    // hero center of (800, 736) is tile (25, 23), which gives row 2 and column 20.
                    int iX = y - _startY;
                    int iY = x - _endX1;

                    for (int i = 0; i < _securityLights.GetLength(0); i++)
                    {
                        for (int j = _securityLights.GetLength(1) - 1; j >= 0; j--)
                        {
                            for (int half = 0; half < 2; half++)
                            {
                                SecurityLight securityLight = _securityLights[i, j, half];

                                // Both flags are cleared on every poll; IsAttack false gives a
                                // boss light its red color.
                                securityLight.IsAttack = false;
                                securityLight.IsSpot = false;

                                // line of sight
                                if (securityLight.On &&
                                    !hero.IsSneaking() &&
                                    _timeGrace <= 0)
                                {
                                    // Only the cell at the hero's tile is tested further; the
                                    // 32x16 test zone picks the half that holds the hero's center.
                                    if (i == iX && j == iY)
                                    {
                                        _testTileZone.UpdateCoordinates(securityLight.X, securityLight.Y);

                                        if (_testTileZone.ContainsPoint(0, 0, hero.Zones[0].CenterX, hero.Zones[0].CenterY))
                                        {
                                            Attack();
                                            TargetBeing = hero;
                                            ActorStateMachine.TriggerChange(new game.fsm.move.being.AttackChange(this));
                                            // The break leaves only the half loop; the remaining
                                            // cells are still visited and only have their flags
                                            // cleared.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (_stateAttacking)
            {
                if (_flagStartAttacking)
                {
                    _flagStartAttacking = false;
                    // Starts the boss scan weapon once on entering the attack phase; nothing in
                    // Update leaves this phase.
                    _scanBoss.OnStartUse();
                }
            }
            else if (_stateGround)
            {
                if (_flagStartGround)
                {
                    _flagStartGround = false;
                    
                    // all red
                    for (int i = 0; i < _securityLights.GetLength(0); i++)
                    {
                        for (int j = _securityLights.GetLength(1) - 1; j >= 0; j--)
                        {
                            _securityLights[i, j, 0].On = false;
                            _securityLights[i, j, 1].On = false;
                        }
                    }

                    TimerComponent.Instance.AddTimedCallback(250, () =>
                    {
                        SoundMusicComponent.Instance.Play(_soundCrash, this, null, 0);
                    });
                    // Sequence: start animation, then the ground pack for TIME_GROUND, then the
                    // end animation, then Dizzy. Each step checks _stateGround, so a Reset or
                    // other transition in between stops the chain.
                    Action callbackEnd = () =>
                    {
                        PlayAnimation(_packGroundEnd, false, () =>
                        {
                            if (!_stateGround)
                            {
                                return;
                            }
                            Dizzy();
                        });
                    };
                    PlayAnimation(_packGroundStart, false, () =>
                    {
                        if (!_stateGround)
                        {
                            return;
                        }
                        SetTexturePack(_packGroundStay);
                        _latestRunningCallback = TimerComponent.Instance.AddTimedCallback(TIME_GROUND, callbackEnd);
                    });
                    // Also stored as the latest callback; it is replaced when the start animation
                    // finishes and schedules the end timer.
                    _latestRunningCallback = TimerComponent.Instance.AddTimedCallback(250, () =>
                    {
                        _bloodsplat.ResetStopAnimation();
                        _bloodsplat.Visible = true;
                        _bloodsplat.Animate = true;
                    });
                }
            }
            else if (_stateDizzy)
            {
                if (_flagStartDizzy)
                {
                    _flagStartDizzy = false;

                    SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("Static_01"), this, null, 0);
                    SetTexturePack(_packDizzy);
                    Animate = true;
                    Loop = true;
                    // Returns to red after TIME_DIZZY; the timer is stored so Reset can cancel it.
                    _latestRunningCallback = TimerComponent.Instance.AddTimedCallback(TIME_DIZZY, () =>
                    {
                        Red();
                    });

                    // update lights now
                    _lastWatchPollTime = _watchPolling;
                }

                if (_lastWatchPollTime >= _watchPolling)
                {
                    _lastWatchPollTime %= _watchPolling;
                    UpdateLights();
                }
                    
                // Every 40 ms each lit light gets a random color: 0 gives White, 1 gives DarkGray,
                // anything else gives Gray.
                if (_timeSpent >= TIME_DIZZY_FLASH)
                {
                    _timeSpent %= TIME_DIZZY_FLASH;
                    for (int i = 0; i < _securityLights.GetLength(0); i++)
                    {
                        for (int j = _securityLights.GetLength(1) - 1; j >= 0; j--)
                        {
                            for (int half = 0; half < 2; half++)
                            {
                                SecurityLight securityLight = _securityLights[i, j, half];
                                if (securityLight.On)
                                {
                                    int random = RandomUtil.Random(3);
                                    securityLight.Color = random switch
                                    {
                                        1 => Color.DarkGray,
                                        0 => Color.White,
                                        _ => Color.Gray
                                    };
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region state

    /// <summary>
    /// Returns to red. Time spent attacking is kept and counts toward the red phase that follows;
    /// from any other phase the timer restarts. The start flag is set only when coming from another
    /// phase, so calling Red while already red does not rerun the setup.
    /// </summary>
    public void Red()
    {
        if (!_stateAttacking)
        {
            _timeSpent = 0;
        }
        // Stops all of this boss's sounds.
        SoundMusicComponent.Instance.Stop(this);
        _soundCry = null;

        if (!_stateRed)
        {
            _stateRed = true;
            _stateAttacking = false;
            _stateGround = false;
            _stateDizzy = false;

            _flagStartRed = true;
            _flagStartAttacking = false;
            _flagStartGround = false;
            _flagStartDizzy = false;
        }
    }

    public void Attack()
    {
        _timeSpent = 0;
        SoundMusicComponent.Instance.Stop(this);
        _soundCry = null;

        _stateRed = false;
        _stateAttacking = true;
        _stateGround = false;
        _stateDizzy = false;

        _flagStartRed = false;
        _flagStartAttacking = true;
        _flagStartGround = false;
        _flagStartDizzy = false;
    }

    public void Ground()
    {
        _timeSpent = 0;
        // Only the current cry is stopped here; other sounds of the boss, such as the yell, keep
        // playing.
        SoundMusicComponent.Instance.Stop(_soundCry, this);
        _soundCry = null;

        _stateRed = false;
        _stateAttacking = false;
        _stateGround = true;
        _stateDizzy = false;

        _flagStartRed = false;
        _flagStartAttacking = false;
        _flagStartGround = true;
        _flagStartDizzy = false;
    }
    public void Dizzy()
    {
        _timeSpent = 0;
        SoundMusicComponent.Instance.Stop(this);
        _soundCry = null;

        _stateRed = false;
        _stateAttacking = false;
        _stateGround = false;
        _stateDizzy = true;

        _flagStartRed = false;
        _flagStartAttacking = false;
        _flagStartGround = false;
        _flagStartDizzy = true;
    }

    /// <summary>
    /// Cancels the latest pending phase timer and returns to red. Pending ground animation
    /// callbacks then find _stateGround false and stop.
    /// </summary>
    public void Reset()
    {
        if (_latestRunningCallback != null)
        {
            _latestRunningCallback.Done = true;
        }
        _latestRunningCallback = null;

        Red();
    }

    #endregion

    #region lights

    /// <summary>
    /// Lights each half row from the ray start toward the far end chosen by the persisted
    /// "security_socket" value: "2" picks column 21, "3" picks column 34, anything else picks
    /// column 5. Each ray runs from x 1593 (49.8 tiles) to the center of the far end's tile. If the
    /// ray is clear, cells from the far end on are lit. If it is blocked, cells past column 49 stay
    /// lit, cells before the far end are off, and the rest are lit only beyond the hit tile. For
    /// example, far end 5 and a hit at x 960 (tile 30) light columns 31 to 56.
    /// </summary>
    private void UpdateLights()
    {
        if (Enabled)
        {
            Point hit = MathUtils.PointNull;
            int limitX = _endX1;
            string heroSocket = PersistenceManager.Instance.VariablePersistenceManager.GetVarString("security_socket");
            if ("2" == heroSocket)
            {
                limitX = _endX2;
            }
            else if ("3" == heroSocket)
            {
                limitX = _endX3;
            }

            for (int i = 0; i < _securityLights.GetLength(0); i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    int c1X = (int) ((_limitX + 0.8) * 32);
                    int c2X = limitX * 32 + 16;
                    // Half 0 casts 8 pixels below the row top and half 1 casts 24 pixels below it,
                    // one ray per 16-pixel half of the row.
                    int cY = ((_startY + i) * 32) + 8 + (j == 0 ? 0 : 16);

                    bool clearPath = InteractivesComponent.Instance.IsLineClearBetweenActors(this, c1X, cY, null, c2X, cY, 12, true, false, out hit);

                    for (int k = _securityLights.GetLength(1) - 1; k >= 0; k--)
                    {
                        SecurityBossLight securityLight = _securityLights[i, k, j];
                        int x = k + _endX1;
                        if (clearPath)
                        {
                            securityLight.On = x >= limitX;
                        }
                        else if (x > _limitX)
                        {
                            securityLight.On = true;
                        }
                        else if (x < limitX)
                        {
                            securityLight.On = false;
                        }
                        else
                        {
                            securityLight.On = x > hit.X / 32;
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region properties

    /// <summary>
    /// Disabling stops every sound of the boss; the getter is inherited.
    /// </summary>
    public override bool Enabled
    {
        set
        {
            base.Enabled = value;

            if (!value)
            {
                SoundMusicComponent.Instance.Stop(this);
            }
        }
    }

    public override TexturePack StillTexturePack => _packStill;
    public override TexturePack HitTexturePack => _packStill;
    public override TexturePack DeadTexturePack => _packStill;

    /// <summary>
    /// Flat list of all grid lights, in the order they were built.
    /// </summary>
    public List<SecurityBossLight> SecurityLights => _securityLightList;

    public int TimeGrace
    {
        get => _timeGrace;
        set => _timeGrace = value;
    }

    #endregion
}
