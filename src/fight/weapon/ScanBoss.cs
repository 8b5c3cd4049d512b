/*
 * Security boss variant of the scan attack. On hit frame 1 it damages a non-sneaking being
 * standing on the tile of any lit security light, with a shorter cooldown and higher damage than
 * Scan, and shows the same random chromatic glitch on each hit. It reports nobody in reach and
 * leaves light colors and the scan sound alone. Instead, OnEndUse gives the boss a TimeGrace of
 * 1000 and calls Red shortly after.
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
    public class ScanBoss : Melee<SecurityBoss>
    {
        private readonly FightCallback _fightCallback;

        public ScanBoss(SecurityBoss bearer) : base(bearer)
        {
            CooldownTime = 1500;
            StallTime    = 800;
            HitStallTime = 500;
            Damage       = -30;

            _fightCallback = new DefaultFightCallback(this);
        }

        public override void OnStartUse()
        {
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("Security attack"), Bearer);

            for (int i = 0; i < Bearer.SecurityLights.Count; i++)
            {
                Bearer.SecurityLights[i].IsAttack = true;
            }

            base.OnStartUse();
        }

        /// <summary>
        /// No being is ever reported in reach by this check.
        /// </summary>
        public override bool IsBeingInReach(Being being)
        {
            return false;
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 1;
        }

        public override bool IsBeingDamaged(Being being)
        {
            // A sneaking being escapes damage; otherwise any light that is on, spot or not, counts
            // when it points at the being's exact tile.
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

            TimerComponent.Instance.AddLastingCallback(stallTime, true, false, () =>
            {
                // * random lignes
                SceneComponent.Instance.GlitchChromatic(20, 5, 5);
            });

            // ResetAllEffects runs 100 after the glitch window, at 500 for a 400 stall.
            TimerComponent.Instance.AddTimedCallback(stallTime + 100, 1, false, false, () =>
            {
                SceneComponent.Instance.ResetAllEffects();
            });

            return base.OnDamage(damaged, hitOrientation);
        }

        public override void OnEndUse()
        {
            for (int i = 0; i < Bearer.SecurityLights.Count; i++)
            {
                Bearer.SecurityLights[i].IsAttack = false;
            }

            Bearer.TimeGrace = 1000;
            // Red is deferred by 50 rather than called right away.
            TimerComponent.Instance.AddTimedCallback(50, () => Bearer.Red());


            base.OnEndUse();
        }

        public override string BaseTextureName => "foe_security_boss_attack";

        public override FightCallback FightCallback => _fightCallback;
    }
}
