namespace game.input
{
    public interface IAllInputListener : IMouseListener, IKeyListener, IGamepadListener
    {
    }
}
