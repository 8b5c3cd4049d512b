/*
 * A music playback request: track, channel, volume, loop and paused state. Two requests count as
 * equal by track name and channel only.
 */
using System;
using game.logger;

namespace game.sound
{
    public class MusicPlay
    {
        public Music Music;
        
        public string Channel;
        
        public float Volume;
        
        public bool Loop;
        
        public bool Paused;

        public override string ToString()
        {
            return string.Format("Music : {0}   -   channel : {1}   -   volume : {2}   -   loop : {3}", Music, Channel, Volume, Loop);
        }

        /// <summary>
        /// Volume, Loop and Paused play no part in equality. A null Music on either side throws
        /// inside the try and returns false. Any object that is not a MusicPlay falls back to
        /// object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MusicPlay)
            {
                try
                {
                    return ((MusicPlay) obj).Music.Name == Music.Name && ((MusicPlay) obj).Channel == Channel;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return base.Equals(obj);
        }
    }
}
