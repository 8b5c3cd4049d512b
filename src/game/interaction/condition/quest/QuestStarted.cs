/*
 * Condition whose Test gives false for every activator and activated pair, leaving the chain to
 * later conditions or else.
 */
using game.actor;
using game.component;

namespace game.interaction.condition.quest {
    public class QuestStarted : Condition {
        public QuestStarted() : base(ConditionType.QUEST_STARTED) {
        }

        public override bool Test(Actor activator, Actor activated) {
            return false;
        }
    }
}
