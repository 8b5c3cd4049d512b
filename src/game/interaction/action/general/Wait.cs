/*
 * Delays the base resolution by a time from XML, or, when the time is 0, walks up the container
 * chain to the nearest Wait and marks its timer done. The TimedCallback field links the two: the
 * timed branch stores its timer, and a zero Wait below reaches it.
 */
using System;
using game.actor;
using game.timer;
using game.xml;

namespace game.interaction.action.general;

public class Wait : InteractionAction
{
    public int Value;

    /// <summary>
    /// Public so a zero-value Wait nested under this one can end this timer early.
    /// </summary>
    public TimedCallback TimedCallback;

    public Wait() : base(InteractionActionType.GENERAL_WAIT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Only exactly 0 selects the stop branch; any other value, negative included, starts a
        // single-run timer.
        if (Value != 0)
        {
            TimedCallback = TimerComponent.Instance.AddTimedCallback(Value, 1, true, false,
                () => { base.Resolve(activator, activated); });
        }
        else
        {
            // The stop branch does not call base.Resolve for this action.
            Wait wait = null;
            InteractionContainer container = ParentContainer;

            // The search starts at ParentContainer, moves up while parents exist, and breaks at
            // the top or on an exception, leaving wait null.
            while (wait == null)
            {
                try
                {
                    if (container is Wait)
                    {
                        wait = (Wait)container;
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
                    break;
                }
            }

            if (wait != null)
            {
                // Marking Done on the enclosing Wait's timer is the only effect of this branch.
                wait.TimedCallback.Done = true;
            }
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
    }
}
