/*
 * Gives the printer foe a puddle attack. All four orientations share one enlarged attack zone, and
 * the weapon is in reach only when the hero's last sneak position lies inside it. The hit frame
 * spawns a PrinterPee instead of dealing damage, since Damage is 0 and IsBeingDamaged is false.
 */
using game.actor;
using game.actor.printer;
using game.fight.callback;
using game.sound;
using game.sprite;
using game.timer;
using game.util;
using game.zone;

namespace game.fight.weapon
{
    public class InkPiss : Melee<Printer>
    {
        private bool _available;

        public InkPiss(Printer bearer) : base(bearer)
        {
            _available = true;

            // The same Zones object is assigned to every orientation, so the 1.25 scaling applies
            // to all of them: a width of 40 becomes 50.
            Zones zone = attackZones[OrientationType.LEFT];
            zone[0].Width  = (int) (zone[0].Width * 1.25f);
            zone[0].Height = (int) (zone[0].Height * 1.25f);

            attackZones[OrientationType.RIGHT] = zone;
            attackZones[OrientationType.UP]    = zone;
            attackZones[OrientationType.DOWN]  = zone;

            Damage    = 0;
            CooldownTime = 2000;
            StallTime    = 1200;
            HitStallTime = 500;
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 3;
        }

        public override void OnHitFrame()
        {
            new PrinterPee(bearer);
            base.OnHitFrame();
        }

        public override bool IsBeingInReach(Being being)
        {
            // Called for its side effect: with a non-null being it refreshes the attack zone
            // coordinates before the point test below.
            base.IsBeingInReach(being);
            return bearer.LastHeroSneakPosition != MathUtils.PointNull && Zones.ContainsPoint(currentAttackZones, 0, 0, bearer.LastHeroSneakPosition.X, bearer.LastHeroSneakPosition.Y);
        }

        public override bool IsBeingDamaged(Being being)
        {
            return false;
        }

        public override void OnStartUse()
        {
            _available = false;
            bearer.ActorStateMachine.StopWalkingSound();

            SoundMusicComponent.Instance.Stop(bearer.soundChase, bearer);
            SoundMusicComponent.Instance.Play(bearer.soundPiss, bearer);
            base.OnStartUse();
        }

        public override void OnEndUse()
        {
            // The weapon is flagged available again 13000 after the attack ends.
            TimerComponent.Instance.AddTimedCallback(13000, () => _available = true);
            base.OnEndUse();
        }

        public override string BaseTextureName => "foe_dotmatrix_piss";

        public override FightCallback FightCallback => null;
    }
}
