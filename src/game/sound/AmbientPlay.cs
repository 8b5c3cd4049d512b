/*
 * A mutable ambient playback request (sound, source actor, channel, volume cap, radii, loop) that
 * is handed to the player's Play and Stop. ToString forwards to Ambient, so Ambient must be set
 * before it is called.
 */
using game.actor;
using game.logger;

namespace game.sound
{
    public class AmbientPlay
    {
        public Ambient Ambient;
        
        public Actor Source;

        public string Channel;
        
        public float MaxVolume;
        
        public int MaxRadius;
        
        public int MinRadius;
        
        public int Loop;
        
        public override string ToString()
        {
            return Ambient.ToString();
        }
    }
}
