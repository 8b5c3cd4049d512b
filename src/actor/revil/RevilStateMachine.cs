using game.fsm.core;
using game.logger;

namespace game.actor.revil
{
    public class RevilStateMachine : StateMachine
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(RevilStateMachine));

        private readonly Revil parent;

        protected RevilStateIdle stateIdle;
        protected RevilStateLaughing stateLaughing;
        protected RevilStateEating stateEating;

        public RevilStateMachine(Revil parent) : this(parent, Logger)
        {
        }

        public RevilStateMachine(Revil parent, Logger logger) : base(logger)
        {
            this.parent = parent;

            CreateStates();
            InitStates();
        }

        public override bool CreateStates()
        {
            stateIdle = new RevilStateIdle(this, Logger);
            stateLaughing = new RevilStateLaughing(this, Logger);
            stateEating = new RevilStateEating(this, Logger);
            return true;
        }

        public override bool InitStates()
        {
            AddState(stateIdle, true)
                .SetTransition(RevilTransitions.LAUGH, stateLaughing)
                .SetTransition(RevilTransitions.EAT, stateEating);

            AddState(stateLaughing)
                .SetTransition(RevilTransitions.EAT, stateEating)
                .SetTransition(RevilTransitions.IDLE, stateIdle);

            AddState(stateEating)
                .SetTransition(RevilTransitions.IDLE, stateIdle);

            return base.InitStates();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            CurrentState.OnUpdate(elapsedMilliseconds);
        }

        public Revil Parent => parent;
    }
}
