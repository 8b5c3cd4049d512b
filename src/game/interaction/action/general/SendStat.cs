/*
 * Declares the stat action with its type and no behaviour of its own beyond the base class.
 */
using game.actor;

namespace game.interaction.action.general;

public class SendStat : InteractionAction
{
    public SendStat() : base(InteractionActionType.GENERAL_STAT)
    {
    }
}
