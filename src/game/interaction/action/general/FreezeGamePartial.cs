/*
 * Freezes the game through UiComponent using FREEZE_DIALOG rather than FREEZE_ALL, then resolves
 * the base action at once.
 */
using game.actor;
using game.ui;

namespace game.interaction.action.general;

public class FreezeGamePartial : InteractionAction
{
    public FreezeGamePartial() : base(InteractionActionType.GENERAL_FREEZE_GAME_PARTIAL)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Only the freeze type separates this action from FreezeGameAll.
        UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_DIALOG);
        base.Resolve(activator, activated);
    }
}
