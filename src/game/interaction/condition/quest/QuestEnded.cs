/*
 * Quest condition whose Test returns false for any actors, so its branch never resolves through
 * ConditionContainer.
 */
using game.actor;
using game.component;

namespace game.interaction.condition.quest {
    public class QuestEnded : Condition {
        public QuestEnded() : base(ConditionType.QUEST_ENDED) {
        }

        public override bool Test(Actor activator, Actor activated) {
            return false;
        }
    }
}
