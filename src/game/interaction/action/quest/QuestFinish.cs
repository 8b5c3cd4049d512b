/*
 * A quest action that only declares its QUEST_FINISH type and adds no fields or behaviour.
 */
namespace game.interaction.action.quest
{
	public class QuestFinish : InteractionAction
	{
		public QuestFinish() : base(InteractionActionType.QUEST_FINISH)
		{
		}
	}
}
