/*
 * Abstract component base that takes its game from the static GAME field, which must be assigned
 * before any subclass is constructed. It casts that game to CommonGame on request and raises
 * Resized from Resize, and subclasses must supply Reset.
 */
using System;
using Microsoft.Xna.Framework;

namespace game.common
{
    public abstract class MonogameComponent : GameComponent, IMonogameComponent
    {
        public static Game GAME;

        public MonogameComponent() : base(GAME) {
        }

        public CommonGame CommonGame => (CommonGame)base.Game;

        public virtual void Resize(Rectangle windowRectangle) {
            if (Resized != null) {
                Resized(this, windowRectangle);
            }
        }

        public event EventHandler<Rectangle> Resized;

        public abstract void Reset();
    }
}
