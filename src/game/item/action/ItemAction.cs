/*
 * Base for inventory menu actions: a display label and an execute step that reports whether it
 * acted.
 */
namespace game.item.action {
    
    public abstract class ItemAction {

        public abstract string Text { get; }

        public abstract bool ExecuteAction();
    }
}
