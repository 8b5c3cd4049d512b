/*
 * Repeats the base resolution on a timer for a set count, or, when count is 0, climbs the
 * container chain to the nearest Loop and marks its timer done. Both branches share the
 * TimedCallback field: the counted branch stores its timer there, and the zero branch reads it
 * from the enclosing Loop.
 */
using System;
using game.actor;
using game.timer;
using game.xml;

namespace game.interaction.action.general;

public class Loop : InteractionAction
{
    public int Time;
    public int Count;

    /// <summary>
    /// Public so that a count-0 Loop nested below can reach this instance's timer and set it done.
    /// </summary>
    public TimedCallback TimedCallback;

    public Loop() : base(InteractionActionType.GENERAL_LOOP)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Any nonzero Count, negative included, takes the timer branch; only exactly 0 acts as a
        // stop.
        if (Count != 0)
        {
            // Count goes in the same argument slot where the one-shot actions pass 1, so each
            // timer tick runs base.Resolve again.
            TimedCallback = TimerComponent.Instance.AddTimedCallback(Time, Count, true, false,
                () => { base.Resolve(activator, activated); });
        }
        else
        {
            // The stop branch never calls base.Resolve for this action.
            Loop loopAction = null;
            InteractionContainer container = ParentContainer;

            // The walk starts at this action's own ParentContainer and stops at the first Loop
            // above it, or at the top when a container has no parent.
            while (loopAction == null)
            {
                try
                {
                    if (container is Loop loop)
                    {
                        loopAction = loop;
                    }
                    else if (container.ParentContainer != null)
                    {
                        container = container.ParentContainer;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    // An exception during the walk ends the search, leaving loopAction null so
                    // nothing is stopped.
                    break;
                }
            }

            if (loopAction != null)
            {
                loopAction.TimedCallback.Done = true;
            }
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Time = node.GetIntAttribute("time");
        Count = node.GetIntAttribute("count");
    }
}
