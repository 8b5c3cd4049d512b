/*
 * Waiting state of the grab machine. On entry it gives the printer its behaviour and actor state
 * machines back and restarts looping animation. Each update, if the printer is enabled, it moves
 * the grab zone to the printer's position. It fires GRAB when the hero overlaps that zone, is
 * exposed, and has a clear line to the printer. With debug drawing on, it also shows the grab zone
 * and the four corners of the drag square.
 */
using Microsoft.Xna.Framework;
using game.component;
using game.fsm.core;
using game.logger;
using game.zone;

namespace game.actor.printer
{
    public class PrinterGrabStateIdle : PrinterGrabState
    {
        public PrinterGrabStateIdle(PrinterGrabStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            // Grabbing disabled both machines, so returning here is what lets the printer patrol
            // again.
            Parent.BehaviourStateMachine.Enabled = true;
            Parent.ActorStateMachine.Enabled = true;
            Parent.Animate = true;
            Parent.Loop = true;

            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            // The base update runs first. This method returns true whether or not a grab is
            // triggered.
            base.OnUpdate(elapsedMilliseconds);
            Actor actor = Parent;

            // A disabled printer neither tracks nor grabs.
            if (actor.Enabled)
            {
                // check the grab zone
                PrinterGrabStateMachine.grabZone.UpdateCoordinates(actor.X, actor.Y);

                // debug zone
                if (Game.DrawDebug)
                {
                    PrinterGrabStateMachine.grabZone.VisualDebug(0, 0, true, Color.Red);
                }

                // check collision with hero and that hero is visible
                Hero hero = InteractivesComponent.Instance.GetHero();
                // Crawling, sneaking, hidden or already-attacked heroes are ignored. The overlap
                // test uses only the hero's first zone.
                if (!hero.Crawling && !hero.IsSneaking()&& !hero.IsAttacked && hero.Visible &&
                    PrinterGrabStateMachine.grabZone.IntersectZone(0, 0, hero.Zones[0], 0, 0))
                {
                    // do not grab if hero is hidden or if there is in-between trap (thus we need a clear line of attack)
                    if (InteractivesComponent.Instance.IsLineClearBetweenActors(Parent,
                        PrinterGrabStateMachine.grabZone.CenterX, PrinterGrabStateMachine.grabZone.CenterY,
                        hero,
                        hero.Zones[0].CenterX, hero.Zones[0].CenterY, 1, false, true))
                    {
                        // The hit zone and the hero's first zone must have a clear line between
                        // them, checked with the flags passed to IsLineClearBetweenActors.
                        StateMachine.TriggerTransition(PrinterGrabTransitions.GRAB);
                    }
                }

                // debug grab zone
                if (Game.DrawDebug)
                {
                    // These are the corners of the square, GrabDragDistance from the printer's
                    // first zone center on each axis, within which Grabbing places the hero.
                    Zone printerCenter = Parent.Zones[0];
                    VisualDebugComponent.Instance.DrawPoint(printerCenter.CenterX - GrabDragDistance,
                        printerCenter.CenterY - GrabDragDistance,
                        Color.Red);
                    VisualDebugComponent.Instance.DrawPoint(printerCenter.CenterX - GrabDragDistance,
                        printerCenter.CenterY + GrabDragDistance,
                        Color.Red);
                    VisualDebugComponent.Instance.DrawPoint(printerCenter.CenterX + GrabDragDistance,
                        printerCenter.CenterY - GrabDragDistance,
                        Color.Red);
                    VisualDebugComponent.Instance.DrawPoint(printerCenter.CenterX + GrabDragDistance,
                        printerCenter.CenterY + GrabDragDistance,
                        Color.Red);
                }
            }

            // Always reports success; a grab shows up only through the transition.
            return true;
        }
    }
}
