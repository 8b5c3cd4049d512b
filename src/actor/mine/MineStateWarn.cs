/*
 * While warning, the mine shows the warn pack and a red light, and on each update tests the hero
 * from the innermost zone outward. The explode zone triggers EXPLODE; the warn zone plays a beep
 * on the mine's channel if nothing is already playing there; the detect zone drops back to DETECT;
 * otherwise the mine goes to IDLE. Only the hero counts here, and an off mine always goes to IDLE.
 * The beep stops on exit.
 */
using game.fsm.core;
using game.logger;
using game.sound;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.actor.mine
{
    public class MineStateWarn : MineState
    {
        public MineStateWarn(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
            color = new Color(255, 51, 51);
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.SetTexturePack(Parent.PackWarn);
            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.On && TestDetect(Parent.zonesExplode, true, true))
            {
                StateMachine.TriggerTransition(MineTransitions.EXPLODE);
            }
            else if (Parent.On && TestDetect(Parent.zonesWarn, true, true))
            {
                SoundFx beep = SoundMusicComponent.Instance.GetSound("mine beep");
                // The beep starts only when the mine's Id channel is silent, so it repeats without
                // overlapping.
                if (!SoundMusicComponent.Instance.IsSoundChannelPlaying(Parent.Id))
                {
                    SoundMusicComponent.Instance.Play(beep, Parent, Parent.Id, 0, null);
                }
            }
            else if (Parent.On && TestDetect(Parent.zonesDetect, true, true))
            {
                StateMachine.TriggerTransition(MineTransitions.DETECT);
            }
            else
            {
                StateMachine.TriggerTransition(MineTransitions.IDLE);
            }
            collidingObjects.Clear();
            return base.OnUpdate(elapsedMilliseconds);
        }

        public override bool OnExit(IState nextState)
        {
            SoundMusicComponent.Instance.Stop(SoundMusicComponent.Instance.GetSound("mine beep"), Parent);
            return base.OnExit(nextState);
        }
    }
}
