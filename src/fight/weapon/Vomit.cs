/*
 * A close attack for a vomiting foe. It hits on frame 2, treats missing or sneaking targets as out
 * of reach and plays its attack sound when it starts.
 */
using game.actor;
using game.fight.callback;
using game.sound;
using game.sprite;
using game.texture;

namespace game.fight.weapon
{
    public class Vomit : Melee<Vomito>
    {
        private readonly DefaultFightCallback _fightCallback;
        private int _previousAnimationSpeed;

        public Vomit(Vomito bearer) : base(bearer)
        {
            Damage = -16;
            CooldownTime = 2000;
            StallTime = 1200;
            HitStallTime = 500;
            _fightCallback = new DefaultFightCallback(this);
        }

        /// <summary>
        /// Sneaking beings are out of reach; otherwise the base melee test decides.
        /// </summary>
        public override bool IsBeingInReach(Being being)
        {
            if (being == null || being.IsSneaking()) return false;
            return base.IsBeingInReach(being);
        }

        public override void OnStartUse()
        {
            // The sound is looked up by name on every attack rather than cached.
            var sound = SoundMusicComponent.Instance.GetSound("vomit_attack_01");
            SoundMusicComponent.Instance.Play(sound, Bearer);
            base.OnStartUse();
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 2;
        }

        public override FightCallback FightCallback => _fightCallback;

        public override string BaseTextureName => "foe_vomit_attack";
    }
}
