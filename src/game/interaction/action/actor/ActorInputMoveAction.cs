/*
 * Makes an actor act as if it kept receiving a movement input for a set duration. Resolve
 * registers a lasting timer callback that feeds the chosen GameAction to the actor, plus a
 * one-shot timer that calls the base resolve 100 after the duration. Two static maps keyed by
 * actor remember the latest pair for each actor, and a new move on the same actor marks the
 * earlier pair done. If no object is found for the id, nothing is scheduled and the base resolve
 * is not called.
 */
using System.Collections.Generic;
using game.action;
using game.interactive;
using game.timer;
using game.util;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorInputMoveAction : InteractionAction
    {
        /// <summary>
        /// Shared by every instance of this action, so moves started by different actions on the
        /// same actor still see each other.
        /// </summary>
        private static readonly Dictionary<global::game.actor.Actor, LastingCallback> LastingCallbackMap =
            new Dictionary<global::game.actor.Actor, LastingCallback>();

        private static readonly Dictionary<global::game.actor.Actor, TimedCallback> TimedCallbackMap =
            new Dictionary<global::game.actor.Actor, TimedCallback>();

        public GameActionType Action;

        public int Duration;

        public string Id;

        public ActorInputMoveAction()
            : base(InteractionActionType.ACTOR_INPUT_MOVE_ACTION)
        {
        }

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
        {
            InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
            if (interactiveObject != null)
            {
                global::game.actor.Actor parentActor = interactiveObject.Actor;
                GameAction action = GameAction.ActionTypeMap[Action];
                LastingCallback lastingCallback = TimerComponent.Instance.AddLastingCallback(Duration, true, false,
                    () => { parentActor.ReceiveAction(action);});
                // The extra 100 puts the base resolve after the end of the lasting callback: a
                // duration of 500 resolves at 600.
                TimedCallback timedCallback = TimerComponent.Instance.AddTimedCallback(Duration + 100, 1, true, false,
                    () => { base.Resolve(activator, activated); });

                // The previous pair is marked Done after the new pair is created; when no earlier
                // entry exists, TryGetValue leaves null and nothing is touched.
                LastingCallback preExisting;
                LastingCallbackMap.TryGetValue(parentActor, out preExisting);
                if (preExisting != null && !preExisting.Done) preExisting.Done = true;
                TimedCallback preExisting1;
                TimedCallbackMap.TryGetValue(parentActor, out preExisting1);
                if (preExisting1 != null && !preExisting1.Done) preExisting1.Done = true;

                // The new pair replaces the earlier entries, so only the latest move per actor is
                // remembered.
                LastingCallbackMap[parentActor] = lastingCallback;
                TimedCallbackMap[parentActor] = timedCallback;
            }
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Id = node.GetAttribute(Interaction.ID, null);
            // direction names a GameActionType and defaults to WALK_RIGHT; duration defaults to 0.
            Action = EnumUtil.ParseEnum<GameActionType>(node.GetAttribute("direction", GameActionType.WALK_RIGHT.ToString()), true);
            Duration = node.GetIntAttribute("duration", 0);
        }
    }
}
