using game.sprite;
using game.zone;

namespace game.texture
{
    /// <summary>
    /// Class reprensenting the zones available to a texture pack. This class contains 3 parameters necessary
    /// for a zone fully :
    /// - zones : the zones objects defining a set of points and if they are enabled
    /// - textureOrientation : the animation direction
    /// - texture : the texture linked to this zone
    /// </summary>
    public class TexturePackZones
    {
        private readonly Zones _zones;

        private readonly OrientationType _parentOrientation;

        private readonly Texture _texture;

        public TexturePackZones(OrientationType textureOrientation, Texture texture)
        {
            _parentOrientation = textureOrientation;
            _texture = texture;
            // Zones start empty and are filled afterwards, as Clone does.
            _zones = new Zones(0, 0);
        }

        public TexturePackZones Clone()
        {
            // The clone shares the Texture instance and orientation. It gets its own Zones holding
            // zone.Clone() results, so adding to its list leaves the source unchanged.
            var pack = new TexturePackZones(_parentOrientation, Texture);
            foreach (var zone in Zones)
            {
                pack.Zones.Add(zone.Clone());
            }

            return pack;
        }

        public OrientationType ParentOrientation => _parentOrientation;

        public Texture Texture => _texture;

        public Zones Zones => _zones;


        public override string ToString()
        {
            // Requires a non-null texture.
            return _texture.Name;
        }
    }
}
