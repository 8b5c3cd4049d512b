using game.action;

namespace game.input
{
    public interface IActionListener
    {
        void ReceiveAction(GameAction action);
    }
}
