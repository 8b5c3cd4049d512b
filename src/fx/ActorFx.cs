/*
 * Base for timed visual effects attached to an actor. GetActorFx maps an effect type to a concrete
 * subclass, and ImportAttributes fills the shared id, on-state and frame rate from an XML node.
 * Subclasses then implement Init and Update to animate their actor.
 */
namespace game.fx {
    using game.actor;
    using game.logger;
    using game.xml;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using game.manager;

    using Rectangle = Microsoft.Xna.Framework.Rectangle;

    public abstract class ActorFx {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorFx));
        private ActorFxType _actorFxType;
        protected bool sq;
        private string _id;
        private Actor _actor;
        private bool _on;
        private int _fps;

        public ActorFx(ActorFxType actorFxType, Actor actor) {
            _actorFxType = actorFxType;
            _actor = actor;
        }

        public abstract void Init();
        public abstract void Update(int elapsedMilliseconds);

        /// <summary>
        /// Returns null for any type without a case here, so callers must check the result before
        /// calling ImportAttributes or Init.
        /// </summary>
        public static ActorFx GetActorFx(ActorFxType actorFxType, Actor actor) {
            switch (actorFxType) {
                case ActorFxType.PULSE: return new PulsingActorFx(actor);
                case ActorFxType.MOVE: return new MovingActorFx(actor);
                case ActorFxType.COLOR_CHANGE: return new ColorChangingActorFx(actor);
                case ActorFxType.BLINK: return new BlinkingActorFx(actor);
                default: return null;
            }
        }

        /// <summary>
        /// Missing attributes fall back to a null id, an effect that starts off, and an fps of 0.
        /// Subclasses override this and call the base first.
        /// </summary>
        public virtual void ImportAttributes(Xmlnode node) {
            _id = node.GetAttribute("id", null);
            _on = node.GetBoolAttribute("state", false);
            _fps = node.GetIntAttribute("fps", 0);
        }

        public bool On {
            get { return _on; }
            set { _on = value; }
        }

        public int Fps {
            get { return _fps; }
            set { _fps = value; }
        }

        public string Id => _id;

        public Actor Actor => _actor;
    }
}
