/*
 * Turns a condition name into a fresh condition object and gives every condition a test that a
 * ConditionContainer runs to pick which branch resolves. The name is upper-cased, parsed into
 * ConditionType and mapped by a switch to its class, and each call builds a new instance; blank or
 * unknown names give null. A condition is itself a container, so when its test passes its children
 * resolve like any other list.
 */
using System;
using game.actor;
using game.logger;

namespace game.interaction.condition {
    public abstract class Condition : InteractionContainer {
        /// <summary>
        /// Fixed per subclass through the constructor; ConditionContainer reads it to find the else
        /// branch.
        /// </summary>
        public readonly ConditionType Type;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Condition));
        
        /// <summary>
        /// Decides whether this branch applies; ConditionContainer calls it before Resolve and
        /// resolves only the first condition that returns true.
        /// </summary>
        public abstract bool Test(Actor activator, Actor activated);

        /// <summary>
        /// The type name also becomes the interaction type, so tree searches by type can match a
        /// condition by that name.
        /// </summary>
        public Condition(ConditionType type) : base(type.ToString()) {
            Type = type;
        }

        /// <summary>
        /// Upper-casing makes the match case-insensitive; for example, "item_used" parses to
        /// ITEM_USED and yields a new ItemUsed. Enum.TryParse also accepts numeric text, which then
        /// goes through the switch below.
        /// </summary>
        public static Condition GetCondition(string condition) {
            if (string.IsNullOrWhiteSpace(condition))
                return null;

            if (!Enum.TryParse(condition.ToUpperInvariant(), out ConditionType type))
                return null;

            return GetCondition(type);
        }

        /// <summary>
        /// Each call returns a new object, so conditions are never shared between containers; a
        /// value with no case here, including a parsed number that names no member, returns null.
        /// </summary>
        public static Condition GetCondition(ConditionType type) {
            switch (type) {
                case ConditionType.QUEST_ENDED:
                    return new quest.QuestEnded();
                case ConditionType.QUEST_STARTED:
                    return new quest.QuestStarted();
                case ConditionType.QUEST_STEP_ACHIEVED:
                    return new quest.QuestStepAchieved();

                case ConditionType.LIGHT_FX_ON:
                    return new light.LightFxOn();
                case ConditionType.LIGHT_ON:
                    return new light.LightOn();

                case ConditionType.ITEM_EQUIPED:
                    return new item.ItemEquiped();
                case ConditionType.ITEM_IN_INVENTORY:
                    return new item.ItemInInventory();
                case ConditionType.ITEM_USED:
                    return new item.ItemUsed();

                case ConditionType.HERO_IS_CROUCHED:
                    return new hero.IsCrouched();

                case ConditionType.GENERAL_TEST_ACTIVATOR_HERO:
                    return new general.TestActivatorHero();
                case ConditionType.GENERAL_TEST_ACTIVATOR_ID:
                    return new general.TestActivatorId();
                case ConditionType.GENERAL_TEST_DEBUG:
                    return new general.TestDebugMode();
                case ConditionType.GENERAL_TEST_LANGUAGE:
                    return new general.TestLanguage();
                case ConditionType.GENERAL_TEST_VARIABLE:
                    return new general.TestVariable();
                case ConditionType.GENERAL_TEST_VARIABLE_INT:
                    return new general.TestVariableInt();

                case ConditionType.CONTAINER_CONTAINS_ITEM:
                    return new container.ContainerContainsItem();
                case ConditionType.CONTAINER_IS_EMPTY:
                    return new container.ContainerIsEmpty();
                case ConditionType.CONTAINER_LOCKED:
                    return new container.ContainerLocked();

                case ConditionType.BEING_HAS_HEALTH:
                    return new being.HasHealth();
                case ConditionType.BEING_IS_ALIVE:
                    return new being.IsAlive();
                case ConditionType.BEING_IS_SNEAKING:
                    return new being.IsSneaking();
                case ConditionType.BEHAVIOUR_IS_FOE:
                    return new behaviour.IsFoe();
                case ConditionType.BEHAVIOUR_IS_FRIEND:
                    return new behaviour.IsFriend();
                case ConditionType.BEHAVIOUR_IS_OBJECT:
                    return new behaviour.IsObject();

                // This type marks the fallback branch, which ConditionContainer keeps last and
                // runs only when every other test failed.
                case ConditionType.CONDITION_ELSE:
                    return new advanced.ConditionElse();
                case ConditionType.ADVANCED_JAVA_CONDITION:
                    return new advanced.JavaCondition();
                case ConditionType.ADVANCED_MULTIPLE_CONDITION:
                    return new advanced.MultipleCondition();

                case ConditionType.ACTOR_IS_AROUND:
                    return new actor.ActorAround();
                case ConditionType.ACTOR_ENABLED:
                    return new actor.ActorEnabled();
                case ConditionType.ACTOR_FX_ON:
                    return new actor.ActorFxOn();
                case ConditionType.ACTOR_HAS_LIGHT:
                    return new actor.ActorHasLight();
                case ConditionType.ACTOR_MOVABLE:
                    return new actor.ActorMovable();
                case ConditionType.ACTOR_ORIENTATION:
                    return new actor.ActorOrientation();
                case ConditionType.ACTOR_POSITION:
                    return new actor.ActorPosition();
                case ConditionType.ACTOR_SNEAKING:
                    return new actor.ActorSneaking();
                case ConditionType.ACTOR_SOLID:
                    return new actor.ActorSolid();
                case ConditionType.ACTOR_STATE:
                    return new actor.ActorState();
                case ConditionType.ACTOR_VISIBLE:
                    return new actor.ActorVisible();
                default:
                    return null;
            }
        }

        public override string ToString() {
            return $"CONDITION - {InfoForLogs}";
        }
    }
}
