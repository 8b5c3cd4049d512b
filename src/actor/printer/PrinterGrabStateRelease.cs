/*
 * Final step of the grab. It searches for a free spot to throw the hero by trying eight directions
 * around the printer at growing distances; each time it moves the hero to the candidate spot and
 * asks for blocking objects. If nothing frees up by distance factor 5, it kills the hero. It then
 * faces the printer that way, plays the release animation (which ends in STOP), shows the hero,
 * pushes him with a move vector and unfreezes him 300 ms later. Exit schedules IDLE after 3
 * seconds and resets the printer's texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using game.action;
using game.component;
using game.fsm.core;
using game.fsm.move.actor;
using game.interaction.behaviour;
using game.interactive;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;
using game.zone;

namespace game.actor.printer
{
    public class PrinterGrabStateRelease : PrinterGrabState
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PrinterGrabStateRelease));

        private readonly TexturePack _releaseDownTexturePack;
        private readonly TexturePack _releaseUpTexturePack;

        /// <summary>
        /// Scratch list passed to the blocking query on every try. Its Count alone decides whether
        /// a candidate spot is free.
        /// </summary>
        private List<InteractiveObject> blockingObjects = new List<InteractiveObject>();

        public PrinterGrabStateRelease(PrinterGrabStateMachine stateMachine, Logger logger) : base(
            stateMachine, logger)
        {
            _releaseDownTexturePack = TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_release_down", Parent);
            _releaseUpTexturePack = TexturePackManager.Instance.GetTexturePackForActor("foe_dotmatrix_release_up", Parent);
        }

        public override bool OnEntry(IState previousState)
        {
            Hero hero = InteractivesComponent.Instance.GetHero();

            // try all possible throwing orientations until we find one free of interactive
            bool found = false;
            int xOrientation = 0;
            int yOrientation = 0;
            int tryOrientation = 0;
            // The factor multiplies the throw distance, from 1.0 up to 5.0 in steps of 0.5.
            float factor = 1.0f;
            while (!found)
            {
                // Cases 0 to 7 try the grab direction, each axis flipped, both flipped, then
                // single axes. When all eight fail, the default case raises the factor and resets
                // to case 0. That pass still tests the last direction at the new distance, and if
                // it is blocked the search goes on from case 1.
                switch (tryOrientation)
                {
                    case 0:
                        // Try with the orientations of the printer
                        xOrientation = PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation();
                        yOrientation = PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation();
                        break;
                    case 1:
                        // switch horizontal orientation
                        xOrientation = -PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation();
                        yOrientation = PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation();
                        break;
                    case 2:
                        // switch vertical orientation
                        xOrientation = PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation();
                        yOrientation = -PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation();
                        break;
                    case 3:
                        // switch horizontal and vertical orientation
                        xOrientation = -PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation();
                        yOrientation = -PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation();
                        break;
                    case 4:
                        // only vertically
                        xOrientation = 0;
                        yOrientation = PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation();
                        break;
                    case 5:
                        // only horizontally
                        xOrientation = PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation();
                        yOrientation = 0;
                        break;
                    case 6:
                        // vertically other way
                        xOrientation = 0;
                        yOrientation = -PrinterGrabStateMachine.grabVerticalOrientation.GetYOrientation();
                        break;
                    case 7:
                        // horizontally other way
                        xOrientation = -PrinterGrabStateMachine.grabHorizontalOrientation.GetXOrientation();
                        yOrientation = 0;
                        break;
                    default:
                        // The kill happens once the factor is already 5.0. The loop then ends
                        // after this pass, with the hero still placed along the last direction
                        // tried.
                        if (factor < 5.0f)
                        {
                            tryOrientation = 0;
                            factor += .5f;
                        }
                        else
                        {
                            // we cannot find available location, so we kill
                            hero.Kill(Parent, true);
                            found = true;
                        }
                        break;
                }

                Logger.Debug("Trying to release at orientations {0}:{1} - try #{2} - distance factor:{3}", xOrientation,
                    yOrientation, tryOrientation, factor);

                // update the hero position
                float localX = Parent.CenterX + xOrientation * GrabDragDistance * factor;
                float localY = Parent.CenterY + yOrientation * GrabDragDistance * factor;
                // The hero is moved before the blocking check, so the check tests the candidate
                // spot. The last spot tried is where he stays.
                hero.SetPosition(localX, localY);

                // and see if there is an opbstacle
                InteractivesComponent.Instance.GetInteractiveObjectBlockingActors(hero, 0, 0, true, blockingObjects,
                    true);

                // if there is an obstacle, out of while
                if (blockingObjects.Count > 0)
                {
                    Logger.Debug("Blocked for release, trying something else");
                    tryOrientation++;
                }
                else
                {
                    found = true;
                }
            }

            // orientation to sprite
            Parent.SetCurrentOrientation(Orientation.GetOrientationFromPositions(xOrientation, yOrientation), true);

            // now we may start release
            var releaseAnimationOrientation = yOrientation == -1
                ? _releaseDownTexturePack
                : _releaseUpTexturePack;

            Parent.PlayAnimation(releaseAnimationOrientation, true, () =>
            {
                // animation terminated
                PrinterGrabStateMachine.TriggerTransition(PrinterGrabTransitions.STOP);
            });

            // hero visible
            hero.Visible = true;

            // hero thrown far away
            var moveVector = new WalkActionMoveVector(GameAction.GetWalkAction(xOrientation, yOrientation), SpeedType.LUDICROUS.WalkSpeed * 0.001f, 1000) {SlowFactor = (float) (0.0001 / MovableType.LIGHT.Momentum)};
            hero.MoveVectors.Add(moveVector);
            // and brought to idle state shortly after
            TimerComponent.Instance.AddTimedCallback(300, () =>
            {
                hero.ActorStateMachine.TriggerTransition(ActorTransitions.UNFREEZE);
            });

            // play release sound
            SoundMusicComponent.Instance.Play(Parent.soundRelease, Parent);

            return base.OnEntry(previousState);
        }

        public override bool OnExit(IState nextState)
        {
            // The release animation's callback moves the machine to Stop, and Stop accepts IDLE.
            // So the printer waits 3 seconds before it can grab again.
            TimerComponent.Instance.AddTimedCallback(3000, () => { PrinterGrabStateMachine.TriggerTransition(PrinterGrabTransitions.IDLE); });
            Parent.SetTexturePack(TexturePackManager.Instance.GetTexturePack("foe_dotmatrix_stand"));

            return base.OnExit(nextState);
        }
    }
}
