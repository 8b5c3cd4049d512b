/*
 * Gives an actor a container-type interactive object that holds a ContentContainer of
 * interactions. Activation first uses any ON_ACTIVATE event configured on the base object. Failing
 * that, an unlocked container shows a toast listing its ContentItem entries and resolves a
 * take-everything action on behalf of the activator. A locked container with no configured event
 * refuses activation. The GetEventForType here hides the base method rather than overriding it.
 * Only calls made through an InteractiveContainer reference get the built-in activation fallback.
 */
using game.actor;
using game.interaction;
using game.interaction.evnt.tile;
using game.interaction.item;
using game.logger;
using game.ui;
using System.Text;

namespace game.interactive {
    
    public class InteractiveContainer : InteractiveObject {

        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractiveContainer));

        private readonly OnActivate _defaultOnActivate;
        private readonly ContentContainer _content;
        private bool _locked;

        public InteractiveContainer(Actor actor) : base(actor) {
            ActorType = ActorType.CONTAINER;
            _content = new ContentContainer();
            _content.ParentContainer = this;
            _defaultOnActivate = new DefaultOnActivate();
        }

        /// <summary>
        /// Returns true whenever the unlocked fallback runs, even if the container is empty. It
        /// returns false when the container is locked or when the configured event was rejected.
        /// </summary>
        public override bool OnActivate(Actor activator) {
            var onActivateEvent = base.GetEventForType(TileEventType.ON_ACTIVATE);
            if (onActivateEvent != null) {
                // Going through Resolve applies the activation checks: the event needs at least
                // one interaction, must pass CanBeActivated and must be outside the cooldown.
                return Resolve(onActivateEvent, activator);
            } else if (!Locked) {
                StringBuilder builder = new StringBuilder();
                // Only ContentItem entries are listed. Any other interaction type in the content
                // is skipped, so the toast can be empty.
                if (_content.Interactions.Count != 0) {
                    foreach (var interaction in _content.Interactions) {
                        if (interaction is ContentItem) {
                            if (builder.Length > 0) {
                                builder.Append(", ");
                            }
                            // Entries are joined with ", ". For example, items with quantities 2
                            // and 5 give "2 <type>, 5 <type>".
                            builder.Append(((ContentItem)interaction).Quantity).Append(" ").Append(((ContentItem)interaction).ItemType);
                        }
                    }
                }
                UiComponent.Instance.ShowToast(builder.ToString());
                // The action receives this container's Id so that it knows which container to
                // empty. It is resolved with the activator and this object's actor.
                new game.interaction.action.container.ContainerTakeEverything { Id = Id }.Resolve(activator, Actor);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The base lookup wins. For ON_ACTIVATE with no configured event, the always-activatable
        /// default is returned. Every other type gives null.
        /// </summary>
        public TileEvent GetEventForType(TileEventType type) {
            var tileEvent = base.GetEventForType(type);
            if (tileEvent != null) {
                return tileEvent;
            } else if (type == TileEventType.ON_ACTIVATE) {
                return _defaultOnActivate;
            }
            return null;
        }

        public bool GetContent(Actor activator) {
            bool retrieved = false;
            if (_content != null && !_locked) {
                retrieved = true;
                // Resolves the content container with the activator and a null actor. The result
                // is true whenever the container is unlocked, whatever the content does.
                ContentContainer.Resolve(activator, null);
            }
            return retrieved;
        }

        public ContentContainer ContentContainer {
            get {
                return _content;
            }
        }

        public bool Locked {
            get {
                return _locked;
            }
            set {
               _locked = value;
            }
        }

        /// <summary>
        /// Allows activation unconditionally. Resolve still rejects it when it has no child
        /// interactions or the cooldown has not passed.
        /// </summary>
        private class DefaultOnActivate : OnActivate {

            public override bool CanBeActivated(InteractiveObject parentObject, Actor activator) {
                return true;
            }
        }
    }
}
