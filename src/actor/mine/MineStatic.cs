/*
 * MineStatic is a stationary mine foe. Its constructor loads six texture packs, creates three
 * circle zone sets sized 60 (detect), 45 (warn) and 35 (explode), and sets up a light with a
 * color-changing effect that the states retarget. InitStateMachine builds the MineStateMachine,
 * whose states drive textures, light, sound and damage. Update refreshes the three zone sets every
 * frame but steps the machine only while the mine is enabled. Deactivation is stored in
 * InteractiveObject.State and restored by AfterRestore, and two optional callbacks let other code
 * react to explosions and deactivation.
 */
using System;
using game.interaction.action.behaviour;
using game.interaction.behaviour;
using game.light;
using game.texture;
using game.zone;

namespace game.actor.mine
{
    public class MineStatic : Foe
    {
        protected TexturePack packIdle;
        protected TexturePack packDetect;
        protected TexturePack packWarn;
        protected TexturePack packExploding;
        protected TexturePack packDeactivating;
        protected TexturePack packDeactivated;

        protected internal Zones zonesDetect;
        protected internal Zones zonesWarn;
        protected internal Zones zonesExplode;
        protected Light light;
        protected ColorChangingLightFx lightFx;
        protected bool on;
        protected Action<MineStatic, Actor> onExplodeCallback;
        protected Action<MineStatic> onDeactivatedCallback;
        private MineStateMachine mineStateMachine;

        public MineStatic(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            // InitTexturePacks is virtual and called from this constructor, so a subclass override
            // runs before the subclass's own constructor body.
            InitTexturePacks();

            zonesDetect = new Zones(this);
            zonesDetect.Add(new CircleZone(0, 0, 60, 60));

            zonesWarn = new Zones(this);
            zonesWarn.Add(new CircleZone(0, 0, 45, 45));

            zonesExplode = new Zones(this);
            zonesExplode.Add(new CircleZone(0, 0, 35, 35));

            light = new Light(this);
            Texture lightTexture = TextureManager.Instance.GetTexture("daniel_candle_5x5_01");
            light.Color = Microsoft.Xna.Framework.Color.Black;
            light.HorizontalAlignCenter = true;
            light.VerticalAlignMiddle = true;
            light.Id = "light_" + Id;
            // The light takes its size from its texture.
            light.Width = lightTexture.Width;
            light.Height = lightTexture.Height;
            light.On = true;
            light.Texture = lightTexture;
            LightComponent.Instance.AddLight(light);
            Lights.Add(light);

            // The effect starts off with both colors black; MineState.OnEntry sets Color2 to the
            // state's color and turns it on.
            lightFx = new ColorChangingLightFx(light);
            lightFx.BackAndForth = false;
            lightFx.Fps = 24;
            lightFx.Loop = 1;
            lightFx.On = false;
            lightFx.Smooth = true;
            lightFx.Speed = 20.0f;
            lightFx.Color1 = Microsoft.Xna.Framework.Color.Black;
            lightFx.Color2 = Microsoft.Xna.Framework.Color.Black;

            light.LightFxs.Add(lightFx);

            // New mines start armed.
            on = true;
        }

        protected virtual void InitTexturePacks()
        {
            packIdle = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_idle", this);
            packDetect = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_detect", this);
            packWarn = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_warn", this);
            packExploding = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_exploding", this);
            packDeactivating = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_deactivating", this);
            packDeactivated = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_deactivated", this);
        }

        public override void InitZones()
        {
            base.InitZones();
            // A small collision circle is added to the base zones, and the object is made solid
            // with the value 4.
            Zone zone = new CircleZone(0, 0, 8, 6);
            zone.ZoneType = ZoneType.COLLIDE;
            Zones.Add(zone);
            InteractiveObject.SetSolid(4);
        }

        public override void InitStateMachine()
        {
            // The machine is created before base.InitStateMachine; its constructor immediately
            // sets the idle pack, which InitTexturePacks has already loaded.
            mineStateMachine = new MineStateMachine(this);
            base.InitStateMachine();
        }

        public override bool AfterInit()
        {
            // The mine is given the object mood and still behaviour.
            BehaviourStateMachine.ChangeMood(MoodType.OBJECT);
            BehaviourChangeToStill.ChangeBehaviour(this);
            return base.AfterInit();
        }

        public override bool AfterRestore()
        {
            // A restored deactivated mine is driven through the machine so its visuals and
            // callback match the saved state; any other mine has its state string reset to idle.
            if (IsDeactivated)
            {
                ForceDeactivated();
            }
            else
            {
                InteractiveObject.State = MineStateMachine.STATE_ALIVE;
            }
            return base.AfterRestore();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            // The zones follow the mine even while it is disabled.
            zonesDetect.UpdateCoordinates();
            zonesWarn.UpdateCoordinates();
            zonesExplode.UpdateCoordinates();

            if (Enabled)
            {
                mineStateMachine.Update(elapsedMilliseconds);
            }
        }

        /// <summary>
        /// Zone change requests are ignored, so the mine's zones never change this way.
        /// </summary>
        public override void RequestZonesChange(Zones zones)
        {
        }

        /// <summary>
        /// The generic still, walking, hit and dead packs are null; the textures come from the
        /// state-specific packs below.
        /// </summary>
        public override TexturePack StillTexturePack
        {
            get { return null; }
        }

        public override TexturePack WalkingTexturePack
        {
            get { return null; }
        }

        public override TexturePack HitTexturePack
        {
            get { return null; }
        }

        public override TexturePack DeadTexturePack
        {
            get { return null; }
        }

        public bool On
        {
            get { return on; }
            set { on = value; }
        }

        /// <summary>
        /// Starting from idle, each trigger is a defined transition in turn: idle to detect, detect
        /// to warn, warn to exploding.
        /// </summary>
        public void ForceExplode()
        {
            mineStateMachine.TriggerTransition(MineTransitions.DETECT);
            mineStateMachine.TriggerTransition(MineTransitions.WARN);
            mineStateMachine.TriggerTransition(MineTransitions.EXPLODE);
        }

        public void ForceDeactivated()
        {
            // IDLE is defined from detect, warn and exploding, and idle has a DEACTIVATED
            // transition, so this pair reaches the final state from any of those states.
            mineStateMachine.TriggerTransition(MineTransitions.IDLE);
            mineStateMachine.TriggerTransition(MineTransitions.DEACTIVATED);
        }

        public bool IsDeactivated
        {
            // This reads the stored state string, so it is true after a restore even before the
            // machine has entered its deactivated state.
            get { return MineStateMachine.STATE_DEACTIVATED.Equals(InteractiveObject.State); }
        }

        public Zones ZonesDetect
        {
            get { return zonesDetect; }
        }

        public Zones ZonesExplode
        {
            get { return zonesExplode; }
        }

        public Zones ZonesWarn
        {
            get { return zonesWarn; }
        }

        /// <summary>
        /// Both callbacks are optional; the states invoke them with a null check.
        /// </summary>
        public Action<MineStatic, Actor> OnExplodeCallback
        {
            get { return onExplodeCallback; }
            set { onExplodeCallback = value; }
        }

        public Action<MineStatic> OnDeactivatedCallback
        {
            get { return onDeactivatedCallback; }
            set { onDeactivatedCallback = value; }
        }

        public new MineStateMachine MineStateMachine => mineStateMachine;

        /// <summary>
        /// The idle, detect and warn packs are virtual so subclasses can supply other art.
        /// </summary>
        public virtual TexturePack PackIdle
        {
            get { return packIdle; }
        }

        public virtual TexturePack PackDetect
        {
            get { return packDetect; }
        }

        public virtual TexturePack PackWarn
        {
            get { return packWarn; }
        }

        public TexturePack PackExploding
        {
            get { return packExploding; }
        }

        public TexturePack PackDeactivating
        {
            get { return packDeactivating; }
        }

        public TexturePack PackDeactivated
        {
            get { return packDeactivated; }
        }

        public ColorChangingLightFx LightFx
        {
            get { return lightFx; }
        }
    }
}
