/*
 * Attack as an animation change. Starting it moves the behaviour machine to attack and begins
 * weapon use, then the weapon's attack pack plays. On end the behaviour machine goes to timeout
 * and the weapon's matching hook runs; interruption does the same with the break hook.
 */
using game.action;
using game.actor;
using game.fsm.behaviour;
using game.fsm.core;
using game.fsm.move.actor;

namespace game.fsm.move.being;

public class AttackChange : AnimationPackChange
{
    private readonly Being _being;
    private readonly fight.weapon.Weapon _weapon;

    public AttackChange(Being being) : base(being.ActorStateMachine, being, null, true,
        BeingTransitions.ATTACK, null, ActorTransitions.STOP, null, null)
    {
        _being = being;
        // The weapon is captured at construction. IsAllowed refuses the change when it is null,
        // and the texture lambda reads this captured weapon.
        _weapon = being.Weapon;

        getAnimationTexturesCallback = () => _weapon.AttackTexturePack;

        innerInitialTransitionCallback = () =>
        {
            being.BehaviourStateMachine.TriggerTransition(BehaviourTransitions.ATTACK);
            _weapon.OnStartUse();
        };
        innerEndTransitionCallback = () =>
        {
            being.BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
            // The cooldown comes from being.Weapon read at end time, not from the captured
            // _weapon. The break path does not set AttackTimeout.
            being.BehaviourStateMachine.AttackTimeout = being.Weapon.CooldownTime;
            _weapon.OnEndUse();
        };
        innerBreakTransitionCallback = () =>
        {
            being.BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
            _weapon.OnBreakUse();
        };
    }

    public override bool IsAllowed()
    {
        return base.IsAllowed() && _weapon != null;
    }
}
