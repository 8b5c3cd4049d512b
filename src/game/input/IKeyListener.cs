namespace game.input
{
    public interface IKeyListener
    {
        void KeyPressed(KeyEvent e);

        void KeyLongPressed(KeyEvent e);

        void KeyReleased(KeyEvent e);
    }
}
