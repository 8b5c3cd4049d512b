using game.component;
using game.fsm.core;
using game.logger;

namespace game.actor.printer
{
    /// <summary>
    /// The hero is held inside the printer after the needle: he is hurt once, then released after a while.
    /// </summary>
    public class PrinterGrabStateAttack : PrinterGrabState
    {
        public const int AttackDamage = -20;
        public const int AttackTime = 1000;

        private int _elapsedTime;

        public PrinterGrabStateAttack(PrinterGrabStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            _elapsedTime = 0;
            InteractivesComponent.Instance.GetHero().ChangeLife(Parent, AttackDamage, null);

            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            _elapsedTime += elapsedMilliseconds;
            if (_elapsedTime >= AttackTime)
            {
                PrinterGrabStateMachine.TriggerTransition(PrinterGrabTransitions.RELEASE);
            }

            return base.OnUpdate(elapsedMilliseconds);
        }
    }
}
