/*
 * A quest action that only declares its QUEST_ADD type and adds no fields or behaviour.
 */
namespace game.interaction.action.quest
{
	public class QuestAdd : InteractionAction
	{
		public QuestAdd() : base(InteractionActionType.QUEST_ADD)
		{
		}
	}
}
