/*
 * A foe that stays in place and attacks with Spikes. After initialization it is put into the still
 * behaviour with speed STOP. Each update it targets the hero when the hero is within reach, and
 * attacks when the behaviour machine allows it. Hit and dead visuals reuse the still pack.
 */
using game.fight.weapon;
using game.interaction.action.behaviour;
using game.interaction.behaviour;

namespace game.actor
{
    public  class Spike : Foe
    {
        private readonly Spikes _spikes;
        
        public Spike(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            _spikes = new Spikes(this);
            Weapon = _spikes;
        }
        
        public override bool AfterInit()
        {
            BehaviourChangeToStill.ChangeBehaviour(this);
            Behaviour.SpeedType = SpeedType.STOP;

            //Zones override
            if (PendingZones != null)
            {
                Zones = PendingZones;
                PendingZones = null;
            }

            // The pending zones are swapped in and cleared before base.AfterInit runs, so the base
            // setup works on the overridden zones, and the swap happens only once.
            return base.AfterInit();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            Hero hero = component.InteractivesComponent.Instance.GetHero(true);

            if (hero != null && IsBeingInReach(hero))
            {
                TargetBeing = hero;

                if (behaviourStateMachine.CanAttack)
                {
                    Attack(hero);
                    // The target is cleared right after the attack, so TargetBeing stays set only
                    // while the spike waits for CanAttack to allow a strike.
                    TargetBeing = null;
                }
            }
        }

        public override game.texture.TexturePack HitTexturePack => StillTexturePack;
        public override game.texture.TexturePack DeadTexturePack => StillTexturePack;
    }
}
