/*
 * A foe armed with Spits that laughs at random while enabled. A timer callback fires after a
 * random delay, plays one of four laugh sounds at the sprite, then schedules the next one, which
 * makes a self-renewing chain. The handle of the pending callback is kept in SoundTimedCallback,
 * so StopSound can cut the chain along with any laugh still playing. Setting Enabled always stops
 * sounds first and restarts the chain only if the new state is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using game.component;
using game.fight.weapon;
using game.sound;
using game.timer;
using game.util;
using Microsoft.Xna.Framework;

namespace game.actor
{
    public class Spitter : Foe
    {
        protected readonly Spits Spits;
        
        protected readonly List<SoundFx> Sounds;
        protected TimedCallback SoundTimedCallback;
        
        public Spitter(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            Spits = new Spits(this);
            Weapon = Spits;

            // The four laugh sounds are looked up once here. PlayRandomSound only indexes into
            // this list.
            Sounds = new[] {"Spit foe laugh 01", "Spit foe laugh 02", "Spit foe laugh 03", "Spit foe laugh 04"}
                .Select(sound => SoundMusicComponent.Instance.GetSound(sound)).ToList();
        }

        public override void InitStateMachine()
        {
            base.InitStateMachine();
            WalkingSound = SoundMusicComponent.Instance.GetSound("footsteps sintra walk 01");
        }

        public override bool AfterInit()
        {
            if (Enabled) 
            {
                TimeRandomSound();
            }
            
            return base.AfterInit();
        }

        public void TimeRandomSound()
        {
            if (Enabled)
            {
                // The delay is RandomUtil.Random(10000, 18000) milliseconds. The callback re-arms
                // itself, so SoundTimedCallback is replaced on every cycle and always refers to
                // the next pending laugh.
                SoundTimedCallback = TimerComponent.Instance.AddTimedCallback(RandomUtil.Random(10000, 18000), () =>
                {
                    PlayRandomSound();
                    TimeRandomSound();
                });
            }
        }
        
        private  void PlayRandomSound()
        {
            // This check runs again at fire time, so a callback that fires after the foe was
            // disabled plays nothing.
            if (Enabled)
            {
                SoundFx soundFx = Sounds[RandomUtil.Random(Sounds.Count)];
                SoundMusicComponent.Instance.Play(soundFx, this);
            }
        }

        public void StopSound()
        {
            Sounds.ForEach(soundFx =>
            {
                if (SoundMusicComponent.Instance.IsSoundPlayingForSprite(soundFx, this))
                {
                    SoundMusicComponent.Instance.Stop(soundFx, this);
                }
            });
            
            if (SoundTimedCallback != null)
            {
                // Marking the pending callback Done and dropping its handle breaks the chain,
                // because only that callback schedules the next laugh.
                SoundTimedCallback.Done = true;
                SoundTimedCallback = null;
            }
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                // Stopping before restarting means a toggle clears the old chain before a new one
                // can start.
                StopSound();
                if (Enabled)
                {
                    TimeRandomSound();
                }
            }
        }
        
        public override game.texture.TexturePack HitTexturePack => StillTexturePack;
        public override game.texture.TexturePack DeadTexturePack => StillTexturePack;
    }
}
