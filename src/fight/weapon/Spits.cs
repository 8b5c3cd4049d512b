/*
 * A ranged attack for a spitter. While a being is under attack, it keeps turning the bearer toward
 * it, and on the last animation frame it launches a Spit projectile. Reach means a clear line
 * between the two beings' first zone centers. Starting the attack swaps the bearer's ambient sound
 * for the attack sound, and ending it restarts the random-sound timer.
 */
using game.actor;
using game.actor.revil;
using game.component;
using game.fight.callback;
using game.interactive;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;

namespace game.fight.weapon
{
    public class Spits : Melee<Spitter>
    {
        private readonly SoundFx _soundFx;
        
        public Spits(Spitter bearer) : base(bearer)
        {
            CooldownTime = 2000;
            StallTime = 1200;
            HitStallTime = 500;
            _soundFx = SoundMusicComponent.Instance.GetSound("Spit foe attack");
            // Damage is stored as a negative amount, as in the other weapons in this document.
            damage = -18;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (GetAttackedBeing() != null)
            {
                var z1 = GetAttackedBeing().Zones[0];
                var z2 = Bearer.Zones[0];
                var dx = z1.CenterX - z2.CenterX;
                var dy = z1.CenterY - z2.CenterY;
                Bearer.SetCurrentOrientation(Orientation.CalculateOrientation((int) dx, (int) dy), true);
            }

            base.Update(elapsedMilliseconds);
        }

        public override bool IsBeingInReach(Being being)
        {
            // Reach is judged from GetAttackedBeing() and the bearer's first zones.
            return InteractivesComponent.Instance.IsLineClearBetweenActors(Bearer,
                Bearer.Zones[0].CenterX, Bearer.Zones[0].CenterY,
                GetAttackedBeing(), GetAttackedBeing().Zones[0].CenterX, GetAttackedBeing().Zones[0].CenterY,
                3, true, true);
        }

        public override void OnStartUse()
        {
            bearer.StopSound();
            SoundMusicComponent.Instance.Play(_soundFx, bearer);
            base.OnStartUse();
        }

        public override void OnEndUse()
        {
            base.OnEndUse();
            bearer.TimeRandomSound();
        }

        public override bool IsHitFrame(int frame)
        {
            // Hits on the last frame for the current orientation: with six attack textures, that
            // is frame 5.
            return frame == attackTexturePack.OrientationTextures[bearer.CurrentOrientation].Length - 1;
        }

        public override void OnHitFrame()
        {
            // The projectile isn't stored here; its own constructor enables it and registers its
            // light. The id is built from the current game time in milliseconds.
            new Spit("spit_" + GameTimer.TotalMilliseconds, this);
        }

        public override void DrawDebug()
        {
        }

        public override void SetCurrentOrientation(OrientationType orientation)
        {
        }

        public override string BaseTextureName => "spit_attack";

        public override FightCallback FightCallback => null;
    }
}
