using Microsoft.Xna.Framework;

namespace game.common
{
    public interface IMonogameComponent
    {
        void Resize(Rectangle windowRectangle);
    }
}
