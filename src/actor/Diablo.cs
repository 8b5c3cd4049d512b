/*
 * Diablo is a Foe armed with a Flamer that widens its detection area and field of vision after
 * init and again after every Behaviour assignment. The Behaviour setter builds a new behaviour
 * state machine, so the customisation is applied to that new machine each time.
 */
using game.action;
using game.component;
using game.fight.weapon;
using game.interaction.behaviour;
using game.interactive;
using game.logger;
using game.texture;

namespace game.actor
{
    public class Diablo : Foe
    {
        private Flamer _flamer;

        public Diablo(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            _flamer = new Flamer(this);
            Weapon = _flamer;
        }

        public override bool AfterInit()
        {
            CustomizeBehaviour();
            return base.AfterInit();
        }


        private void CustomizeBehaviour()
        {
            // increase behaviour
            BehaviourStateMachine.StateTracking.DetectArea = 120;
            // The field of vision is changed only when the machine has a Watch state.
            if (BehaviourStateMachine.Watch != null)
            {
                BehaviourStateMachine.Watch.SetFieldOfVision(new int[] { 4, 4, 4, 4, 5, 5, 5, 5, 5 }, 5);
            }
        }

        public override Behaviour Behaviour
        {
            // Only the setter is overridden, and the base getter still applies. For a dead Diablo
            // the base setter ignores the value, but the customisation is applied again to the
            // existing machine.
            set
            {
                base.Behaviour = value;
                CustomizeBehaviour();
            }
        }

        public override TexturePack HitTexturePack
        {
            get
            {
                return StillTexturePack;
            }
        }

        public override TexturePack DeadTexturePack
        {
            get
            {
                return StillTexturePack;
            }
        }
    }
}
