using System.Collections.Generic;
using game.fsm.core;
using game.logger;

namespace game.actor.mimic
{
    public class MimicStateMachine : StateMachine
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MimicStateMachine));

        private readonly Mimic parent;

        // the mimics this machine keeps hidden (its parent while it is hidden still)
        protected internal readonly List<Mimic> mimic = new List<Mimic>();

        protected MimicStateHiddenStill stateHiddenStill;
        protected MimicStateAttacking stateAttacking;
        protected MimicStateDead stateDead;

        public MimicStateMachine(Mimic parent) : this(parent, Logger)
        {
        }

        public MimicStateMachine(Mimic parent, Logger logger) : base(logger)
        {
            this.parent = parent;

            CreateStates();
            InitStates();
        }

        public override bool CreateStates()
        {
            stateHiddenStill = new MimicStateHiddenStill(this, Logger);
            stateAttacking = new MimicStateAttacking(this, Logger);
            stateDead = new MimicStateDead(this, Logger);
            return true;
        }

        public override bool InitStates()
        {
            AddState(stateHiddenStill, true)
                .SetTransition(MimicTransitions.ATTACK, stateAttacking)
                .SetTransition(MimicTransitions.SEARCH, stateHiddenStill);

            AddState(stateAttacking)
                .SetTransition(MimicTransitions.DIE, stateDead)
                .SetTransition(MimicTransitions.SEARCH, stateHiddenStill);

            AddState(stateDead);

            return base.InitStates();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            CurrentState.OnUpdate(elapsedMilliseconds);
        }

        public Mimic Parent => parent;
    }
}
