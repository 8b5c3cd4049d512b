/*
 * Base for the behaviour states of a being. It ties each state to the being that owns its
 * BehaviourStateMachine and exposes that machine under its concrete type. It forwards the target
 * being to the machine, and when debug drawing is on, each update shows the state's name above the
 * being.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.logger;

namespace game.fsm.behaviour
{
    public abstract class BehaviourState : State
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BehaviourState));

        private readonly Being _parent;

        public BehaviourState(BehaviourStateMachine stateMachine) : base(stateMachine, Logger)
        {
            // The parent is read once, at construction.
            _parent = stateMachine.Parent;
        }

        /// <returns>the name of the state, used in the GameDebugScreen</returns>
        public abstract string Name
        {
            get;
        }

        public static bool IsASpotState(IState state)
        {
            // A walk-blocked state counts as a spot state when its sibling walk state does. The
            // check recurses through any chain of blocked states.
            return state is BehaviourStateSpotBase || (state is BehaviourStateWalkBlocked && IsASpotState(((BehaviourStateWalkBlocked)state).siblingStateWalkState));
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Game.DrawDebug)
            {
                VisualDebugComponent.Instance.DrawText(Parent.CenterX, Parent.Y, Name);
            }
            return base.OnUpdate(elapsedMilliseconds);
        }

        public Being Parent => _parent;

        public virtual bool IsWatchingState
        {
            // No state is a watching state unless a subclass overrides this, and the setter
            // discards its value.
            get
            {
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// Delegate getter and setter of the target being to the state machine.
        /// </summary>
        /// <value>the being the parent of this state machine is looking for</value>
        protected internal Being TargetBeing
        {
            get
            {
                return StateMachine.TargetBeing;
            }
            set
            {
                StateMachine.TargetBeing = value;
            }
        }

        public new BehaviourStateMachine StateMachine
        {
            get
            {
                // Hides the base property with the concrete machine type. The cast holds because
                // the constructor only accepts a BehaviourStateMachine.
                return (BehaviourStateMachine) base.StateMachine;
            }
        }
    }
}
