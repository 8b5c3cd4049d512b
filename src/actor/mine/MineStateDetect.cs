/*
 * While detecting, the mine shows its detect pack and a green light. If the mine is on and the
 * hero enters the warn zone, it goes to WARN; if no enabled Being is left in the detect zone, it
 * goes back to IDLE.
 */
using game.fsm.core;
using game.logger;
using game.sound;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.actor.mine
{
    public class MineStateDetect : MineState
    {
        public MineStateDetect(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
            color = new Color(102, 204, 102);
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.SetTexturePack(Parent.PackDetect);
            // The eye sound is skipped on the first entry (null previous state), when falling back
            // from Warn, and for a mine that is already deactivated.
            if (previousState != null && !(previousState is MineStateWarn) && !Parent.IsDeactivated)
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("Mine Eye"), Parent, null, 0, null);
            }
            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.On && TestDetect(Parent.zonesWarn, true, true))
            {
                StateMachine.TriggerTransition(MineTransitions.WARN);
            }
            else
            {
                // This fallback also runs when the mine is off, so an off mine returns to idle
                // once no enabled Being remains in the detect zone.
                if (!TestDetect(Parent.zonesDetect, false, true))
                {
                    StateMachine.TriggerTransition(MineTransitions.IDLE);
                }
            }
            collidingObjects.Clear();
            return base.OnUpdate(elapsedMilliseconds);
        }
    }
}
