/*
 * Makes a being wander randomly around the tile it stands on for a limited time, then fire
 * TIMEOUT. Every entry clears the target being, anchors the walk at the current tile, restarts the
 * timer with a freshly rolled timeout, and re-rolls walk area, walk time and wait time. Each
 * update adds the elapsed time and checks the timeout before handing over to the random-walk base.
 */
using game.expression;
using game.component;
using game.fsm.core;
using game.logger;
using game.util;

namespace game.fsm.behaviour
{
    public class BehaviourStateCheckRandom : BehaviourStateWalkRandom
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BehaviourStateCheckAround));

        protected int timer;
        protected int timeout;
        protected int timerWalkTarget;

        /// <summary>
        /// With these defaults the walk area is 3 plus a random extra bounded by 3. Each field can
        /// be changed per instance before the state is entered.
        /// </summary>
        public int CHECK_WALK_ZONE_STATIC = 3;
        public int CHECK_WALK_ZONE_RANDOM = 3;
        public int CHECK_TIME_WALK_STATIC = 1200;
        public int CHECK_TIME_WALK_RANDOM = 2000;
        public int CHECK_TIME_WAIT_STATIC = 800;
        public int CHECK_TIME_WAIT_RANDOM = 800;
        public int CHECK_TIMEOUT_STATIC = 5000;
        public int CHECK_TIMEOUT_RANDOM = 20000;
        
        public BehaviourStateCheckRandom(BehaviourStateMachine stateMachine) : base(stateMachine, true)
        {

        }

        public override bool OnEntry(IState previousState)
        {
            Logger.Debug("Entering Check Random state, resetting target being to null and use current position to walk around");
            StateMachine.TargetBeing = null;
            BaseTileX = Parent.TileX;
            BaseTileY = Parent.TileY;
            InitCheck();
            if (Game.Debug)
            {
                Parent.Expression.ExpressionType = ExpressionType.QUESTION;
                TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent, true);
            }
                
            StateMachine.Watch.Reset();
            WalkArea = CHECK_WALK_ZONE_STATIC + RandomUtil.Random(CHECK_WALK_ZONE_RANDOM);
            WalkTime = CHECK_TIME_WALK_STATIC + RandomUtil.Random(CHECK_TIME_WALK_RANDOM);
            WaitTime = CHECK_TIME_WAIT_STATIC + RandomUtil.Random(CHECK_TIME_WAIT_RANDOM);
            return false;
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            timer += elapsedMilliseconds + timerWalkTarget;
            // When the timeout fires, TIMEOUT has already been triggered, and returning false
            // skips the base walk update.
            if (CheckTimeout())
            {
                return false;
            }
            return base.OnUpdate(elapsedMilliseconds);
        }

        public bool CheckTimeout()
        {
            // The debug message is only built when debug logging is enabled.
            if (LogManager.IsDebug)
            {
                Logger.Debug("Checking timeout : this.timer {0} >= this.timeout {1} : {2}", timer, timeout, (timer >= timeout));
            }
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
            // With the defaults the timeout is 5000 ms plus a random extra bounded by 20000 ms.
            timeout = CHECK_TIMEOUT_STATIC + RandomUtil.Random(CHECK_TIMEOUT_RANDOM);
        }
        
        public override string Name => "Check Random";
    }
}
