using game.fsm.core;

namespace game.fsm.behaviour
{
	/// <summary>
	/// transition between behaviour states
	/// </summary>
	public class BehaviourTransition : Transition
	{
		/// <summary>
		/// Protected internal access limits construction to this assembly or to subclasses.
		/// </summary>
		protected internal BehaviourTransition(string name) : base(name)
		{
		}
	}
}
