/*
 * Gives the Security foe a light-based attack. The weapon is in reach when a lit spot light points
 * at the being's tile, and on hit frame 3 a non-sneaking being on the tile of any lit light is
 * damaged. OnStartUse stops the scan sound, plays the attack sound and switches the body, head and
 * security lights to attack mode. OnEndUse reverses that and schedules the scan sound after
 * CooldownTime. Each hit also starts a chromatic glitch lasting a random 400 to 700, reset 100
 * after it ends.
 */
using game.actor;
using game.actor.security;
using game.component;
using game.fight.callback;
using game.sound;
using game.sprite;
using game.timer;
using game.util;
using Microsoft.Xna.Framework.Graphics;

namespace game.fight.weapon
{
    public class Scan : Melee<Security>
    {
        private readonly FightCallback _fightCallback;

        public Scan(Security bearer) : base(bearer)
        {
            CooldownTime = 2000;
            StallTime    = 1200;
            HitStallTime = 500;
            Damage       = -25;

            _fightCallback = new DefaultFightCallback(this);
        }

        public override void OnStartUse()
        {
            Bearer.StopScanSound();
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("Security attack"), Bearer);

            Bearer.BodyLight.Color = Bearer.BodyLightAttackColor;
            Bearer.HeadLight.Color = Bearer.HeadLightAttackColor;
            for (int i = 0; i < Bearer.SecurityLights.Count; i++)
            {
                Bearer.SecurityLights[i].IsAttack = true;
            }

            base.OnStartUse();
        }

        /// <summary>
        /// Reach needs a spot light that is on, while IsBeingDamaged accepts any lit light.
        /// Matching is by exact tile.
        /// </summary>
        public override bool IsBeingInReach(Being being)
        {
            for (int i = 0; i < Bearer.SecurityLights.Count; i++)
            {
                SecurityLight light = Bearer.SecurityLights[i];
                if (!light.IsSpot || !light.On ||
                    being.TileX != light.PointPositionX || being.TileY != light.PointPositionY) continue;
                return true;
            }
            return false;
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 3;
        }

        public override bool IsBeingDamaged(Being being)
        {
            // A sneaking being is never damaged by this weapon, even inside a light.
            if (!being.IsSneaking())
            {
                for (int i = 0; i < Bearer.SecurityLights.Count; i++)
                {
                    SecurityLight light = Bearer.SecurityLights[i];
                    if (!light.On ||
                        being.TileX != light.PointPositionX || being.TileY != light.PointPositionY) continue;
                    return true;
                }
            }

            return false;
        }

        public override bool OnDamage(Being damaged, OrientationType hitOrientation)
        {
            int stallTime = RandomUtil.Random(400, 700);

            // The glitch runs as a lasting callback for stallTime. ResetAllEffects fires 100
            // later, at 600 for a 500 stall, and clears it.
            TimerComponent.Instance.AddLastingCallback(stallTime, true, false, () =>
            {
                // * random lignes
                SceneComponent.Instance.GlitchChromatic(20, 5, 5);
            });

            TimerComponent.Instance.AddTimedCallback(stallTime + 100, 1, false, false, () =>
            {
                SceneComponent.Instance.ResetAllEffects();
            });

            return base.OnDamage(damaged, hitOrientation);
        }

        public override void OnEndUse()
        {
            // The scan sound resumes once the cooldown has passed.
            TimerComponent.Instance.AddTimedCallback(CooldownTime, () => Bearer.PlayScanSound());

            Bearer.BodyLight.Color = Bearer.BodyLightNormalColor;
            Bearer.HeadLight.Color = Bearer.HeadLightNormalColor;

            for (int i = 0; i < Bearer.SecurityLights.Count; i++)
            {
                Bearer.SecurityLights[i].IsAttack = false;
            }

            base.OnEndUse();
        }

        public override string BaseTextureName => Bearer.AttackTexturePackName;

        public override FightCallback FightCallback => _fightCallback;
    }
}
