/*
 * No-op listener bases for keyboard events. KeyListener lets subclasses override only the
 * callbacks they need, and KeyAdapter forwards each callback to an assignable delegate, doing
 * nothing when that delegate is null.
 */
namespace game.input {
    public class KeyListener : IKeyListener {
        public virtual void KeyPressed(KeyEvent e) {
            // overwrite
        }

        public virtual void KeyLongPressed(KeyEvent e) {
            // overwrite
        }

        public virtual void KeyReleased(KeyEvent e) {
            // overwrite
        }
    }



    public class KeyAdapter : KeyListener {
        /// <summary>
        /// Public fields, so callers set just the actions they care about after construction.
        /// </summary>
        public System.Action<KeyEvent> KeyPressedAction;
        public System.Action<KeyEvent> KeyLongPressedAction;
        public System.Action<KeyEvent> KeyReleasedAction;

        public override void KeyPressed(KeyEvent e) {
            KeyPressedAction?.Invoke(e);
        }

        public override void KeyLongPressed(KeyEvent e) {
            KeyLongPressedAction?.Invoke(e);
        }

        public override void KeyReleased(KeyEvent e) {
            KeyReleasedAction?.Invoke(e);
        }
    }
}
