using game.component;
using game.fight.weapon;
using game.fsm.behaviour;
using game.logger;
using game.sound;
using game.texture;
using game.util;
using Microsoft.Xna.Framework;

namespace game.actor.printer
{
    /// <summary>
    /// The dot matrix printer: it grabs the hero who walks by (see <see cref="PrinterGrabStateMachine"/>) and, when the
    /// hero escapes its chase by sneaking, pisses ink (<see cref="InkPiss"/>) where it last saw him.
    /// </summary>
    public class Printer : Foe
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Printer));

        public SoundFx soundChase;
        public SoundFx soundPiss;
        public SoundFx soundGrab;
        public SoundFx soundNeedle;
        public SoundFx soundRelease;

        private PrinterGrabStateMachine _grabStateMachine;
        private Point _lastHeroSneakPosition = MathUtils.PointNull;
        private bool _chasing;

        public Printer(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            Weapon = new InkPiss(this);

            soundChase = SoundMusicComponent.Instance.GetSound("printer chase");
            soundPiss = SoundMusicComponent.Instance.GetSound("printer piss");
            soundGrab = SoundMusicComponent.Instance.GetSound("printer grab");
            soundNeedle = SoundMusicComponent.Instance.GetSound("printer needle");
            soundRelease = SoundMusicComponent.Instance.GetSound("printer release");
        }

        public override void InitStateMachine()
        {
            base.InitStateMachine();
            _grabStateMachine = new PrinterGrabStateMachine(this);
        }

        public override bool AfterInit()
        {
            if (Enabled)
            {
                _grabStateMachine.TriggerTransition(PrinterGrabTransitions.IDLE);
            }

            return base.AfterInit();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            if (Enabled)
            {
                _grabStateMachine.Update(elapsedMilliseconds);

                Hero hero = InteractivesComponent.Instance.GetHero(true);
                bool chasing = BehaviourStateMachine.CurrentState is BehaviourStateTracking;
                if (chasing)
                {
                    _lastHeroSneakPosition = MathUtils.PointNull;
                    if (!SoundMusicComponent.Instance.IsSoundPlayingForSprite(soundChase, this))
                    {
                        SoundMusicComponent.Instance.Play(soundChase, this, null, -1);
                    }
                }
                else if (_chasing)
                {
                    SoundMusicComponent.Instance.Stop(soundChase, this);
                    // the hero got away by sneaking: remember where
                    if (hero.IsSneaking())
                    {
                        _lastHeroSneakPosition = new Point(hero.Zones[0].CenterX, hero.Zones[0].CenterY);
                        Logger.Debug("Hero sneaked away from {0} at {1}", Id, _lastHeroSneakPosition);
                    }
                }
                _chasing = chasing;

                // piss ink where the hero was last seen sneaking
                if (_lastHeroSneakPosition != MathUtils.PointNull &&
                    _grabStateMachine.CurrentState is PrinterGrabStateIdle &&
                    BehaviourStateMachine.CanAttack && IsBeingInReach(hero))
                {
                    Attack(hero);
                    _lastHeroSneakPosition = MathUtils.PointNull;
                }
            }
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                if (!value)
                {
                    SoundMusicComponent.Instance.Stop(this);
                    _chasing = false;
                }
                base.Enabled = value;
                _grabStateMachine?.TriggerTransition(value ? PrinterGrabTransitions.IDLE : PrinterGrabTransitions.STOP);
            }
        }

        public Point LastHeroSneakPosition => _lastHeroSneakPosition;

        public override TexturePack HitTexturePack => StillTexturePack;

        public override TexturePack DeadTexturePack => StillTexturePack;
    }
}
