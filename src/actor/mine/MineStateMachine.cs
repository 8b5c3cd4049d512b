/*
 * MineStateMachine creates the six mine states in its constructor and wires their transitions.
 * Idle goes to detect, detect to warn, and warn to exploding; each of these can return to idle.
 * Deactivating is reached from warn or exploding, and idle can jump straight to deactivated, which
 * has no way out. Update runs the base update and then the current state's OnUpdate.
 */
using game.fsm.core;
using game.logger;

namespace game.actor.mine
{
	public class MineStateMachine : StateMachine
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(MineStateMachine));

		/// <summary>
		/// Both strings are compared with InteractiveObject.State: MineStatic.AfterRestore writes
		/// STATE_ALIVE, and IsDeactivated tests for STATE_DEACTIVATED.
		/// </summary>
		protected internal static readonly string STATE_ALIVE = "idle";
		protected internal static readonly string STATE_DEACTIVATED = "deactivated";
		private readonly MineStatic parent;
		protected MineStateIdle stateIdle;
		protected MineStateDetect stateDetect;
		protected MineStateWarn stateWarn;
		protected MineStateExploding stateExploding;
		protected MineStateDeactivating stateDeactivating;
		protected MineStateDeactivated stateDeactivated;

		public MineStateMachine(MineStatic parent) : this(parent, Logger)
		{
		}

		public MineStateMachine(MineStatic parent, Logger logger) : base(logger)
		{
			// parent is assigned before the states are created because state constructors, such as
			// the exploding one, read Parent.
			this.parent = parent;
			this.parent.SetTexturePack(this.parent.PackIdle);

			// CreateStates must run before InitStates, since InitStates wires the fields that
			// CreateStates fills.
			CreateStates();
			InitStates();
		}

		public override bool CreateStates()
		{
			stateIdle = new MineStateIdle(this, Logger);
			stateDetect = new MineStateDetect(this, Logger);
			stateWarn = new MineStateWarn(this, Logger);
			stateExploding = new MineStateExploding(this, Logger);
			stateDeactivating = new MineStateDeactivating(this, Logger);
			stateDeactivated = new MineStateDeactivated(this, Logger);
			return true;
		}

		public override bool InitStates()
		{
			AddState(stateIdle, true)
				.SetTransition(MineTransitions.DETECT, stateDetect)
				.SetTransition(MineTransitions.DEACTIVATED, stateDeactivated);

			AddState(stateDetect)
				.SetTransition(MineTransitions.WARN, stateWarn)
				.SetTransition(MineTransitions.IDLE, stateIdle);

			AddState(stateWarn)
				.SetTransition(MineTransitions.DEACTIVATE, stateDeactivating)
				.SetTransition(MineTransitions.EXPLODE, stateExploding)
				.SetTransition(MineTransitions.DETECT, stateDetect)
				.SetTransition(MineTransitions.IDLE, stateIdle);

			AddState(stateDeactivating)
				.SetTransition(MineTransitions.DEACTIVATED, stateDeactivated);

			AddState(stateDeactivated);

			// Besides IDLE, an explosion can be followed by DEACTIVATE.
			AddState(stateExploding)
				.SetTransition(MineTransitions.IDLE, stateIdle)
				.SetTransition(MineTransitions.DEACTIVATE, stateDeactivating);

			return base.InitStates();
		}

		public override void Update(int elapsedMilliseconds)
		{
			base.Update(elapsedMilliseconds);
			CurrentState.OnUpdate(elapsedMilliseconds);
		}

		public new MineStatic Parent
		{
			get { return parent; }
		}

		public MineStateExploding StateExploding
		{
			get { return stateExploding; }
		}
	}
}
