/*
 * Freezes the whole game through UiComponent with FREEZE_ALL, then resolves the base action
 * immediately.
 */
using game.actor;
using game.ui;

namespace game.interaction.action.general;

public class FreezeGameAll : InteractionAction
{
    public FreezeGameAll() : base(InteractionActionType.GENERAL_FREEZE_GAME_ALL)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The action resolves right after the freeze call, in the same call.
        UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);
        base.Resolve(activator, activated);
    }
}
