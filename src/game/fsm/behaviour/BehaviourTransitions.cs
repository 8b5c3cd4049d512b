/*
 * Defines the named transitions that behaviour states use, as shared static instances, so code
 * that registers a transition and code that triggers it refer to the same object.
 */
namespace game.fsm.behaviour
{
	public class BehaviourTransitions
	{
		public static readonly BehaviourTransition DETECT = new BehaviourTransition("detect");

		public static readonly BehaviourTransition WARN = new BehaviourTransition("warn");

		public static readonly BehaviourTransition TIMEOUT = new BehaviourTransition("timeout");

		public static readonly BehaviourTransition ATTACK = new BehaviourTransition("attack");

		public static readonly BehaviourTransition TARGET = new BehaviourTransition("target");

		public static readonly BehaviourTransition BLOCKED = new BehaviourTransition("blocked");

		public static readonly BehaviourTransition TRACK = new BehaviourTransition("track");

		public static readonly BehaviourTransition DIE = new BehaviourTransition("die");
	}
}
