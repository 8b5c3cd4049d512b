/*
 * A close attack for a revil, with shrunken hit zones and three hit frames per swing. Starting an
 * attack freezes input, stops footsteps, saves the bearer's frame timing and plays its attack
 * sound. Ending it restores that timing and makes the revil laugh.
 */
using System.Linq;
using game.actor;
using game.actor.revil;
using game.fight.callback;
using game.fsm.move.being;
using game.input;
using game.sound;
using game.sprite;
using game.texture;
using game.zone;

namespace game.fight.weapon
{
    public class Stab : Melee<Revil>
    {
        private readonly DefaultFightCallback _fightCallback;
        private int _previousAnimationSpeed;

        public Stab(Revil bearer) : base(bearer)
        {
            // Every attack zone is cut to 60 percent and truncated, so a width of 33 becomes 19.
            attackZones.Values.SelectMany(zones => zones).ToList().ForEach(zone =>
            {
                zone.Width = (int) (zone.Width * 0.6f);
                zone.Height = (int) (zone.Height * 0.6f);
            });
            Damage = -8;
            CooldownTime = 0;
            StallTime = 3000;
            HitStallTime = 500;
            _fightCallback = new DefaultFightCallback(this);
        }

        public override bool IsBeingInReach(Being being)
        {
            // A null or sneaking being is never in reach.
            if (being == null || being.IsSneaking()) return false;
            return base.IsBeingInReach(being);
        }

        public override void OnStartUse()
        {
            InputComponent.Instance.FreezeInput(300);
            Bearer.ActorStateMachine.StopWalkingSound();
            // The timing is saved here and restored in OnEndUse, so any change to frame timing
            // during the attack doesn't outlast it.
            _previousAnimationSpeed = bearer.TimeBetweenFrame;
            SoundMusicComponent.Instance.Play(Bearer.SoundAttack, Bearer, null, 1);
            base.OnStartUse();
        }

        public override void OnEndUse()
        {
            bearer.TimeBetweenFrame = _previousAnimationSpeed;
            Bearer.RevilStateMachine.TriggerTransition(RevilTransitions.LAUGH);
            base.OnEndUse();
        }

        public override bool IsHitFrame(int frame)
        {
            // Frames 2, 5 and 8 each deal a hit, so one swing can hit up to three times.
            switch (frame)
            {
                case 2:
                case 5:
                case 8:
                    return true;
            }

            return false;
        }

        public override FightCallback FightCallback => _fightCallback;

        public override string BaseTextureName => "revil_attack";
    }
}
