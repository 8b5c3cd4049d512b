/*
 * Mimic is a flying foe that, after initialization, builds three enlarged copies of its first zone
 * for searching, chasing and attacking. While it is enabled, each update refreshes the coordinates
 * of those zone sets and then steps its own MimicStateMachine. Turning Enabled on starts the
 * mimic's sound for this sprite, and turning it off stops it. DisplayAttack shows a centered
 * attack image that a timer removes. Update uses the zone sets built in AfterInit and the machine
 * built in InitStateMachine, so both must run before the first Update.
 */
using game.action;
using game.component;
using game.fsm.move.being;
using game.interaction;
using game.interaction.action.behaviour;
using game.interaction.behaviour;
using game.interactive;
using game.logger;
using game.manager;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.ui;
using game.util;
using game.zone;

namespace game.actor.mimic
{
    public class Mimic : Foe
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Mimic));

        private MimicStateMachine mimicStateMachine;
        private Image imageAttack;
        
        protected internal Zones searchingZones;
        protected internal Zones chasingZones;
        protected internal Zones attackingZones;

        private SoundFx sound;
        protected string soundName = "Mimic_sound";

        public Mimic(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            sound = SoundMusicComponent.Instance.GetSound(soundName);
            imageAttack = new Image("image_mimic_attack", TextureManager.Instance.GetTexture("mimic_attack_01"));
        }

        public override void InitStateMachine()
        {
            // Base initialization runs first so that the TimeBetweenFrame value set below is the
            // one that stays.
            base.InitStateMachine();
            mimicStateMachine = new MimicStateMachine(this);
            TimeBetweenFrame = 70;
        }

        public override bool AfterInit()
        {
            // The searching zone is the first base zone doubled in size and shifted back by half
            // its original size, so it keeps the same center: X=10, Width=20 becomes X=0,
            // Width=40, and the center stays at 20. AfterInit needs Zones to hold at least one
            // zone.
            searchingZones = new Zones(this);
            Zone z = Zones[0].Clone();
            z.X -= z.Width / 2;
            z.Y -= z.Height / 2;
            z.Width *= 2;
            z.Height *= 2;
            searchingZones.Add(z);

            chasingZones = new Zones(this);
            // The chasing zone is tripled and shifted back by a full original size, again keeping
            // the center: X=10, Width=20 becomes X=-10, Width=60, and the center stays at 20.
            Zone z2 = Zones[0].Clone();
            z2.X -= z2.Width;
            z2.Y -= z2.Height;
            z2.Width *= 3;
            z2.Height *= 3;
            chasingZones.Add(z2);

            attackingZones = new Zones(this);
            // The attacking zone takes the searching zone's doubled geometry through Clone.
            attackingZones.Add(z.Clone());

            return base.AfterInit();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            // base.Update always runs, but the zones and the state machine only advance while the
            // mimic is enabled.
            if (Enabled)
            {
                searchingZones.UpdateCoordinates();
                chasingZones.UpdateCoordinates();
                attackingZones.UpdateCoordinates();

                mimicStateMachine.Update(elapsedMilliseconds);
            }
        }

        public void PlaySound()
        {
            // The play check skips the call when this sprite's sound is already playing, so
            // enabling the mimic twice does not start it again.
            if (Enabled && !SoundMusicComponent.Instance.IsSoundPlayingForSprite(sound, this))
            {
                SoundMusicComponent.Instance.Play(sound, this, null, -1);
            }
        }

        public void StopSound()
        {
            if (SoundMusicComponent.Instance.IsSoundPlayingForSprite(sound, this))
            {
                SoundMusicComponent.Instance.Stop(sound, this);
            }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                // The base value is set first so that the Enabled checks here and in PlaySound see
                // the new state.
                base.Enabled = value;
                if (Enabled)
                {
                    PlaySound();
                }
                else
                {
                    StopSound();
                }
            }
        }

        public void DisplayAttack()
        {
            Logger.Debug("request displaying of mimic attack");
            // The image is added now, and a 350 ms timed callback removes it again.
            UiComponent.Instance.AddUiComponent(imageAttack);
            TimerComponent.Instance.AddTimedCallback(350, () =>
            {
                Logger.Debug("HIDE WITCH ATTACK");
                UiComponent.Instance.RemoveUiComponent(imageAttack);
            });
            // The image is centered in the unscaled UI space. For example, a UI width of 1280, a
            // UiScale of 2 and an image width of 200 give X = (640 - 200) / 2 = 220.
            imageAttack.X = ((UiComponent.Instance.ScreenUiWidth/DisplayManager.Instance.UiScale) - imageAttack.Width)/2;
            imageAttack.Y = ((UiComponent.Instance.ScreenUiHeight/DisplayManager.Instance.UiScale) - imageAttack.Height)/2;
        }

        public new MimicStateMachine MimicStateMachine => mimicStateMachine;

        /// <summary>
        /// Hit and death both reuse the still texture pack.
        /// </summary>
        public override TexturePack HitTexturePack => StillTexturePack;

        public override TexturePack DeadTexturePack => StillTexturePack;

        public override bool Flying => true;
    }
}
