using game.fsm.behaviour;
using game.fsm.core;
using game.fsm.move.actor;
using game.logger;
using game.sound;
using game.texture;

namespace game.actor.revil
{
    /// <summary>
    /// Base of the Revil states. A state with a duration stops Revil's behaviour, shows its texture pack and plays its
    /// sound, then goes back to idle once the duration is over.
    /// </summary>
    public class RevilState : State
    {
        protected TexturePack texturePack;
        protected SoundFx sound;
        protected int duration;
        private int _remainingTime;

        protected Revil Parent => ((RevilStateMachine) StateMachine).Parent;

        public RevilState(RevilStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            _remainingTime = duration;
            if (duration > 0)
            {
                Parent.BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
                Parent.BehaviourStateMachine.Enabled = false;
                Parent.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
                Parent.ActorStateMachine.StopWalkingSound();

                Parent.SetTexturePack(texturePack ?? Parent.StillTexturePack);
                Parent.Animate = true;
                Parent.Loop = true;
                SoundMusicComponent.Instance.Play(sound, Parent);
            }

            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (duration > 0)
            {
                _remainingTime -= elapsedMilliseconds;
                if (_remainingTime <= 0)
                {
                    StateMachine.TriggerTransition(RevilTransitions.IDLE);
                }
            }

            return base.OnUpdate(elapsedMilliseconds);
        }
    }
}
