/*
 * Short-lived ground hazard placed at a printer's position. It registers as a non-solid
 * interactive sprite on the printer layer's ground-details grid, with a light that fades in to
 * green. For 8 seconds, Update checks the current animation frame's zones against the hero. A hit
 * stalls him, takes 10 life and starts a HIT_TIMER cooldown. After that the damage flag turns off,
 * the light blinks out and the actor fades to transparent, disabling itself when the fade ends.
 */
using Microsoft.Xna.Framework;
using game.component;
using game.fsm.behaviour;
using game.fsm.move.being;
using game.fx;
using game.interaction.behaviour;
using game.interactive;
using game.light;
using game.texture;
using game.timer;
using game.zone;

namespace game.actor.printer
{
    public class PrinterPee : Actor
    {
        /// <summary>
        /// Cooldown in ms after a hit. Update counts timer down from this value before checking for
        /// hits again.
        /// </summary>
        public int HIT_TIMER = 2000;

        /// <summary>
        /// Stall length in ms passed to HitChange. It is also how long hero.IsAttacked stays set
        /// after a hit.
        /// </summary>
        public int STALL_TIME = 200;

        public readonly Color LightColor = new Color(153, 255, 153);

        /// <summary>
        /// Zones of the current animation frame. They start with frame 0's and are refreshed in
        /// Update for frames 1 onward.
        /// </summary>
        private Zones _damageZones;

        /// <summary>
        /// True only until the 8000 ms callback fires; hits need it.
        /// </summary>
        private bool _damage;

        /// <summary>
        /// Remaining cooldown in ms. 0 means the next overlap can hit.
        /// </summary>
        public int timer;

        /// <summary>
        /// The Id is built from the spawn time and placed on the parent printer's tile and layer
        /// order.
        /// </summary>
        public PrinterPee(Printer parent) : base("printer-pee-" + GameTimer.TotalMilliseconds, parent.TileX,
            parent.TileY, parent.ZOrder)
        {
            SetTexturePack(
                TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_pee", this));
            UseTexture();

            InteractiveObject = new InteractiveObject(this);
            InteractiveObject.SetSolid(false);

            // Adds the sprite to the parent layer's ground-details grid, then initialises it on
            // its own ParentGrid.
            TileLayerComponent.Instance.AddSprite(parent.ParentLayer.GroundDetailsGrid, this);
            TileLayerComponent.Instance.InitTile(ParentGrid, this);

            InteractivesComponent.Instance.AddInteractive(InteractiveObject);
            InteractivesComponent.Instance.InitInteractive(InteractiveObject);

            // Sets tile coordinates first, then copies the printer's exact pixel position.
            InitTilePosition(TileX, TileY);
            SetPosition(parent.X, parent.Y);

            // init trap light
            Light light = new Light(this);
            Lights.Add(light);
            LightComponent.Instance.AddLight(light);

            Texture lightTexture = TextureManager.Instance.GetTexture("dotmatrix_pee_light");

            // The light starts black. The fx fades it to LightColor once (Loop 1), and its end
            // callback removes the fx from the light.
            light.Color = Color.Black;
            light.HorizontalAlignCenter = true;
            light.VerticalAlignMiddle = true;
            light.Id = "light_" + Id;
            light.Width = lightTexture.Width;
            light.Height = lightTexture.Height;
            light.On = true;
            light.Texture = lightTexture;

            ColorChangingLightFx lightFx = new ColorChangingLightFx(light);
            lightFx.Color1 = Color.Black;
            lightFx.Color2 = LightColor;
            lightFx.ResetToOriginalColor();
            lightFx.Speed = 2f;
            lightFx.Fps = 24;
            lightFx.Loop = 1;
            lightFx.On = true;
            lightFx.Smooth = true;
            lightFx.Init();
            lightFx.EndCallback =
                (lightFx) => { light.LightFxs.Remove(lightFx); };

            light.LightFxs.Add(lightFx);

            Enabled = true;
            Animate = true;
            // Loop false makes the animation play once; the zone lookup in Update ignores frames
            // outside 1 to FrameCount-1.
            Loop = false;

            // first, play for a few ms
            _damage = true;
            _damageZones = TexturePack.OrientationTexturesPackZones[CurrentOrientation][0].Zones;
            // After 8000 ms damage stops, and the light and sprite fade out.
            TimerComponent.Instance.AddTimedCallback(8000, () =>
            {
                // and then disappear
                _damage = false;

                // light blink
                ColorChangingLightFx blinkLight = new ColorChangingLightFx(light);
                blinkLight.Color1 = LightColor;
                blinkLight.Color2 = Color.Black;
                blinkLight.ResetToOriginalColor();
                blinkLight.Speed = 8f;
                blinkLight.Fps = 24;
                blinkLight.Loop = 2;
                blinkLight.Smooth = true;
                blinkLight.On = true;
                blinkLight.Init();
                blinkLight.EndCallback =
                    (lightFx) => { light.LightFxs.Remove(lightFx); };
                light.LightFxs.Add(blinkLight);

                // discharge animation
                ColorChangingActorFx colorChangingActorFx = new ColorChangingActorFx(this);
                colorChangingActorFx.Color1 = Color;
                colorChangingActorFx.Color2 = new Color(0, 0, 0, 0); // Transparent
                colorChangingActorFx.Speed = 8f;
                colorChangingActorFx.Fps = 24;
                colorChangingActorFx.Loop = 1;
                colorChangingActorFx.Smooth = true;
                colorChangingActorFx.On = true;
                colorChangingActorFx.Init();
                colorChangingActorFx.OnLoopEndCallback = (() =>
                {
                    Enabled = false;
                });
                Fxs.Add(colorChangingActorFx);
            });
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            if (Enabled)
            {
                // The countdown clamps at zero. For example, with 30 left and a 45 ms update,
                // timer becomes -15 and is then set to 0.
                if (timer > 0)
                {
                    timer -= elapsedMilliseconds;
                    if (timer < 0)
                    {
                        timer = 0;
                    }
                }

                if (timer == 0)
                {
                    // Frame 0 keeps the zones taken in the constructor. Each later frame has
                    // ParentActor set and its coordinates updated before use.
                    if (CurrentFrame > 0 && CurrentFrame < FrameCount)
                    {
                        _damageZones = TexturePack.OrientationTexturesPackZones[CurrentOrientation][CurrentFrame].Zones;
                        _damageZones.ParentActor = this;
                        _damageZones.UpdateCoordinates();
                    }

                    Hero hero = InteractivesComponent.Instance.GetHero();
                    // A hero already marked attacked (grabbed by a printer or inside another
                    // stall) takes no hit.
                    if (_damage && !hero.IsAttacked)
                    {
                        bool hit = Zones.IsZonesColliding(_damageZones, 0, 0, hero.Zones, 0, 0);
                        if (_damage && hit)
                        {
                            // One hit stalls the hero, marks him attacked for STALL_TIME, takes 10
                            // life and restarts the cooldown at HIT_TIMER.
                            hero.ActorStateMachine.TriggerChange(new HitChange(hero, STALL_TIME));
                            hero.IsAttacked = true;
                            TimerComponent.Instance.AddTimedCallback(STALL_TIME,
                                () => { hero.IsAttacked = false; });

                            hero.ChangeLife(this, -10);
                            this.timer = HIT_TIMER;
                        }
                    }
                }

                // With debug drawing on, the active damage zones are drawn in pink.
                if (Game.DrawDebug)
                {
                    _damageZones.VisualDebug(0, 0, false, Color.Pink);
                }
            }
        }
    }
}
