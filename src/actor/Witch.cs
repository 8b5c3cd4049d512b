/*
 * A foe armed with WitchAttack that hides while it moves. When not seen, it becomes visible only
 * after 100 ms in the actor machine's idle state, and each reappearance picks a different still
 * pack. With blocking turned on, a hero carrying a flashlight or glowstick who faces the witch
 * within the detection radius stops and reveals it. If teleporting is on, 6000 ms of unbroken
 * sighting moves it to a distant safe spot. Two inner listeners feed idle and warned flags from
 * the actor and behaviour machines into Update. A warning image is shown when a warned witch goes
 * invisible, at most once every 2000 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.component;
using game.fight.weapon;
using game.fsm.behaviour;
using game.fsm.core;
using game.fsm.move.being;
using game.interaction.behaviour;
using game.interaction.evnt.being;
using game.logger;
using game.manager;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.ui;
using game.util;
using Microsoft.Xna.Framework;

namespace game.actor
{
    public  class Witch : Foe
    {
        protected TexturePack LastStillTexturePack;
        protected TexturePack[] StillTexturePacks;
        
        /// <summary>
        /// The idle listener keeps _isIdle in step with BeingStateIdle. _idleTime starts at
        /// IDLE_TIME, so an idle witch can be visible from the first frame.
        /// </summary>
        private bool _isIdle = true;
        private int _idleTime = IDLE_TIME;
        
        private static int IDLE_TIME = 100;
        
        /// <summary>
        /// This is the radius in pixels of the sighting test and of the debug circle. A subclass
        /// may change it.
        /// </summary>
        protected int _heroDetectArea = 160;

        private int _indexAttack;

        private bool _seenByHero;
        private bool _shouldBeBlockedIfSeenByHero;

        /// <summary>
        /// This speed is put back on every frame the witch is not seen. It starts as VERY_SLOW, so
        /// that speed is forced until a first sighting stores the real one.
        /// </summary>
        private SpeedType _speedToRestore = SpeedType.VERY_SLOW;

        private bool _shouldTeleport;
        /// <summary>
        /// This counts down from 6000 while the witch is seen, and any unseen frame resets it.
        /// Teleporting therefore needs about 6 s of unbroken sighting, for example 375 frames of 16
        /// ms.
        /// </summary>
        private int _seenTime = _seenTimeTeleport;
        private static int _seenTimeTeleport = 6000;
        
        private int _indexWarning;
        /// <summary>
        /// This is the minimum gap in milliseconds between two warning images. _lastWarningTime
        /// starts at 0.
        /// </summary>
        private static ulong _warningTime = 2000;
        private ulong _lastWarningTime;
        private bool _warned;
        
        private StateMachineListener<StateMachine> _idleStateMachineListener;
        private StateMachineListener<StateMachine> _warningStateMachineListener;
        
        /// <summary>
        /// These are pixel positions used by Teleport. The list must hold at least two points, or
        /// the loop that picks a second spot never ends.
        /// </summary>
        private readonly List<Point> _safeSpots = new List<Point>
        {
            new Point(540, 476),
            new Point(650, 340),
            new Point(380, 380),
            new Point(1010, 380),
        };
        private readonly SoundFx _lightSound;
        private readonly WitchAttack _witchAttack;

        private static readonly Logger Logger = LogManager.GetLogger(typeof(Witch));

        public Witch(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            StillTexturePacks = new[]
            {
                TexturePackManager.Instance.GetTexturePack("foe_witch1_stand"),  
                TexturePackManager.Instance.GetTexturePack("foe_witch2_stand"),
                TexturePackManager.Instance.GetTexturePack("foe_witch3_stand"),
                TexturePackManager.Instance.GetTexturePack("foe_witch4_stand")
            };
            
            LastStillTexturePack = StillTexturePacks[0];
            
            _lightSound = SoundMusicComponent.Instance.GetSound("witch light");
            _witchAttack = new WitchAttack(this);
            Weapon = _witchAttack;
        }
        
        public override bool AfterInit()
        {
            _idleStateMachineListener = new IdleInnerStateMachineListener(this);
            _idleStateMachineListener.Active = true;
            
            _warningStateMachineListener = new WarningInnerStateMachineListener(this);
            _warningStateMachineListener.Active = true;
            
            AddStateListeners();
            WalkingSound = SoundMusicComponent.Instance.GetSound("witch walk");

            return base.AfterInit();
        }
        
        private void AddStateListeners()
        {
            if (!ActorStateMachine.StateMachineListeners.Contains(_idleStateMachineListener))
            {
                ActorStateMachine.AddStateMachineListener(_idleStateMachineListener);
            }
            
            if (!behaviourStateMachine.StateMachineListeners.Contains(_warningStateMachineListener))
            {
                behaviourStateMachine.AddStateMachineListener(_warningStateMachineListener);
            }
        }
        
        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            // This runs every frame so that a listener removed from its machine is added back. The
            // Contains checks keep either listener from being added twice.
            AddStateListeners();
            Hero hero = InteractivesComponent.Instance.GetHero(true);

            if (hero != null)
            {
                _seenByHero = IsDetectedByHero(hero);
                
                if (Game.DrawDebug)
                {
                    VisualDebugComponent.Instance.DrawCircleOutline(hero.CenterX, hero.CenterY, _heroDetectArea, _heroDetectArea, Color.Red);
                }
            } 
            else
            {
                _seenByHero = false;
            }

            if (_seenByHero)
            {
                _seenTime -= elapsedMilliseconds;

                // When the countdown ends with teleporting on, the witch teleports and the
                // stop-and-show branch is skipped for that frame.
                if (_shouldTeleport && _seenTime <= 0)
                {
                    _seenTime = _seenTimeTeleport;
                    Teleport();
                }
                else
                {
                    if (SpeedType != SpeedType.STOP)
                    {
                        // Only a moving speed is saved. A STOP set by an earlier frame therefore
                        // never overwrites the speed to restore.
                        _speedToRestore = SpeedType;
                    }
                    
                    SpeedType = SpeedType.STOP;
                    
                    Visible = true;
                }
            }
            else
            {
                SpeedType = _speedToRestore;
                _seenTime = _seenTimeTeleport;
                
                if (_isIdle)
                {
                    // Idle time grows only while idle, and leaving idle resets it to 0. With 16 ms
                    // frames, the witch becomes visible on the seventh idle frame (112 ≥ 100), not
                    // the sixth (96).
                    _idleTime += elapsedMilliseconds;
                }
                else
                {
                    _idleTime = 0;
                }

                Visible = _idleTime >= IDLE_TIME;
            }

            // A warning follows only a turn to invisible after the behaviour machine entered
            // spot-warned or spot-detected. _warned is cleared even when the cooldown blocks the
            // image. For example, with a warning shown at 5000 ms, a second one at 6500 ms is
            // dropped because 1500 is not above 2000.
            if (!Visible && _warned)
            {
                _warned = false;
                
                ulong now = GameTimer.TotalMilliseconds;

                if (now - _lastWarningTime > _warningTime)
                {
                    _lastWarningTime = now;
                    DisplayWarning();
                }
            }
        }
        
        private void Teleport()
        {
            // Two distinct spots are drawn, and the one with the larger CalculateDistanceToTarget
            // is kept.
            int first = RandomUtil.Random(_safeSpots.Count);
            int second = first;

            while (first == second)
            {
                second = RandomUtil.Random(_safeSpots.Count);
            }
            
            Point firstPoint = _safeSpots[first];
            Point secondPoint = _safeSpots[second];

            float firstDistance = CalculateDistanceToTarget(firstPoint.X, firstPoint.Y);
            float secondDistance = CalculateDistanceToTarget(secondPoint.X, secondPoint.Y);

            Point pose = firstDistance > secondDistance ? firstPoint : secondPoint;
            
            Logger.Debug("Teleporting to : {0}", pose);
            
            SetPosition(pose.X, pose.Y);
            // Teleporting clears any pending warning and resets the behaviour machine to its
            // default state, so sightings before the jump do not carry over.
            _warned = false;
            behaviourStateMachine.ResetToDefaultState();
            
            SoundMusicComponent.Instance.Play(_lightSound, this);
        }
        
        private bool IsDetectedByHero(Hero hero)
        {
            // Detection is off unless ShouldBeBlockedIfSeenByHero is set. It also needs a light on
            // the hero and at least one zone on each side, because only the first zones are
            // compared.
            if (!_shouldBeBlockedIfSeenByHero)
            {
                return false;
            }

            if (!hero.FlashlightEquipped &&
                !hero.GlowstickEquipped)
            {
                return false;
            }

            if (Zones.Count == 0 || hero.Zones.Count == 0)
            {
                return false;
            }

            int xDistance = hero.Zones[0].CenterX - Zones[0].CenterX;
            int yDistance = hero.Zones[0].CenterY - Zones[0].CenterY;
            // The distance is truncated to an int. For example, gaps of 50 and 20 give sqrt(2900)
            // ≈ 53.85, so 53, which is inside the default 160 radius.
            int distance = (int)Math.Sqrt(Math.Pow(xDistance, 2) + Math.Pow(yDistance, 2));

            if (distance < _heroDetectArea)
            {
                OrientationType orientation = hero.CurrentOrientation;

                if (orientation.IsRight())
                {
                    // The witch must be on the facing side and more ahead than sideways, which is
                    // a 90-degree cone. Example: hero at (100,100) facing right, witch at
                    // (150,120). xDistance is -50 and yDistance is -20; 50 > 20, so the witch is
                    // detected.
                    return xDistance < 0 && -xDistance > Math.Abs(yDistance);
                }
                
                if (orientation.IsLeft())
                {
                    return xDistance > 0 && xDistance > Math.Abs(yDistance);
                }

                if (orientation.IsDown())
                {
                    // Down and up repeat the left and right tests on yDistance, with the two axes
                    // swapped.
                    return yDistance > 0 && yDistance > Math.Abs(xDistance);
                }

                if (orientation.IsUp())
                {
                    return yDistance < 0 && -yDistance > Math.Abs(xDistance);
                }
            }

            // Outside the radius, or when none of the four orientation tests matches, the witch
            // counts as not seen.
            return false;
        }

        public override bool Visible
        {
            get => base.Visible;
            set
            {
                // The pack changes only on a hidden-to-visible transition. The new pack is chosen,
                // applied and recorded as last before base.Visible changes, which is why the check
                // reads Visible first.
                if (value && !Visible)
                {
                    ChangeStillTexturePack();
                    SetTexturePack(StillTexturePack);
                    LastStillTexturePack = StillTexturePack;
                }
                base.Visible = value;
            }
        }

        private void ChangeStillTexturePack()
        {
            TexturePack texturePack = LastStillTexturePack;

            // The loop ends only when a pack other than the last one is drawn, so
            // StillTexturePacks must hold at least two different packs.
            while (texturePack == LastStillTexturePack)
            {
                texturePack = StillTexturePacks[RandomUtil.Random(StillTexturePacks.Length)];
            }

            StillTexturePack = texturePack;
        }
        
        private void DisplayWarning()
        {
            // The index is incremented before use and wraps after 5. Successive calls therefore
            // give 1, 2, 3, 4, 5, 0, 1 and so on, with the first call using witch_warning_01.
            _indexWarning++; 
            
            if (_indexWarning > 5)
            {
                _indexWarning = 0;
            }
            
            Logger.Debug("request displaying of witch_warning_0" + _indexWarning);
            Image image = new Image("image_witch_warning", TextureManager.Instance.GetTexture("witch_warning_0" + _indexWarning));
            UiComponent.Instance.AddUiComponent(image);
            
            // The timer removes the same image 350 ms later. Each call adds its own image and
            // schedules its own removal.
            TimerComponent.Instance.AddTimedCallback(350, () =>
            {
                Logger.Debug("HIDE WITCH WARNING");
                UiComponent.Instance.RemoveUiComponent(image);
            });

            // The image is centred in UI units. For example, a screen width of 1920 with UiScale 2
            // and an image width of 200 gives (960 - 200) / 2 = 380.
            image.X = (UiComponent.Instance.ScreenUiWidth / DisplayManager.Instance.UiScale - image.Width) / 2;
            image.Y = (UiComponent.Instance.ScreenUiHeight / DisplayManager.Instance.UiScale - image.Height) / 2;
        }
        
        public void DisplayAttack()
        {
            // This cycles like the warning index but wraps after 6: 1 to 6, then 0.
            _indexAttack++;
            
            if (_indexAttack > 6)
            {
                _indexAttack = 0;
            }
            
            Logger.Debug("request displaying of witch_attack_0" + _indexAttack);
            Image image = new Image("image_witch_attack", TextureManager.Instance.GetTexture("witch_attack_0" + _indexAttack));
            UiComponent.Instance.AddUiComponent(image);
            
            TimerComponent.Instance.AddTimedCallback(350, () =>
            {
                Logger.Debug("HIDE WITCH ATTACK");
                UiComponent.Instance.RemoveUiComponent(image);
            });

            image.X = (UiComponent.Instance.ScreenUiWidth / DisplayManager.Instance.UiScale - image.Width) / 2;
            image.Y = (UiComponent.Instance.ScreenUiHeight / DisplayManager.Instance.UiScale - image.Height) / 2;
        }

        public override TexturePack WalkingTexturePack
        {
            // Reads of the walking pack return the still pack. The setter still stores into the
            // base property.
            get => StillTexturePack; //Witch doesn't have walking texture
            set => base.WalkingTexturePack = value;
        }

        public override TexturePack HitTexturePack => StillTexturePack;
        public override TexturePack DeadTexturePack => StillTexturePack;

        /// <summary>
        /// This holds the result of the last Update, and is false whenever no hero was found.
        /// </summary>
        public bool SeenByHero => _seenByHero;

        public bool ShouldTeleport
        {
            get => _shouldTeleport;
            set => _shouldTeleport = value;
        }

        public bool ShouldBeBlockedIfSeenByHero
        {
            get => _shouldBeBlockedIfSeenByHero;
            set => _shouldBeBlockedIfSeenByHero = value;
        }

        class IdleInnerStateMachineListener : StateMachineListener<StateMachine> 
        {
            private Witch _parent;
            public IdleInnerStateMachineListener(Witch parent) : base(parent.ActorStateMachine)
            {
                _parent = parent;
            }

            /// <summary>
            /// Entering and leaving BeingStateIdle set and clear _isIdle. Update uses this flag to
            /// grow or reset the idle time.
            /// </summary>
            public override void OnAfterStateEnter(IState enteringState, IState previousState)
            {
                if (enteringState is BeingStateIdle)
                {
                    _parent._isIdle = true;
                }
                
                base.OnAfterStateEnter(enteringState, previousState);
            }

            public override void OnAfterStateExit(IState exitingState, IState nextState)
            {
                if (exitingState is BeingStateIdle)
                {
                    _parent._isIdle = false;
                }
                
                base.OnAfterStateExit(exitingState, nextState);
            }
        }
        
        class WarningInnerStateMachineListener : StateMachineListener<StateMachine> 
        {
            private Witch _parent;
            public WarningInnerStateMachineListener(Witch parent) : base(parent.behaviourStateMachine)
            {
                _parent = parent;
            }

            public override void OnAfterStateEnter(IState enteringState, IState previousState)
            {
                // Entering either spotting state only sets _warned. Update consumes the flag once
                // the witch is invisible.
                if (enteringState is BehaviourStateSpotWarned  || enteringState is BehaviourStateSpotDetected)
                {
                    _parent._warned = true;
                }
                
                base.OnAfterStateEnter(enteringState, previousState);
            }
        }
        
        
    }
}
