/*
 * A close attack for a witch that strikes on its first frame when the target is near and the witch
 * isn't seen by the hero. Starting it shows the attack, shakes the screen and plays a randomly
 * chosen attack sound.
 */
using game.actor;
using game.component;
using game.fight.callback;
using game.logger;
using game.sound;
using game.util;

namespace game.fight.weapon
{
    public class WitchAttack : Melee<Witch>
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(WitchAttack));

        private DefaultFightCallback _fightCallback;
        private SoundFx _sound;

        public WitchAttack(Witch bearer) : base(bearer)
        {
            CooldownTime = 2000;
            StallTime = 1200;
            HitStallTime = 500;
            Damage = -22;
            _fightCallback = new DefaultFightCallback(this);
        }

        public override void OnStartUse()
        {
            Bearer.DisplayAttack();
            BlendComponent.Instance.Shake(600, 60, 60);
            PlayRandomSound();
            
            base.OnStartUse();
        }

        public void PlayRandomSound()
        {
            var sound = _sound;
            // Draws again while the pick is the same sound as the last one played, so the same
            // clip doesn't play twice in a row.
            while (sound == _sound)
                sound = SoundMusicComponent.Instance.GetSound("witch attack " + RandomUtil.Random(1, 8));
            _sound = sound;
            SoundMusicComponent.Instance.Play(_sound);
        }

        public override bool IsBeingInReach(Being being)
        {
            // This reads as SeenByHero || (sneaking && !crawling), so a being that is crawling
            // while sneaking can still be reached.
            if (bearer.SeenByHero || being.IsSneaking() && !being.Crawling) return false;
            // The distance must be strictly under 100: 99.5 is in reach and 100 is not.
            return Bearer.CalculateDistanceToTarget(being) < 100;
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 0;
        }
        
        public override bool IsBeingDamaged(Being being)
        {
            // Damage uses the same test as reach.
            return IsBeingInReach(being);            
        }

        public override FightCallback FightCallback => _fightCallback;

        public override string BaseTextureName => "foe_witch1_stand";
    }
}
