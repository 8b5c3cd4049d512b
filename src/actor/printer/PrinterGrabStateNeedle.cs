/*
 * Second step of the grab. It plays the up or down needle animation, matching the vertical
 * orientation chosen in Grabbing, with the needle sound. It fires ATTACK when that animation ends.
 * The machine also wires ESCAPE from this state to Release.
 */
using Microsoft.Xna.Framework;
using game.component;
using game.fsm.core;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;

namespace game.actor.printer
{
    public class PrinterGrabStateNeedle : PrinterGrabState
    {
        private readonly TexturePack _needleDownTexturePack;
        private readonly TexturePack _needleUpTexturePack;

        public PrinterGrabStateNeedle(PrinterGrabStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
            _needleDownTexturePack = TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_needle_down", Parent);
            _needleUpTexturePack = TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_needle_up", Parent);
        }

        public override bool OnEntry(IState previousState)
        {
            // Uses the same DOWN or UP choice as Grabbing, so the sprite keeps facing the same
            // way.
            var needleAnimationOrientation = PrinterGrabStateMachine.grabVerticalOrientation == OrientationType.DOWN
                ? _needleDownTexturePack
                : _needleUpTexturePack;

            // The completion callback drives the move to Attack.
            Parent.PlayAnimation(needleAnimationOrientation, true, () =>
            {
                // animation terminated
                PrinterGrabStateMachine.TriggerTransition(PrinterGrabTransitions.ATTACK);
            });

            // fx
            Parent.ActorStateMachine.StopWalkingSound();
            SoundMusicComponent.Instance.Play(Parent.soundNeedle, Parent);

            return base.OnEntry(previousState);
        }
    }
}
