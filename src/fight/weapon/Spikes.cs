/*
 * Gives the Spike actor a water spike attack built like the spider's claws. Attack zones are
 * scaled to 120 percent, the animation runs faster until the hit frame and slower after it, and
 * hits call ChangeLife with a callback that pushes the hero away from the spike. Unlike Melee's
 * default, OnDamage spawns no BloodSpill.
 */
using System;
using System.Linq;
using game.actor;
using game.component;
using game.fight.callback;
using game.interactive;
using game.physic;
using game.sound;
using game.zone;

namespace game.fight.weapon
{
    public class Spikes : Melee<Spike>
    {
        private readonly DefaultFightCallback _fightCallback;
        private int _previousAnimationSpeed;

        public Spikes(Spike bearer) : base(bearer)
        {
            // Truncating scale: 50 becomes 60 and 33 becomes 39.
            attackZones.Values.SelectMany(zones => zones).ToList().ForEach(zone =>
            {
                zone.Width  = (int)(zone.Width * 1.2f);
                zone.Height = (int)(zone.Height * 1.2f);
            });

            Damage = -15;
            CooldownTime = 3000;
            StallTime = 1200;
            HitStallTime = 500;

            _fightCallback = new InnerDefaultFightCallback(this);
        }

        public override void OnStartUse()
        {
            // Frame time per stage: 100 before the attack becomes 60 during the wind-up, 120 from
            // hit frame 5 to the end, and 100 again in OnEndUse.
            _previousAnimationSpeed = bearer.TimeBetweenFrame;
            bearer.TimeBetweenFrame = (int)(_previousAnimationSpeed * 0.6f);

            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("spider attack"), Bearer);

            base.OnStartUse();
        }

        public override void OnHitFrame()
        {
            bearer.TimeBetweenFrame = (int)(_previousAnimationSpeed * 1.2f);
            base.OnHitFrame();
        }

        private class InnerDefaultFightCallback : DefaultFightCallback
        {
            public InnerDefaultFightCallback(Spikes weapon) : base(weapon)
            {
            }

            public override bool OnDamage(Actor source, Being target, int amount)
            {
                // The push angle runs from the spike's first zone center toward the hero: a hero
                // level and 10 below gives π/2. The hero comes from the global lookup, not from
                // the target argument, and weapon is cast to reach the Spike.
                Hero her = InteractivesComponent.Instance.GetHero();
                Spike spike = ((Spikes)weapon).Bearer;

                int spiderCenterX = spike.Zones[0].CenterX;
                int spiderCenterY = spike.Zones[0].CenterY;
                int heroCenterX = her.Zones[0].CenterX;
                int heroCenterY = her.Zones[0].CenterY;
                int heroToSpiderDx = heroCenterX - spiderCenterX;
                int heroToSpiderDy = heroCenterY - spiderCenterY;

                float impositionRadians = (float)Math.Atan2(heroToSpiderDy, heroToSpiderDx);
                AngleMoveVector vector = new AngleMoveVector { Radian = impositionRadians, Speed = 0.5f / MovableType.MEDIUM.Weight, SlowFactor = (float)(0.001 / MovableType.MEDIUM.Momentum), Duration = 500 };

                her.MoveVectors.Add(vector);

                return base.OnDamage(source, target, amount);
            }
        }

        public override void OnEndUse()
        {
            bearer.TimeBetweenFrame = _previousAnimationSpeed;
            base.OnEndUse();
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 5;
        }

        public override bool OnDamage(Being damaged, sprite.OrientationType hitOrientation)
        {
            damaged.ChangeLife(bearer, Damage, FightCallback);

            return true;
        }

        public override FightCallback FightCallback => _fightCallback;

        public override string BaseTextureName => "water_spikes_attack";
    }
}
