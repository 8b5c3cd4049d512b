/*
 * Makes a Cabinet bearer charge straight ahead in its current facing until it stalls or hits
 * something it cannot push. The constructor stretches every orientation's attack animation so it
 * runs through the whole charge. OnStartUse saves the bearer's framerate and speed type, starts a
 * looping charge sound and disables the behaviour machine. Each Update then re-issues the walk,
 * pushes movable actors and beings aside, damages the hero at most once per grace window, and
 * calls StopCharge when blocked or stuck. OnEndUse puts back the saved values. Damage comes only
 * from the blocking check, because IsHitFrame never reports a hit frame.
 */
using game.actor;
using game.fight.callback;
using System.Collections.Generic;
using System.Linq;
using game.action;
using game.fsm.behaviour;
using game.fsm.move.actor;
using game.interaction.behaviour;
using game.interactive;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.fight.weapon
{
    public class CabinetCharge : Melee<Cabinet>
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(CabinetCharge));
        
        /// <summary>
        /// Frame delay set on the bearer for the duration of the charge; the bearer's own value is
        /// kept in _previousFramerate and restored in OnEndUse.
        /// </summary>
        private readonly int _attackFramerate = 70;

        /// <summary>
        /// Minimum milliseconds between two hero hits. The hero is pushed on every update but hurt
        /// only once per window, e.g. a hit at 1000 allows the next one only once the timer passes
        /// 1200.
        /// </summary>
        private readonly ulong _heroGraceTime = 200;

        /// <summary>
        /// Fixed charge speed, taken from the LUDICROUS speed type and applied to the bearer in
        /// OnStartUse.
        /// </summary>
        private readonly int _walkSpeed = (int) SpeedType.LUDICROUS.WalkSpeed;

        private int _previousFramerate;

        private ulong _lastHeroHitTime;

        private SpeedType _previousSpeedType;

        private Vector2 _previousPosition;

        /// <summary>
        /// Counts consecutive updates in which the bearer's position did not change; more than 3
        /// ends the charge.
        /// </summary>
        private int _previousPositionCount;

        private int[] _frames;

        private DefaultFightCallback _fightCallback;

        public CabinetCharge(Cabinet bearer) : base(bearer)
        {
            Damage = -10;
            // CooldownTime is also copied into the behaviour machine's AttackTimeout when
            // StopCharge runs.
            CooldownTime = 700;
            StallTime = 1200;
            HitStallTime = 1000;
            
            _fightCallback = new DefaultFightCallback(this);
            
           // ENLARGING ATTACK FRAMES
            int extensionLength = 30;
            // Replaces each orientation's attack textures with 30 back-to-back copies of the
            // original cycle, e.g. a 4-frame cycle becomes 120 frames, so one pass of the attack
            // animation lasts 30 times longer.
            foreach (OrientationType orientationType in OrientationType.Values)
            {
                Texture[] oTextures = attackTexturePack.OrientationTextures[orientationType];
                List<Texture> oList = oTextures.ToList<Texture>();
                List<Texture> newList = new List<Texture>(oTextures.Length * extensionLength);
                for (int i = 0; i < extensionLength; i++)
                {
                    newList.AddRange(oList);
                }

                Texture[] newArray = new Texture[newList.Count];
                newArray = newList.ToArray<Texture>();
                attackTexturePack.OrientationTextures[orientationType] = newArray;
            }
        }

        /// <summary>
        /// A null or sneaking being is never in reach. Otherwise the attack zones get their
        /// coordinates refreshed before the intersection test, so the test uses the bearer's
        /// current position.
        /// </summary>
        public override bool IsBeingInReach(Being being)
        {
            if (being == null || being.IsSneaking())
            {
                return false;
            }
            currentAttackZones.UpdateCoordinates();
            return Zones.Intersect(currentAttackZones, 0, 0, being.Zones, 0, 0);
        }

        public override void OnStartUse()
        {
            // The bearer's own sound is stopped before the charge sound starts on it with loop
            // count -1; OnEndUse stops all sound tied to the bearer and then restarts its own
            // sound.
            bearer.StopSound();
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("cabinet foe attack"), Bearer, null, -1);
            _previousFramerate = bearer.TimeBetweenFrame;
            _previousSpeedType = bearer.SpeedType;
            Bearer.WalkSpeed = _walkSpeed;
            bearer.TimeBetweenFrame = _attackFramerate;
            // (-1, -1) cannot equal the bearer's position on the first Update, so that update
            // counts as movement and does not start the stall counter.
            _previousPosition = new Vector2(-1, -1);
            // Attacks are blocked and the behaviour machine is switched off for the whole charge;
            // OnEndUse turns the machine back on.
            bearer.BehaviourStateMachine.CanAttack = false;
            bearer.BehaviourStateMachine.Enabled = false;
            base.OnStartUse();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The walk is re-issued on every update in the current orientation. The speed is
            // WalkSpeed scaled by 0.001, e.g. a walk speed of 500 gives 0.5.
            Bearer.ActionMoveVector.ResetSingleFrameFlag();
            Bearer.ActionMoveVector.WalkAction = GameAction.GetWalkActionFromOrientation(Bearer.CurrentOrientation);
            Bearer.ActionMoveVector.Speed = Bearer.WalkSpeed * 0.001f;

            // Check Blocking object
            var blockingObject = Bearer.BlockingObject;
            // If there is a blocker, one of three cases applies: a movable actor or a being is
            // pushed; an actor that is neither stops the charge; a blocker with no actor also
            // stops the charge.
            if (blockingObject != null)
            {
                if (blockingObject.Actor != null)
                {
                    if (blockingObject.Movable || blockingObject.Actor is Being)
                    {
                        /* PUSHING MOVABLES */
                        var momentum = blockingObject.MovableMomentum;
                        var weight = blockingObject.MovableWeight;
                        // Beings are always pushed as MEDIUM weight and momentum, whatever their
                        // own movable settings are.
                        if (blockingObject.Actor is Being)
                        {
                            momentum = MovableType.MEDIUM;
                            weight = MovableType.MEDIUM;
                        }
                        // A movable with weight NONE is neither pushed nor damaged, and the charge
                        // goes on; only the stall check below can then end it.
                        if (weight != MovableType.NONE)
                        {
                            int cabinetCenterX = Bearer.Zones[0].CenterX;
                            int cabinetCenterY = Bearer.Zones[0].CenterY;
                            int movableCenterX = blockingObject.Actor.Zones[0].CenterX;
                            int movableCenterY = blockingObject.Actor.Zones[0].CenterY;
                            // The angle runs from the cabinet's first zone centre to the blocker's
                            // first zone centre, so the push points straight away from the
                            // cabinet, e.g. a blocker directly to the right gives 0 radians.
                            float computedAngle = (float) System.Math.Atan2(movableCenterY - cabinetCenterY, movableCenterX - cabinetCenterX);

                            var moveVector = new AngleMoveVector();
                            moveVector.Radian = computedAngle;
                            // Heavier objects are pushed more slowly (0.5 divided by the weight),
                            // and greater momentum gives a smaller SlowFactor. Every push lasts
                            // 500 ms.
                            moveVector.Speed = 0.5f / weight.Weight;
                            moveVector.SlowFactor = (float) (0.001 / momentum.Momentum);
                            moveVector.Duration = 500;
                            blockingObject.Actor.MoveVectors.Add(moveVector);

                            /* HITTING HERO */
                            if (blockingObject.Actor is Hero && GameTimer.TotalMilliseconds > _lastHeroHitTime + _heroGraceTime)
                            {
                                Logger.Debug("Cabinet hit");
                                _lastHeroHitTime = GameTimer.TotalMilliseconds;
                                ((Hero) blockingObject.Actor).ChangeLife(Bearer, -35, _fightCallback);
                            }
                        }
                    }
                    else
                    {
                        StopCharge();
                    }
                }
                else
                {
                    StopCharge();
                }
            }

            // Stall detection uses exact position equality. The counter goes 1, 2, 3, 4 over
            // unchanged updates, and the fourth stops the charge; any movement resets it to 0.
            if (_previousPosition.X == Bearer.X && _previousPosition.Y == Bearer.Y)
            {
                _previousPositionCount++;
                if (_previousPositionCount > 3)
                {
                    StopCharge();
                }
            }
            else
            {
                _previousPositionCount = 0;
            }
            // The position is stored after the comparison, so the next update checks against this
            // frame.
            _previousPosition = new Vector2(Bearer.X, Bearer.Y);
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Sound is stopped first and the bearer's own sound is replayed last, after the base class
        /// finishes ending the use. Animate and Loop are forced on so the bearer resumes its normal
        /// looping animation.
        /// </summary>
        public override void OnEndUse()
        {
            SoundMusicComponent.Instance.Stop(Bearer);
            bearer.SpeedType = _previousSpeedType;
            bearer.TimeBetweenFrame = _previousFramerate;
            bearer.Animate = true;
            bearer.Loop = true;
            Bearer.BehaviourStateMachine.Enabled = true;
            base.OnEndUse();
            bearer.PlaySound();
        }

        /// <summary>
        /// StopCharge can run more than once in the same update, once from the blocking check and
        /// once from the stall check. It triggers the STOP transition, copies the cooldown into
        /// AttackTimeout and clears the target. When the walk state is a BehaviourStateWalkBase, it
        /// also turns watching off, resets the machine to its default state and turns watching back
        /// on 10000 ms later through the timer.
        /// </summary>
        private void StopCharge()
        {
            _previousPositionCount = 0;
            Bearer.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
            BehaviourStateMachine bsm = Bearer.BehaviourStateMachine;
            bsm.AttackTimeout = CooldownTime;
            bsm.TargetBeing = null;
            if (bsm.StateBaseWalk is BehaviourStateWalkBase)
            {
                ((BehaviourStateWalkBase)bsm.StateBaseWalk).IsWatchingState = false;
                bsm.ResetToDefaultState();

                TimerComponent.Instance.AddTimedCallback(10000, () =>
                {
                    ((BehaviourStateWalkBase)bsm.StateBaseWalk).IsWatchingState = true;
                });
            }
        }

        /// <summary>
        /// There is never a hit frame; all damage comes from the blocking check in Update.
        /// </summary>
        public override bool IsHitFrame(int frame)
        {
            return false;
        }

        public override string BaseTextureName
        {
            get { return "foe_cabinet_charge"; }
        }

        public override FightCallback FightCallback
        {
            get { return _fightCallback; }
        }
    }
}
