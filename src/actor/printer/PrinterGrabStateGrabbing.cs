/*
 * First active step of the printer's grab attack. On entry it halts the printer's behaviour and
 * actor state machines and freezes the hero, marking him attacked. It sets the grab orientations
 * from where the hero stands relative to the grab zone, then plays the up or down grab animation
 * and sound; the animation's end fires NEEDLE. Each update eases the hero toward a point beside
 * the printer, and animation frame 2 hides him. Exit restores the printer's frame timing and the
 * hero's speed.
 */
using Microsoft.Xna.Framework;
using game.action;
using game.component;
using game.fsm.behaviour;
using game.fsm.core;
using game.fsm.move.actor;
using game.interaction.behaviour;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.zone;

namespace game.actor.printer
{
    public class PrinterGrabStateGrabbing : PrinterGrabState
    {
        /// <summary>
        /// Chosen by the vertical grab orientation set in OnEntry.
        /// </summary>
        private readonly TexturePack _grabDownTexturePack;
        private readonly TexturePack _grabUpTexturePack;

        public PrinterGrabStateGrabbing(PrinterGrabStateMachine stateMachine, Logger logger) : base(stateMachine,
            logger)
        {
            _grabDownTexturePack = TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_grab_down", Parent);
            _grabUpTexturePack = TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_grab_up", Parent);
        }

        public override bool OnEntry(IState previousState)
        {
            // need to stop behaviour and actor (we don't want to signal we are grabbing while we are idle
            Parent.BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
            // Disabling only after triggering TIMEOUT and STOP leaves both machines in a settled
            // state. The Idle state re-enables them.
            Parent.BehaviourStateMachine.Enabled = false;
            Parent.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
            Parent.ActorStateMachine.Enabled = false;

            // IsAttacked blocks another grab from Idle and hits from PrinterPee until the Stop
            // state clears it.
            var hero = InteractivesComponent.Instance.GetHero();
            hero.IsAttacked = true;
            hero.ActorStateMachine.TriggerTransition(ActorTransitions.FREEZE);
            hero.ActorStateMachine.StopWalkingSound();
            // The deltas run from the hero's first zone center to the grab zone center. For
            // example, with the grab zone at (100,50) and the hero at (80,70), deltaX is 20 (LEFT)
            // and deltaY is -20 (UP); a delta of zero picks LEFT or DOWN.
            var heroCenter = hero.Zones[0];
            var printerCenter = PrinterGrabStateMachine.grabZone;
            var deltaX = printerCenter.CenterX - heroCenter.CenterX;
            var deltaY = printerCenter.CenterY - heroCenter.CenterY;

            PrinterGrabStateMachine.grabVerticalOrientation = deltaY >= 0 ? OrientationType.DOWN : OrientationType.UP;
            PrinterGrabStateMachine.grabHorizontalOrientation = deltaX >= 0 ? OrientationType.LEFT : OrientationType.RIGHT;

            // correct orientation
            Parent.SetCurrentOrientation(PrinterGrabStateMachine.grabHorizontalOrientation);

            // Needle and Release read the same vertical orientation, so all three animations share
            // the grab direction.
            var grabAnimationOrientation = PrinterGrabStateMachine.grabVerticalOrientation == OrientationType.DOWN
                ? _grabDownTexturePack
                : _grabUpTexturePack;

            // The looping flag is passed as true, but the completion callback is what advances the
            // machine to Needle.
            Parent.PlayAnimation(grabAnimationOrientation, true, () =>
            {
                // animation terminated
                PrinterGrabStateMachine.TriggerTransition(PrinterGrabTransitions.NEEDLE);
            });
            // play grab animation
            Parent.TimeBetweenFrame = (int) (Actor.AnimateSpeed * .75f);
            // play grab sound
            Parent.ActorStateMachine.StopWalkingSound();
            // Stops the chase sound so it does not play over the grab sound.
            SoundMusicComponent.Instance.Stop(Parent.soundChase, Parent);
            SoundMusicComponent.Instance.Play(Parent.soundGrab, Parent);

            return base.OnEntry(previousState);
        }

        /// <summary>
        /// Each update moves the hero 1/16 of the remaining distance to the drag point, so he slows
        /// as he closes in. For example, with the target X at 200 and the hero at 120, he moves to
        /// 125. The step depends on update count, not elapsed time.
        /// </summary>
        public override bool OnUpdate(int elapsedMilliseconds)
        {
            // update hero position to the center if the printer during grabbing
            var hero = InteractivesComponent.Instance.GetHero();
            var printerCenter = Parent.Zones[0];
            var localX = printerCenter.CenterX + PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation() * GrabDragDistance;
            var localY = printerCenter.CenterY + PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation() * GrabDragDistance;

            hero.X += (localX - hero.X) / 16;
            hero.Y += (localY - hero.Y) / 16;

            return base.OnUpdate(elapsedMilliseconds);
        }

        protected override void OnNewFrame()
        {
            // The hero disappears partway through the grab animation and stays hidden until
            // Release sets Visible back to true.
            if (Parent.CurrentFrame == 2)
            {
                InteractivesComponent.Instance.GetHero().Visible = false;
            }

            base.OnNewFrame();
        }

        public override bool OnExit(IState nextState)
        {
            // Undoes the 0.75 frame-time speed-up from OnEntry.
            InteractivesComponent.Instance.GetHero().SpeedType = SpeedType.NORMAL;
            Parent.TimeBetweenFrame = Actor.AnimateSpeed;

            return base.OnExit(nextState);
        }
    }
}
