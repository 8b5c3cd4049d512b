/*
 * Gives a spider a short-range claw attack. The constructor shrinks every attack zone inherited
 * from Melee and sets the damage and timing values. OnStartUse speeds up the bearer's animation
 * and plays the attack sound, and OnEndUse restores the saved frame time. A hit goes through
 * Melee.OnDamage into ChangeLife with InnerFightCallback, which adds a knockback vector to the
 * hero before the default handling runs.
 */
using System;
using System.Linq;
using game.actor;
using game.actor.spider;
using game.component;
using game.fight.callback;
using game.interactive;
using game.physic;
using game.sound;
using game.zone;

namespace game.fight.weapon
{
    public class Claws : Melee<Spider>
    {
        private readonly DefaultFightCallback _fightCallback;


        public Claws(Spider bearer) : base(bearer)
        {
            // Scales each attack zone of every orientation to 60 percent, truncating to int: a 50
            // by 40 zone becomes 30 by 24. Impact zones are not scaled here, so reach shrinks but
            // the damage test is unchanged.
            attackZones.Values.SelectMany(zones => zones).ToList().ForEach(zone =>
                                                                           {
                                                                               zone.Width  = (int) (zone.Width * 0.6f);
                                                                               zone.Height = (int) (zone.Height * 0.6f);
                                                                           });

            Damage    = -20;
            CooldownTime = 2000;
            StallTime    = 1200;
            HitStallTime = 500;

            _fightCallback = new InnerFightCallback(this);
        }

        private class InnerFightCallback : DefaultFightCallback
        {
            private Claws _parent;

            public InnerFightCallback(Claws parent) : base(parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Pushes the hero away from the spider. Atan2 of the hero-minus-spider offset of the
            /// first zone centers gives the angle from the spider toward the hero: a hero 10 to the
            /// right and level gives 0 radians, a push to the right. The hero is looked up globally
            /// rather than taken from target.
            /// </summary>
            public override bool OnDamage(Actor source, Being target, int amount)
            {
                Hero her = InteractivesComponent.Instance.GetHero();

                int spiderCenterX  = _parent.Bearer.Zones[0].CenterX;
                int spiderCenterY  = _parent.Bearer.Zones[0].CenterY;
                int heroCenterX    = her.Zones[0].CenterX;
                int heroCenterY    = her.Zones[0].CenterY;
                int heroToSpiderDx = heroCenterX - spiderCenterX;
                int heroToSpiderDy = heroCenterY - spiderCenterY;

                float impositionRadians = (float) Math.Atan2(heroToSpiderDy, heroToSpiderDx);
                AngleMoveVector vector = new AngleMoveVector { Radian = impositionRadians, Speed = 0.5f / MovableType.MEDIUM.Weight, SlowFactor = (float) (0.001 / MovableType.MEDIUM.Momentum), Duration = 500 };

                her.MoveVectors.Add(vector);

                return base.OnDamage(source, target, amount);
            }
        }

        public override void OnStartUse()
        {
            // Saved so OnEndUse can put it back, and OnBreakUse also reaches it through OnEndUse.
            // Multiplying by 0.6 plays the attack faster: a frame time of 100 becomes 60.
            _previousAnimationSpeed       = bearer.TimeBetweenFrame;
            bearer.TimeBetweenFrame = (int) (_previousAnimationSpeed * 0.6f);

            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("spider attack"), Bearer);
            base.OnStartUse();
        }


        public override void OnEndUse()
        {
            bearer.TimeBetweenFrame = _previousAnimationSpeed;
            base.OnEndUse();
        }

        public override string BaseTextureName => "spider_attack";

        public override bool IsHitFrame(int frame)
        {
            return frame == 5;
        }


        public override FightCallback FightCallback => _fightCallback;

        /// <summary>
        /// The bearer's frame time from before the attack, meaningful only between OnStartUse and
        /// OnEndUse.
        /// </summary>
        private int _previousAnimationSpeed;
    }
}
