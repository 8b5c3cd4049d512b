using game.actor;
using game.fsm.core;

namespace game.fsm.behaviour
{
	public class DeathChange : AnimationPackChange
	{
		private readonly FightingBeing _being;

		public DeathChange(FightingBeing being) : base(being.BehaviourStateMachine, being, null, false, BehaviourTransitions.DIE, null, null, null, null)
		{
			_being = being;

			// change texture when dead
			getAnimationTexturesCallback = () => { return being.DeadTexturePack; }; //when it starts!

			// animate one frame only
			innerEndTransitionCallback = () =>
			{
				// Holding the last frame with animation off leaves the being on its final death
				// frame.
				being.CurrentFrame = being.Textures.Length - 1; //stop!
				being.Animate = false;
			};
		}
	}
}
