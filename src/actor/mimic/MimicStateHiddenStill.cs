using game.component;
using game.fsm.core;
using game.logger;
using game.zone;

namespace game.actor.mimic
{
    /// <summary>
    /// The mimic waits, hidden and still, until the hero comes close enough, then attacks.
    /// Entered again through SEARCH (another mimic attacked), it watches the wider chasing zones.
    /// </summary>
    public class MimicStateHiddenStill : MimicState
    {
        private bool _searching;

        public MimicStateHiddenStill(MimicStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.InteractiveObject.State = "hidden";
            Parent.Visible = false;
            if (!StateMachine.mimic.Contains(Parent))
            {
                StateMachine.mimic.Add(Parent);
            }

            _searching = previousState != null;

            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            Zones zones = _searching ? Parent.chasingZones : Parent.attackingZones;
            Hero hero = InteractivesComponent.Instance.GetHero(true);
            if (zones != null && hero.Alive && hero.Visible && (!hero.IsSneaking() || hero.Crawling) &&
                Zones.IsZonesColliding(zones, 0, 0, hero.Zones, 0, 0))
            {
                StateMachine.TriggerTransition(MimicTransitions.ATTACK);
            }

            return base.OnUpdate(elapsedMilliseconds);
        }
    }
}
