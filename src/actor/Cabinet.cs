/*
 * Cabinet is a Foe armed with a CabinetCharge weapon. It plays its own sound while enabled and
 * attacks the hero whenever the hero is in reach and the behaviour machine allows an attack. It
 * also keeps the object that blocked its last direct move test.
 */
using game.component;
using game.fight.weapon;
using game.interactive;
using game.logger;
using game.sound;
using game.sprite;
using game.texture;

namespace game.actor
{
    public class Cabinet : Foe {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Cabinet));
        private readonly CabinetCharge _charge;
        private SoundFx _sound;
        private InteractiveObject _blockingObject;

        /// <summary>
        /// The charge weapon is attached at construction, so reach checks work from the first
        /// update.
        /// </summary>
        public Cabinet(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            _charge = new CabinetCharge(this);
            Weapon = _charge;
        }

        public override bool AfterInit()
        {
            // Sounds are fetched in AfterInit, and the own sound starts at once only if the
            // cabinet is already enabled.
            _sound = SoundMusicComponent.Instance.GetSound("cabinet_guy_sound");
            WalkingSound = SoundMusicComponent.Instance.GetSound("cabinet foe walk");
            if (Enabled)
            {
                PlaySound();
            }
            return base.AfterInit();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            if (Enabled)
            {
                Hero hero = InteractivesComponent.Instance.GetHero(true);
                // This runs after the base update on every enabled frame, so an attack is
                // triggered whenever the reach and CanAttack checks both pass.
                if (IsBeingInReach(hero) && BehaviourStateMachine.CanAttack)
                {
                    TargetBeing = hero;
                    Attack(TargetBeing);
                }
            }
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Disabling stops every sound tied to this actor. Enabled is read before the base
                // value is stored, so the sound restarts only on a change from disabled to
                // enabled.
                if (!value)
                {
                    SoundMusicComponent.Instance.Stop(this);
                }
                if (value && !Enabled)
                {
                    PlaySound();
                }
                base.Enabled = value;
            }
        }


        protected override bool TestMove(float[] move)
        {
            // A direct test runs first only to capture the blocking object. The base Being test
            // then runs again with easing, so BlockingObject reflects the plain move, not the
            // eased one.
            TestMoveHere(move, true, true);
            _blockingObject = BlockingInteractiveObject;
            return base.TestMove(move);
        }

        public void PlaySound()
        {
            SoundMusicComponent.Instance.Play(_sound, this);
        }

        public void StopSound()
        {
            SoundMusicComponent.Instance.Stop(_sound, this);
        }

        public InteractiveObject BlockingObject
        {
            get
            {
                return _blockingObject;
            }
        }

        /// <summary>
        /// The hit and dead looks both reuse the still pack.
        /// </summary>
        public override TexturePack HitTexturePack
        {
            get
            {
                return StillTexturePack;
            }
        }

        public override TexturePack DeadTexturePack
        {
            get
            {
                return StillTexturePack;
            }
        }
    }
}
