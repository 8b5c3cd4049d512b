/*
 * Drawable game component bound to the game in MonogameComponent.GAME; it exposes that game as
 * CommonGame and raises Resized whenever Resize runs.
 */
using System;
using Microsoft.Xna.Framework;

namespace game.common
{
    public abstract class MonogameDrawableComponent : DrawableGameComponent, IMonogameComponent
    {
        public event EventHandler<Microsoft.Xna.Framework.Rectangle> Resized;

        public CommonGame CommonGame { get=>(CommonGame) Game;  }

        public abstract void Reset();

        public MonogameDrawableComponent() : base(MonogameComponent.GAME)
        {
        
        }

        public virtual void Resize(Microsoft.Xna.Framework.Rectangle windowRectangle)
        {
            // Overrides must call this base to raise Resized.
            if (Resized != null)
                Resized(this, windowRectangle);
        }
    }
}
