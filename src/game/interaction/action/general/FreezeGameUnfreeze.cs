/*
 * Lifts a game freeze through UiComponent, whichever freeze type set it, and resolves the base
 * action immediately.
 */
using game.actor;
using game.ui;

namespace game.interaction.action.general;

public class FreezeGameUnfreeze : InteractionAction
{
    public FreezeGameUnfreeze() : base(InteractionActionType.GENERAL_FREEZE_GAME_UNFREEZE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // UnfreezeGame takes no freeze type, so one call is used for both FreezeGame variants
        // above.
        UiComponent.Instance.UnfreezeGame();
        base.Resolve(activator, activated);
    }
}
