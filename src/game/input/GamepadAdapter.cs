/*
 * Forwards each of the three button callbacks to an optional delegate field and does nothing when
 * that field is null, so a caller can handle only the events it cares about by assigning lambdas
 * instead of subclassing.
 */
using System;

namespace game.input
{
    public class GamepadAdapter : GamepadListener
    {
        /// <summary>
        /// Each delegate is public and may be null; whatever is assigned is called with the same
        /// event the override receives.
        /// </summary>
        public Action<GamepadEvent> ButtonPressedAction;
        public Action<GamepadEvent> ButtonLongPressedAction;
        public Action<GamepadEvent> ButtonReleasedAction;

        public override void ButtonPressed(GamepadEvent e)
        {
            if (ButtonPressedAction != null)
            {
                ButtonPressedAction(e);
            }
        }

        public override void ButtonLongPressed(GamepadEvent e)
        {
            if (ButtonLongPressedAction != null)
            {
                ButtonLongPressedAction(e);
            }
        }
        public override void ButtonReleased(GamepadEvent e)
        {
            if (ButtonReleasedAction != null)
            {
                ButtonReleasedAction(e);
            }
        }
    }
}
