/*
 * Wraps a code delegate as an action: resolving calls it with the activator only, skipping a null
 * delegate, then resolves the child actions.
 */
using System;
using game.actor;

namespace game.interaction.action.advanced;

public class LambdaAction : InteractionAction
{
    readonly Action<Actor> _lambdaAction;

    public LambdaAction(Action<Actor> lambdaAction) : base(InteractionActionType.ADVANCED_LAMBDA_ACTION)
    {
        _lambdaAction = lambdaAction;
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        _lambdaAction?.Invoke(activator);
        base.Resolve(activator, activated);
    }
}
