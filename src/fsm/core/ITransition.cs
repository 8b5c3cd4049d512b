namespace game.fsm.core
{
    public interface ITransition
    {
    }
}
