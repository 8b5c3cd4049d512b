/*
 * Makes a being search around an anchor tile for a limited time before giving up. A timeout is
 * rolled when the state is entered from a spot state. Elapsed time is added up from this state's
 * own updates and, through a private listener on the inherited walk-target sub-state, from time
 * spent in that sub-state. Once the total reaches the timeout, the TIMEOUT transition is fired.
 * Walk area, walk time and wait time are re-rolled on every entry.
 */
using game.expression;
using game.component;
using game.fsm.core;
using game.logger;
using game.util;

namespace game.fsm.behaviour
{
    public class BehaviourStateCheckAround : BehaviourStateWalkAround
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BehaviourStateCheckAround));

        /// <summary>
        /// Milliseconds counted toward the timeout. Only InitCheck resets it.
        /// </summary>
        protected int timer;
        protected int timeout;
        /// <summary>
        /// Walk-target time handed over by the listener on exit. It is added into timer on the next
        /// update and then cleared.
        /// </summary>
        protected int timerWalkTarget;

        public int CHECK_WALK_ZONE_STATIC = 1;
        public int CHECK_WALK_ZONE_RANDOM = 3;
        public int CHECK_TIME_WALK_STATIC = 1000;
        public int CHECK_TIME_WALK_RANDOM = 1000;
        public int CHECK_TIME_WAIT_STATIC = 500;
        public int CHECK_TIME_WAIT_RANDOM = 500;
        public int CHECK_TIMEOUT_STATIC = 5000;
        public int CHECK_TIMEOUT_RANDOM = 20000;

        public BehaviourStateCheckAround(BehaviourStateMachine stateMachine) : base(stateMachine, true)
        {
            // Swaps the walk-target sub-state's inherited listener for one that feeds its running
            // time into timer. The old listener is removed first so the two are never registered
            // together.
            StateWalkTarget.StateListeners.Remove(StateListener);
            StateListener = new InnerStateListener(this);
            StateWalkTarget.StateListeners.Add(StateListener);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            // Example: with timer at 4800 and timeout at 5000, an update of 100 ms plus 150 ms
            // carried over from walk-target gives 5050. That reaches the timeout, so OnUpdate
            // returns false without running the base walk logic.
            timer += elapsedMilliseconds + timerWalkTarget;
            timerWalkTarget = 0;
            if (CheckTimeout())
            {
                return false;
            }
            return base.OnUpdate(elapsedMilliseconds);
        }

        public bool CheckTimeout()
        {
            Logger.Debug("Checking timeout : this.timer {0} >= this.timeout {1} : {2}", timer, timeout, (timer >= timeout));
            if (timer >= timeout)
            {
                if (Game.Debug)
                {
                    Parent.Expression.ExpressionType = ExpressionType.NO_EXPRESSION;
                    TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent, true);
                }
                StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
                return true;
            }
            return false;
        }

        public void InitCheck()
        {
            timer = 0;
            // With the defaults the timeout is at least 5000 ms, plus a random extra bounded by
            // 20000.
            timeout = CHECK_TIMEOUT_STATIC + RandomUtil.Random(CHECK_TIMEOUT_RANDOM);
        }

        public override bool OnEntry(IState previousState)
        {
            // Only an entry from a spot state clears the target, anchors the walk at the current
            // tile and restarts the timer. Entries from any other state keep the running timer and
            // the previous anchor.
            if (previousState is BehaviourStateSpotBase)
            {
                Logger.Debug("Entering CheckAround state, resetting target being to null and use current position to walk around");
                StateMachine.TargetBeing = null;
                BaseTileX = Parent.TileX;
                BaseTileY = Parent.TileY;
                InitCheck();
            }
            if (Game.Debug)
            {
                Parent.Expression.ExpressionType = ExpressionType.QUESTION;
                TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent, true);
            }
                
            StateMachine.Watch.Reset();
            WalkArea = CHECK_WALK_ZONE_STATIC + RandomUtil.Random(CHECK_WALK_ZONE_RANDOM);
            WalkTime = CHECK_TIME_WALK_STATIC + RandomUtil.Random(CHECK_TIME_WALK_RANDOM);
            WaitTime = CHECK_TIME_WAIT_STATIC + RandomUtil.Random(CHECK_TIME_WAIT_RANDOM);
            WaitChrono = 0;
            return false;
        }

        public override string Name => "Check Around";

        private class InnerStateListener : IStateListener
        {
            private readonly BehaviourStateCheckAround _state;

            /// <summary>
            /// Milliseconds spent in walk-target, counted by OnStateUpdate.
            /// </summary>
            protected int walkChrono;

            public InnerStateListener(BehaviourStateCheckAround state)
            {
                this._state = state;
            }

            IState IStateListener.State => _state.StateWalkTarget;

            public void OnStateInit()
            {

            }

            bool IStateListener.OnStateEntry(IState previousState)
            {
                if (LogManager.IsDebug)
                {
                    Logger.Debug("WalkTarget Listener : Entry from state {0}, walked {1}", previousState, walkChrono);
                }
                // On walk-target entry the counted time is added to the owner's timer, and the
                // timeout may fire right away, before the count is cleared.
                _state.timer += walkChrono;
                if (LogManager.IsDebug)
                {
                    Logger.Debug("WalkTarget Listener : Entry from state {0}, timer {1} += walkchrono {2}", previousState, _state.timer, walkChrono);
                }
                _state.CheckTimeout();
                walkChrono = 0;
                return false;
            }

            bool IStateListener.OnStateUpdate(int elapsedMilliseconds)
            {
                walkChrono += elapsedMilliseconds;
                return false;
            }

            bool IStateListener.OnStateExit(IState nextState)
            {
                if (LogManager.IsDebug)
                {
                    Logger.Debug("WalkTarget Listener : Exit to state {0}, walked {1}", nextState, walkChrono);
                }
                // Hands the time to the owner instead of adding it directly; the owner adds it on
                // its next OnUpdate.
                _state.timerWalkTarget = walkChrono;
                return true;
            }
        }
    }
}
