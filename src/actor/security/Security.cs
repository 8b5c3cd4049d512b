/*
 * Security foe that scans the tiles in front of it with colored lights and reports the hero to its
 * watch. The constructor creates a body light and a head light whose offset depends on
 * orientation. UpdateLights runs on orientation change, on tile entry and on light state change.
 * It puts one SecurityLight on each tile of the watch's spot and warn zones and turns each light
 * on only when the line from the foe to it is clear. Update calls CheckHero at the watch's polling
 * interval, and CheckHero tests the lit lights against the hero's position. The interactive
 * object's state string can silence the scan sound ("no_sound") or switch all lights off
 * ("no_light").
 */
using System.Collections.Generic;
using game.component;
using game.fight.weapon;
using game.interaction.behaviour;
using game.interaction.evnt.tile;
using game.interaction.action.advanced;
using game.ui;
using game.light;
using game.logger;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor.security;

public class Security : Foe
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Security));
        
    private readonly Scan _scan;
    private Zones _spotZones;
    private Zones _warnZones;
    /// <summary>
    /// Milliseconds since the last hero check; CheckHero resets it to 0.
    /// </summary>
    protected long LastWatchPollTime;
    private bool _noLight;

    public readonly Light BodyLight;
    public readonly Light HeadLight;
    private readonly List<SecurityLight> _securityLights = new();
    private readonly TexturePack _headLightTexturePack;
    private readonly SoundFx _sound;

    /// <summary>
    /// Tile coordinates of the current spot and warn zones, rebuilt by every UpdateLights call;
    /// their combined count decides how many security lights exist.
    /// </summary>
    private readonly ListArrayPoints _spotPoints = new("Security_spot_points");
    private readonly ListArrayPoints _warnPoints = new("Security_warn_points");
    /// <summary>
    /// CheckHero moves this zone onto each lit light in turn to test whether the hero's center
    /// falls inside it.
    /// </summary>
    protected readonly TileZone TestTileZone = new(0, 0, 1, 1);

    private string NO_LIGHT = "no_light";
    public Color BodyLightNormalColor = new(77, 37, 37);
    public Color BodyLightAttackColor = new(48, 121, 54);
    public Color HeadLightNormalColor = new(156, 86, 99);
    public Color HeadLightAttackColor = new(75, 177, 40);

    protected string HeadlightTexturePackName = "foe_security_light";
    protected string SoundName = "Security scan";
    private string NO_SOUND = "no_sound";
    /// <summary>
    /// Starts true so the scan sound cannot play before AfterInit clears it.
    /// </summary>
    private bool _noSound = true;

    public Security(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
    {
        _scan = new Scan(this);
        Weapon = _scan;

        _sound = SoundMusicComponent.Instance.GetSound(SoundName);

        BodyLight = new Light(this);
        Lights.Add(BodyLight);
        LightComponent.Instance.AddLight(BodyLight);

        // The body light is centered on the foe and sized to this texture.
        Texture texture = TextureManager.Instance.GetTexture("round_3x3_02");
        BodyLight.Color = BodyLightNormalColor;
        BodyLight.HorizontalAlignCenter = true;
        BodyLight.VerticalAlignMiddle = true;
        BodyLight.Id = "light_body_" + Id;
        BodyLight.Width = texture.Width;
        BodyLight.Height = texture.Height;
        BodyLight.On = true;
        BodyLight.Texture = texture;

        _headLightTexturePack = TexturePackManager.Instance.GetTexturePack(HeadlightTexturePackName);
        HeadLight = new Light(this);
        Lights.Add(HeadLight);
        LightComponent.Instance.AddLight(HeadLight);

        // The head light starts with the first down-facing frame; HandleOrientationChange sets its
        // offset for each orientation.
        Texture tex = _headLightTexturePack.OrientationTextures[OrientationType.DOWN][0];
        HeadLight.Color = HeadLightNormalColor;
        HeadLight.Id = "light_head_" + Id;
        HeadLight.Width = tex.Width;
        HeadLight.Height = tex.Height;
        HeadLight.On = true;
        HeadLight.Texture = tex;
    }

    public override bool AfterInit()
    {
        SpeedType = SpeedType.EVEN_FASTER;
        // Frames run 1.5 times faster than AnimateSpeed, so 300 ms becomes 200 ms.
        TimeBetweenFrame = (int) (AnimateSpeed / 1.5f);
        // Reapplies the no_sound and no_light flags whenever the interactive object's state
        // changes.
        InteractiveObject.AddInteractionToEvent(TileEventType.ON_STATE_CHANGE, new LambdaAction(actor => HandleStateChange()));
        _noSound = false;

        if (Enabled)
        {
            // The initial state is applied after a 500 ms delay, and only if the foe is enabled at
            // init; the scan sound then starts unless the state is no_sound.
            TimerComponent.Instance.AddTimedCallback(500, () =>
            {
                HandleStateChange();
                PlayScanSound();
            });
        }
        return base.AfterInit();
    }

    public override void Update(int elapsedMilliseconds)
    {
        base.Update(elapsedMilliseconds);

        if (Enabled)
        {
            LastWatchPollTime += elapsedMilliseconds;
            // The hero is checked only once the accumulated time exceeds the watch's polling
            // interval, not on every frame.
            if (LastWatchPollTime > Watch.PollingTime)
            {
                CheckHero();
            }
        }
    }

    protected override bool HandleOrientationChange()
    {
        bool hoc = base.HandleOrientationChange();

        // head light
        int[] headOffset = _headLightTexturePack.OrientationOffsets[CurrentOrientation];
        // The texture pack offsets are relative to the image, so the foe's own sprite offset is
        // subtracted.
        HeadLight.OffsetX = headOffset[0] - OffsetX;
        HeadLight.OffsetY = headOffset[1] - OffsetY;
        HeadLight.ForceQuadPositionUpdate();

        // security lights
        UpdateLights();

        return hoc;
    }

    protected void HandleStateChange()
    {
        // State is a single string, so no_sound and no_light cannot both be active. Leaving
        // no_sound only clears the flag, and the sound resumes at the next PlayScanSound call.
        bool noSound = NO_SOUND == InteractiveObject.State;
        if (noSound != _noSound)
        {
            Logger.Debug("Stopping sound");
            _noSound = noSound;
            if (_noSound)
            {
                StopScanSound();
            }
        }

        bool noLight = NO_LIGHT == InteractiveObject.State;
        // Switching lights off here also makes UpdateLights remove every security light, and
        // switching them back on rebuilds them.
        if (noLight != _noLight)
        {
            Logger.Debug("Stopping light");
            HeadLight.On = !noLight;
            BodyLight.On = !noLight;
            _noLight = noLight;

            UpdateLights();
        }
    }

    protected override void EnterTile()
    {
        base.EnterTile();
        UpdateLights();
    }

    /// <summary>
    /// Rebuilds the scan lights from the watch's zones for the current orientation. It does nothing
    /// without a behaviour state machine or a watch. When lights are off it removes all security
    /// lights instead.
    /// </summary>
    protected void UpdateLights()
    {
        if (BehaviourStateMachine == null)
        {
            return;
        }

        if (_noLight)
        {
            if (SecurityLights.Count > 0)
            {
                foreach (SecurityLight securityLight in SecurityLights)
                {
                    LightComponent.Instance.RemoveLight(securityLight);
                    Lights.Remove(securityLight);
                }
                SecurityLights.Clear();
            }
            return;
        }

        Watch watch = BehaviourStateMachine.Watch;
        if (watch == null)
        {
            return;
        }

        int x = (int) CenterX;
        int y = (int) Y;
        // The base is the offset from the foe's X/Y to its first zone's center, snapped down to a
        // 32-pixel tile. For example, X 100 and center X 120 give 96 - 100 = -4.
        if (Zones != null && Zones[0] != null)
        {
            x = -(int) (X - Zones[0].CenterX / 32 * 32);
            y = -(int) (Y - Zones[0].CenterY / 32 * 32);
        }

        // The watch supplies the zones for each orientation; UpdateCoordinates applies the new
        // base.
        _spotZones = watch.GetSpotZones(CurrentOrientation);
        _spotZones.BaseX = x;
        _spotZones.BaseY = y;
        _spotZones.UpdateCoordinates();

        _warnZones = watch.GetWarnZones(CurrentOrientation);
        _warnZones.BaseX = x;
        _warnZones.BaseY = y;
        _warnZones.UpdateCoordinates();

        // get all points
        _spotPoints.Clear();
        _warnPoints.Clear();
        GetZonesPoint(_spotZones, _spotPoints);
        GetZonesPoint(_warnZones, _warnPoints);

        // update scanning lights positions
        int len = _spotPoints.Count + _warnPoints.Count;

        // clear all lights, if count is not good
        if (SecurityLights.Count != len)
        {
            foreach (SecurityLight securityLight in SecurityLights)
            {
                LightComponent.Instance.RemoveLight(securityLight);
                Lights.Remove(securityLight);
            }
            SecurityLights.Clear();
            for (int i = 0; i < len; i++)
            {
                SecurityLight light = new(this);
                light.Id = $"light_security_{i}_{Id}";
                SecurityLights.Add(light);
                LightComponent.Instance.AddLight(light);
            }
        }

        // update lights position
        int index = 0;
        // Spot tiles fill the first slots and warn tiles fill the rest, so spot lights always come
        // first in the list. One index counter runs across both lambdas.
        _spotPoints.Apply((xx, yy) =>
        {
            SecurityLight light = SecurityLights[index];
            light.IsSpot = true;
            light.PointPositionX = xx;
            light.PointPositionY = yy;
            index++;
        });
        _warnPoints.Apply((xx, yy) =>
        {
            SecurityLight light = SecurityLights[index];
            light.IsSpot = false;
            light.PointPositionX = xx;
            light.PointPositionY = yy;
            index++;
        });

        // on/off depending if some object blocks line view
        int cX = Zones[0].CenterX;
        int cY = Zones[0].CenterY;
        for (int i = 0; i < SecurityLights.Count; i++)
        {
            SecurityLight light = SecurityLights[i];
            int xx = (int) light.X + 16;
            int yy = (int) light.Y + 16;
            if (InteractivesComponent.Instance.IsLineClearBetweenActors(this, cX, cY, null, xx, yy, 6))
            {
                light.On = true;
            }
            else
            {
                light.On = false;
            }
        }
    }

    /// <summary>
    /// Adds one point for each tile of each zone, offset by the foe's own tile (first zone center
    /// divided by 32). Zone X/Y are relative tile offsets: a foe on tile (10, 4) with a 2x1 zone at
    /// (1, 0) adds (11, 4) and (12, 4).
    /// </summary>
    private void GetZonesPoint(Zones zones, ListArrayPoints points)
    {
        int x = Zones[0].CenterX / 32;
        int y = Zones[0].CenterY / 32;
        foreach (Zone zone in zones)
        {
            for (int i = 0; i < zone.Width; i++)
            {
                for (int j = 0; j < zone.Height; j++)
                {
                    points.Add(x + zone.X + i, y + zone.Y + j);
                }
            }
        }
    }

    /// <summary>
    /// Reports the hero to the watch from the first lit light whose tile holds the hero's center
    /// and from which the hero is in clear sight; a sneaking hero is never reported. Spot lights
    /// come before warn lights, so on a tile covered by both, the spot light reports.
    /// </summary>
    protected void CheckHero()
    {
        LastWatchPollTime = 0;
        Hero hero = InteractivesComponent.Instance.GetHero(true);
        if (hero == null || hero.IsSneaking())
        {
            return;
        }

        List<SecurityLight> securityLights = SecurityLights;

        for (int i = 0; i < securityLights.Count; i++)
        {
            SecurityLight securityLight = securityLights[i];
            if (!securityLight.On)
            {
                continue;
            }
            
            TestTileZone.UpdateCoordinates(securityLight.X, securityLight.Y);
            if (TestTileZone.ContainsPoint(0, 0, hero.Zones[0].CenterX, hero.Zones[0].CenterY) &&
                InteractivesComponent.Instance.IsLineClearBetweenActors(this, hero, 3, true))
            {
                // The two flags passed depend on the light kind: a spot light passes false then
                // true, a warn light true then false.
                BehaviourStateMachine.Watch.SetSpottedBeing(hero, !securityLight.IsSpot, securityLight.IsSpot);
                break;
            }
        }
    }

    public void PlayScanSound()
    {
        // Plays only when the foe is enabled, not silenced and not already playing this sound, so
        // repeated calls do not start a second instance.
        if (Enabled && !_noSound && !SoundMusicComponent.Instance.IsSoundPlayingForSprite(_sound, this))
        {
            SoundMusicComponent.Instance.Play(_sound, this);
        }
    }
    
    public void StopScanSound()
    {
        if (SoundMusicComponent.Instance.IsSoundPlayingForSprite(_sound, this))
        {
            SoundMusicComponent.Instance.Stop(_sound, this);
        }
    }

    public override bool Enabled
    {
        get => base.Enabled;

        set
        {
            // Enabling starts the scan sound, subject to PlayScanSound's checks; disabling stops
            // it.
            base.Enabled = value;
            if (Enabled)
            {
                PlayScanSound();
            }
            else
            {
                StopScanSound();
            }
        }
    }

    public override Behaviour Behaviour
    {
        get => base.Behaviour;
        set
        {
            base.Behaviour = value;
            // Only a behaviour with FOE mood gets a watch. The watch is created disabled from the
            // shown integer table and 5, and it replaces any earlier watch.
            if (behaviour.MoodType == MoodType.FOE)
            {
                Watch watch = new(this, new[]
                {
                    -1, 0,
                    1, 1,
                    2, 2, 2, 2
                }, 5)
                {
                    Enabled = false
                };
                BehaviourStateMachine.Watch = watch;
            }
        }
    }

    /// <summary>
    /// Hit and death reuse the still animation.
    /// </summary>
    public override TexturePack HitTexturePack => StillTexturePack;
    public override TexturePack DeadTexturePack => StillTexturePack;

    public List<SecurityLight> SecurityLights => _securityLights;
    
    public virtual string AttackTexturePackName => "foe_security_attack";
}
