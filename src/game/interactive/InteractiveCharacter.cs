/*
 * Gives an actor a character-type interactive object. It adds a "Behaviours" interaction container
 * whose parent is this object, and a sneaking flag that is only stored and returned here.
 */
using game.actor;
using game.interaction;
using game.logger;

namespace game.interactive {
    public class InteractiveCharacter : InteractiveObject {

        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractiveCharacter));

        private readonly InteractionContainer _behaviours;

        private bool _sneaking = false;

        public InteractiveCharacter(Actor actor) : base(actor) {
            ActorType = ActorType.CHARACTER;
            // The behaviours container points back to this character through ParentContainer, just
            // as the inherited events container does.
            _behaviours = new InteractionContainer("Behaviours");
            _behaviours.ParentContainer = this;
        }

        public InteractionContainer Behaviours {
            get {
                return _behaviours;
            }
        }

        public bool Sneaking {
            get {
                return _sneaking;
            }
            set {
                _sneaking = value;
            }
        }
    }
}
