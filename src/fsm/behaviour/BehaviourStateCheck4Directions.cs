/*
 * Builds a random look-around routine for a being. On entry it resets the machine's watch and
 * fills the inherited targetPaths with an opening wait, followed by pairs of a lower-case
 * direction name and a wait time. It also sets FinishedPathCallback so that finishing the path
 * fires the TIMEOUT transition.
 */
using System;
using game.component;
using game.expression;
using game.fsm.core;
using game.logger;
using game.sprite;
using game.util;

namespace game.fsm.behaviour
{
    public class BehaviourStateCheck4Directions : BehaviourStateWalkPath
    {

        /// <summary>
        /// Each wait is CHECK_TIME_STATIC plus a random extra bounded by CHECK_TIME_RANDOM, and it
        /// is stored as a decimal string.
        /// </summary>
        public int CHECK_TIME_STATIC = 400;
        public int CHECK_TIME_RANDOM = 600;

        public int CHECK_COUNT_STATIC = 4;
        public int CHECK_COUNT_RANDOM = 4;

        public BehaviourStateCheck4Directions(BehaviourStateMachine stateMachine) : base(stateMachine, true)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            if (Game.Debug)
            {
                Parent.Expression.ExpressionType = ExpressionType.QUESTION;
                TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(Parent, true);
            }
                
            StateMachine.Watch.Reset();

            pathIndex = -1;

            FinishedPathCallback = () =>
            {
                StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
            };

            // The entry count is CHECK_COUNT_STATIC plus a random extra. An even result is raised
            // by one so the slots after the opening wait pair up exactly: for example, 6 becomes
            // 7, giving a wait at 0 and then direction/wait pairs at 1-2, 3-4 and 5-6.
            var length = CHECK_COUNT_STATIC + RandomUtil.Random(CHECK_COUNT_RANDOM);
            if (length % 2 != 1)
            {
                length++;
            }
            targetPaths = new string[length];
            
            targetPaths[0] = string.Format("{0}", CHECK_TIME_STATIC + RandomUtil.Random(CHECK_TIME_RANDOM));
            
            OrientationType lastOrientationType = null;
            for (int i = 1; i < length - 1; )
            {
                OrientationType ot = null;
                // Rerolls until the direction differs from the previous pick, so the same
                // direction never appears twice in a row.
                while (ot == null || ot == lastOrientationType)
                {
                    ot = OrientationType.Values[RandomUtil.Random(OrientationType.Values.Length)];
                }
                lastOrientationType = ot;
                targetPaths[i++] = ot.ToString().ToLowerInvariant();
                targetPaths[i++] = (CHECK_TIME_STATIC + RandomUtil.Random(CHECK_TIME_RANDOM)).ToString();
            }
            
            return true;
        }

        public override string Name => "Check 4D";
    }
}
