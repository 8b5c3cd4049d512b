namespace game.input
{
    public interface IMouseListener
    {
        void MousePressed(MouseEvent e);

        void MouseLongPressed(MouseEvent e);

        void MouseReleased(MouseEvent e);

        void MouseClicked(MouseEvent e);

        void MouseDoubleClicked(MouseEvent e);

        void MouseScrolled(MouseEvent e);

        void MouseMoved(MouseEvent e);

        void MouseEntered(MouseEvent e);

        void MouseExited(MouseEvent e);
    }
}
