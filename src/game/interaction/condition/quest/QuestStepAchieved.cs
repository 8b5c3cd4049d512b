/*
 * Condition whose Test always gives false, so a ConditionContainer moves past it to the next
 * condition or else.
 */
using game.actor;
using game.component;

namespace game.interaction.condition.quest {
    public class QuestStepAchieved : Condition {
        public QuestStepAchieved() : base(ConditionType.QUEST_STEP_ACHIEVED) {
        }

        public override bool Test(Actor activator, Actor activated) {
            return false;
        }
    }
}
