/*
 * No-op listener bases for mouse events. MouseListener lets subclasses override only the callbacks
 * they need, and MouseAdapter forwards each callback to an assignable delegate, ignoring null
 * ones. InitialMoveMouseAdapter runs a one-shot action on the first move it sees, then forwards as
 * usual.
 */
namespace game.input {
    using System;

    public class MouseListener : IMouseListener {
        public virtual void MousePressed(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseLongPressed(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseReleased(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseClicked(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseDoubleClicked(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseMoved(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseEntered(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseExited(MouseEvent e) {
            // overwrite
        }

        public virtual void MouseScrolled(MouseEvent e) {
            // overwrite
        }
    }


    public class MouseAdapter : MouseListener {
        /// <summary>
        /// Public fields, so callers set only the actions they need. Each is read at dispatch time,
        /// so replacing one takes effect on the next event.
        /// </summary>
        public Action<MouseEvent> MousePressedAction;
        public Action<MouseEvent> MouseLongPressedAction;
        public Action<MouseEvent> MouseReleasedAction;
        public Action<MouseEvent> MouseClickedAction;
        public Action<MouseEvent> MouseDoubleClickedAction;
        public Action<MouseEvent> MouseMovedAction;
        public Action<MouseEvent> MouseEnteredAction;
        public Action<MouseEvent> MouseExitedAction;
        public Action<MouseEvent> MouseScrolledAction;

        public override void MousePressed(MouseEvent e) {
            MousePressedAction?.Invoke(e);
        }

        public override void MouseLongPressed(MouseEvent e) {
            MouseLongPressedAction?.Invoke(e);
        }

        public override void MouseReleased(MouseEvent e) {
            MouseReleasedAction?.Invoke(e);
        }

        public override void MouseClicked(MouseEvent e) {
            MouseClickedAction?.Invoke(e);
        }

        public override void MouseDoubleClicked(MouseEvent e) {
            MouseDoubleClickedAction?.Invoke(e);
        }

        public override void MouseMoved(MouseEvent e) {
            MouseMovedAction?.Invoke(e);
        }

        public override void MouseEntered(MouseEvent e) {
            MouseEnteredAction?.Invoke(e);
        }

        public override void MouseExited(MouseEvent e) {
            MouseExitedAction?.Invoke(e);
        }

        public override void MouseScrolled(MouseEvent e) {
            MouseScrolledAction?.Invoke(e);
        }
    }



    /// <summary>
    /// The action runs on the first MouseMoved after construction, and again only after each Reset.
    /// Later moves reach only MouseMovedAction.
    /// </summary>
    public class InitialMoveMouseAdapter : MouseAdapter {
        private readonly System.Action _action;
        private bool _moveFlag;

        public InitialMoveMouseAdapter(System.Action action) {
            _action = action;
        }

        public override void MouseMoved(MouseEvent e) {
            if (!_moveFlag) {
                // The flag is set before the action runs, so a move dispatched from inside the
                // action does not run it again.
                _moveFlag = true;
                _action?.Invoke();
            }
            // Calling the base keeps MouseMovedAction working on the first move too.
            base.MouseMoved(e);
        }

        public void Reset() {
            _moveFlag = false;
        }
    }
}
