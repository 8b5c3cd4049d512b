namespace game.camera
{
    public interface ICamera
    {
    }
}
