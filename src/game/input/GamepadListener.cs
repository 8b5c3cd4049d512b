/*
 * Implements IGamepadListener with empty virtual handlers for press, long press and release, so a
 * subclass overrides only the events it needs.
 */
namespace game.input
{
	public class GamepadListener : IGamepadListener
	{
		public virtual void ButtonPressed(GamepadEvent gamepadEvent)
		{			
		}

		public virtual void ButtonLongPressed(GamepadEvent gamepadEvent)
		{			
		}

		public virtual void ButtonReleased(GamepadEvent gamepadEvent)
		{			
		}
	}
}
