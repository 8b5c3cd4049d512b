/*
 * Pushing state. While the hero walks straight into a pushable actor, this state gives that actor
 * a move vector for one frame, with speed scaled down by the actor's weight. It sends OnPushStart
 * and OnPushEnd as the actor starts and stops moving. pushFlag records whether a start has been
 * sent without a matching end. If contact is lost, the state waits for a short timeout before
 * returning to moving. On exit, it adds a slowing momentum vector to the actor in the last push
 * direction.
 */
using game.action;
using game.fsm.core;
using game.physic;
using game.texture;
using game.actor;
using game.interactive;

namespace game.fsm.move.hero
{
    public class HeroStatePushing : HeroState
    {
        /// <summary>
        /// Grace period, in milliseconds, during which the hero may lose contact before the MOVE
        /// transition fires.
        /// </summary>
        protected static int TIMEOUT = 200;

        /// <summary>
        /// Reset to TIMEOUT on each frame in which an actor is pushed, and counted down by elapsed
        /// time while nothing is pushed.
        /// </summary>
        protected int timeout;
        protected Actor pushedActor;
        protected bool pushFlag;
        /// <summary>
        /// The last walk action that pushed an actor. It gives the direction of the momentum vector
        /// added on exit.
        /// </summary>
        protected GameAction lastWalkAction;

        public HeroStatePushing(HeroStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.PixelPerfect = false;
            Parent.Loop = true;
            // Parent.PushedActor must be non-null on entry because OnPushStart is called on it
            // straight away. HeroStateMoving only triggers PUSH when it is set.
            pushedActor = Parent.PushedActor;
            pushFlag = true;
            pushedActor.InteractiveObject.OnPushStart(Parent);

            return base.OnEntry(previousState);
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.PushTexturePack;
            }
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            // Same consumption of the queued walk action as in the moving state, but without the
            // sprint and push checks.
            if (Parent.NextWalkAction != null)
            {
                Parent.CurrentWalkAction = Parent.NextWalkAction;
                Parent.NextWalkAction = null;
                HandleMoveActionForMove(elapsedMilliseconds);
                HandleMoveActionForOrientation(elapsedMilliseconds);
            }
            else
            {
                Parent.CurrentWalkAction = null;
                StateMachine.TriggerTransition(HeroTransitions.STOP);
            }
            HandleMoveVectors(elapsedMilliseconds);

            return false;
        }

        protected override bool HandleMoveActionForMove(int elapsedMilliseconds)
        {
            // The push logic runs only when the base reports that it handled the move.
            if (base.HandleMoveActionForMove(elapsedMilliseconds))
            {
                // Diagonal walking cannot push, so the hero goes back to moving.
                if (Parent.CurrentWalkAction.IsDiagonal)
                {
                    StateMachine.TriggerTransition(HeroTransitions.MOVE);
                }
                else
                {
                    Actor currentActor = Parent.PushedActor;
                    // When contact switches to a different actor, the old actor gets OnPushEnd
                    // before the new actor is tracked, but only if a start had been sent to the
                    // old actor.
                    if (pushedActor != null && currentActor != pushedActor && pushFlag)
                    {
                        pushFlag = false;
                        pushedActor.InteractiveObject.OnPushEnd(Parent);
                    }
                    pushedActor = currentActor;
                    if (pushedActor != null)
                    {
                        UpdatePushActorEvent();
                        timeout = TIMEOUT;
                        WalkActionMoveVector mv = new WalkActionMoveVector();
                        mv.SingleFrame = true;
                        mv.ResetSingleFrameFlag();
                        mv.WalkAction = Parent.CurrentWalkAction;
                        // Example: a WalkSpeed of 100 and a Weight of 2 give 100 × 0.001 / 2 =
                        // 0.05. Heavier actors move more slowly.
                        mv.Speed = Parent.WalkSpeed * 0.001f / pushedActor.InteractiveObject.MovableWeight.Weight;
                        pushedActor.MoveVectors.Add(mv);

                        lastWalkAction = Parent.CurrentWalkAction;
                    }
                    else
                    {
                        // With 16 ms frames, the timeout drops from 200 to 8 after 12 frames and
                        // reaches -8 on the 13th, which triggers the recheck. MOVE fires only if
                        // PushedActor is still null at that point.
                        timeout -= elapsedMilliseconds;
                        if (timeout <= 0)
                        {
                            pushedActor = Parent.PushedActor;
                            if (pushedActor == null)
                            {
                                StateMachine.TriggerTransition(HeroTransitions.MOVE);
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public override bool OnExit(IState nextState)
        {
            // Example: a Momentum of 2 gives a third argument of 1000 and a SlowFactor of 0.0001 /
            // 2 = 0.00005. No vector is added for MovableType.NONE.
            if (pushedActor != null)
            {
                MovableType movableType = pushedActor.InteractiveObject.MovableMomentum;
                if (movableType != MovableType.NONE)
                {
                    WalkActionMoveVector mv = new WalkActionMoveVector(lastWalkAction, Parent.WalkSpeed * 0.001f / pushedActor.InteractiveObject.MovableWeight.Weight, (long) (movableType.Momentum * 500f));
                    mv.SlowFactor = (float) (0.0001 / movableType.Momentum);
                    pushedActor.MoveVectors.Add(mv);
                }

                // OnPushEnd is sent on exit whenever an actor is held, whatever pushFlag was.
                pushFlag = false;
                pushedActor.InteractiveObject.OnPushEnd(Parent);
            }
            pushedActor = null;
            lastWalkAction = null;

            return base.OnExit(nextState);
        }

        /// <summary>
        /// Keeps the push notifications matched to the actor's actual motion. An actor whose
        /// MoveValue is zero on both axes while a push is flagged gets OnPushEnd. An actor that
        /// moves again while unflagged gets OnPushStart.
        /// </summary>
        private void UpdatePushActorEvent()
        {
            if (pushedActor != null)
            {
                float[] expected = pushedActor.MoveValue;

                if (pushFlag)
                {
                    if (expected[0] == 0 && expected[1] == 0)
                    {
                        pushFlag = false;
                        pushedActor.InteractiveObject.OnPushEnd(Parent);
                    }
                }
                else
                {
                    if (expected[0] != 0 || expected[1] != 0)
                    {
                        pushFlag = true;
                        pushedActor.InteractiveObject.OnPushStart(Parent);
                    }
                }
            }
        }
    }
}
