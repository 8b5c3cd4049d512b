/*
 * Applies a usable item. The item's own action gets first refusal. Next comes the hero's current
 * activable object, if its ON_ACTIVATE event contains an ITEM_USED condition, and then the map's
 * ON_ITEM_USE event. Either delegated path closes the UI and chains two timer callbacks. The outer
 * one stops the hero and replaces its next walk action, and the inner one runs the activation with
 * ItemUsed.CurrentlyUsedItem set. When nothing accepts the item, an error sound plays and the
 * result is false.
 */
using game.actor;
using game.component;
using game.fsm.move.actor;
using game.interactive;
using game.interaction.condition.item;
using game.item.use;
using game.level;
using game.text;
using game.timer;
using game.ui;
using game.interaction.evnt.map;
using game.sound;
using game.interaction.evnt.tile;
using game.interaction;
using game.interaction.condition;

namespace game.item.action {
    public class UseItemAction : ItemAction {

        protected UseItem useItem;

        public UseItemAction(UseItem useItem) {
            this.useItem = useItem;
        }

        public override string Text {
            get {
                return TextManager.Instance.GetText("item.use");
            }
        }

        public override bool ExecuteAction() {
            // When the item handles itself, no event lookup, UI change or sound happens.
            if (useItem.ExecuteUseItemAction()) {
                return true;
            }
            // Fetched up front, but used only if the activable object path does not claim the
            // item.
            Interaction mapUseItemEvent = LevelComponent.Instance.CurrentMap.GetEventForType(MapEventType.ON_ITEM_USE);
            Hero hero = InteractivesComponent.Instance.GetHero();
            if (hero != null && hero.ActivableInteractiveObject != null) {
                InteractiveObject heroContext = hero.ActivableInteractiveObject;
                Interaction activationEvent = heroContext.GetEventForType(TileEventType.ON_ACTIVATE);
                // The object takes the item only if an ITEM_USED condition appears somewhere among
                // its activation event's children.
                var conditionUseItem = ((InteractionContainer) activationEvent).FindFirstChildrenInteractionOfType(ConditionType.ITEM_USED.ToString());
                if (conditionUseItem != null) {
                    UiComponent.Instance.HideCurrentComponent();
                    // The inner callback is registered from within the outer one, so the STOP
                    // transition and the walk action reset come before the activation.
                    TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => {
                        hero.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
                        hero.NextWalkAction = game.action.GameAction.DummyAction;
                        TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => {
                            // The item is exposed only while ActivateObject runs, so the ITEM_USED
                            // condition can match it. It is cleared right after.
                            ItemUsed.CurrentlyUsedItem = useItem;
                            hero.ActivateObject(heroContext);
                            ItemUsed.CurrentlyUsedItem = null;
                        });
                    });
                    return true;
                }
            }
            // Reached only when no activable object with an ITEM_USED condition exists. Object
            // activation therefore takes precedence over the map event.
            if (mapUseItemEvent != null) {
                UiComponent.Instance.HideCurrentComponent();
                TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => {
                    hero.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
                    hero.NextWalkAction = game.action.GameAction.DummyAction;
                    TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => {
                        ItemUsed.CurrentlyUsedItem = useItem;
                        // Resolves the map event with the hero as activator and no owning actor.
                        mapUseItemEvent.Resolve(hero, null);
                        ItemUsed.CurrentlyUsedItem = null;
                    });
                });
                return true;
            } else {
                ItemUsed.CurrentlyUsedItem = null;
            }
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"));
            return false;
        }
    }
}
