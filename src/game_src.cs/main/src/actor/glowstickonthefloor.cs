using Microsoft.Xna.Framework;
using game.light;
using game.tile;

namespace game.actor
{
    public class GlowstickOnTheFloor : Actor
    {
        public static readonly string TEXTURE = "floor_glowstick_01";
        private GlowstickLight _glowstickLight;

        public GlowstickOnTheFloor(TileGrid grid, int x, int y, Color lightColor) : this(grid, x, y)
        {
            _glowstickLight = LightComponent.Instance.CreateGlowstickLight(this, this.Id, lightColor);
        }

        public GlowstickOnTheFloor(TileGrid grid, int x, int y, GlowstickLight reuseLight) : this(grid, x, y)
        {
            if (reuseLight == null)
            {
                _glowstickLight = LightComponent.Instance.CreateGlowstickLight(this, this.Id);
            }
            else
            {
                reuseLight.ParentActor.Lights.Remove(reuseLight);

                //change id and parent
                reuseLight.Id = this.Id;
                this.Lights.Add(reuseLight);
                reuseLight.ParentActor = this;

                _glowstickLight = reuseLight;
            }

        }

        public GlowstickLight GlowstickLight
        {
            get { return _glowstickLight; }
            set { _glowstickLight = value; }
        }
    }
}
