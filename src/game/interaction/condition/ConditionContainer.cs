/*
 * Resolves like an if / else-if / else chain. Conditions are tested in list order; the first that
 * passes resolves and ends the run. The else condition, kept last by sorting after every add and
 * remove, resolves only when none passed.
 */
using game.actor;
using game.interaction.condition.advanced;
using game.logger;

namespace game.interaction.condition {
    public class ConditionContainer : InteractionContainer {
        public static readonly string CONDITIONS = "conditions";
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ConditionContainer));

        public ConditionContainer() : base(CONDITIONS) {
        }

        /// <summary>
        /// Children that are not Condition are skipped; a NotSupportedException thrown by any test
        /// or resolve ends the run quietly, keeping whatever already resolved.
        /// </summary>
        public override void Resolve(Actor activator, Actor activated) {
            try {
                var elseCondition = GetElseCondition();
                var hasBeenResolved = false;

                foreach (var interaction in Interactions)
                    if (interaction is Condition && interaction != elseCondition) {
                        if (((Condition)interaction).Test(activator, activated)) {
                            hasBeenResolved = true;
                            Logger.Debug("Test is TRUE for condition {0}", interaction);
                            interaction.Resolve(activator, activated);
                            break;
                        }
                        Logger.Debug("Test is FALSE for condition {0}", interaction);
                    }

                if (!hasBeenResolved && elseCondition != null) {
                    Logger.Debug("Resolving ELSE condition : {0}", elseCondition);
                    elseCondition.Resolve(activator, activated);
                    hasBeenResolved = true;
                }
            }
            catch (System.NotSupportedException) {
            }
        }

        /// <summary>
        /// Re-sorting after each change keeps the else condition last; for example, adding A, else,
        /// then B gives A, B, else.
        /// </summary>
        public override void AddInteraction(Interaction interaction) {
            base.AddInteraction(interaction);
            Sort();
        }

        public override bool RemoveInteraction(Interaction interaction) {
            var ret = base.RemoveInteraction(interaction);
            Sort();
            return ret;
        }

        protected void Sort() {
            var elseCondition = GetElseCondition();
            if (elseCondition != null && Interactions.IndexOf(elseCondition) != Interactions.Count - 1) {
                Interactions.Remove(elseCondition);
                Interactions.Add(elseCondition);
            }
        }

        /// <summary>
        /// Returns the first child whose Type is CONDITION_ELSE, or null; a second else child is
        /// neither found here nor moved by Sort.
        /// </summary>
        protected ConditionElse GetElseCondition() {
            Interaction elseCondition = null;

            foreach (var interaction in Interactions)
                if (interaction is Condition && ConditionType.CONDITION_ELSE == ((Condition)interaction).Type) {
                    elseCondition = interaction;
                    break;
                }

            return (ConditionElse)elseCondition;
        }

        public override string ToString() {
            return $"CONDITIONS - {base.ToString()}";
        }
    }
}
