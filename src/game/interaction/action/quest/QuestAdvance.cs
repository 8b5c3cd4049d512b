/*
 * A quest action that only declares its QUEST_ADVANCE type and adds no fields or behaviour.
 */
namespace game.interaction.action.quest
{
	public class QuestAdvance : InteractionAction
	{
		public QuestAdvance() : base(InteractionActionType.QUEST_ADVANCE)
		{
		}
	}
}
