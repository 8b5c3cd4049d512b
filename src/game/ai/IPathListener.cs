namespace game.ai
{
    public interface IPathListener
    {
        void StartComputing(PathFindingAction pathFindingAction);

        void DoneComputing(Path path);
    }
}
