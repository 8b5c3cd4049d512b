/*
 * Binds an Actor to an events container of TileEvent and BeingEvent children. Each On* hook looks
 * up the first event of its type and passes it to Resolve. For activation events, Resolve requires
 * interactions, CanBeActivated and a shared cooldown against GameTimer, then stamps the time and
 * resolves against the owning actor. Id, visibility and tile position live on the actor and are
 * forwarded to it. Setting Actor also sets the actor's back-reference to this object. Solidity is
 * a bitmask that IsSolidFor tests per actor category. Changing State or Enabled fires the matching
 * tile event.
 */
using System.Collections.Generic;
using game.action;
using game.actor;
using game.component;
using game.expression;
using game.interaction;
using game.interaction.evnt.being;
using game.interaction.evnt.tile;
using game.light;
using game.logger;
using game.timer;
using game.util;

namespace game.interactive {
    public class InteractiveObject : InteractionContainer {

        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractiveObject));

        /// <summary>
        /// The Solid* values are bit flags combined into _solid. The first four select which actor
        /// categories are blocked, and the two half-height bits refine the blocking.
        /// </summary>
        public static int SolidForFriend = 1;
        public static int SolidForFoe = 2;
        public static int SolidForObject = 4;
        public static int SolidForHero = 8;
        public static int SolidHalfHeightDown = 16;
        public static int SolidHalfHeightUp = 32;
        /// <summary>
        /// 15 is 1|2|4|8, so every actor category is blocked and neither half-height bit is set.
        /// </summary>
        public static int SolidTrue = 15;
        public static int SolidFalse = 0;

        /// <summary>
        /// Minimum gap in milliseconds between two accepted activations. It is static, so every
        /// interactive object uses the same value.
        /// </summary>
        private static ulong _activationTimeout = 1000;

        private Actor _actor;
        private readonly InteractionContainer _events;

        /// <summary>
        /// Subclasses overwrite this in their constructors, for example CHARACTER or CONTAINER.
        /// Type exposes it read-only.
        /// </summary>
        protected ActorType ActorType;
        private string _state;
        private MovableType _movableWeight = MovableType.NONE;
        private MovableType _movableMomentum = MovableType.NONE;
        private bool _moveEased = true;
        private bool _permanent;
        private int _solid;
        private bool _opaque;
        private bool _animated;
        private bool _enabled;
        /// <summary>
        /// Starts at 0. The first activation is therefore accepted only once
        /// GameTimer.TotalMilliseconds exceeds 1000.
        /// </summary>
        private ulong _lastActivationTime;
        private ExpressionType _activationExpressionType;

        public InteractiveObject(Actor actor) : base("InteractiveObject") {
            // Assigned through the property rather than the field, so the actor also gets its
            // InteractiveObject back-reference.
            Actor = actor;
            ActorType = ActorType.OBJECT;
            _events = new InteractionContainer("Events");
            _events.ParentContainer = this;
        }

        /// <summary>
        /// Virtual so that containers can supply their own activation. It returns false when no
        /// ON_ACTIVATE event exists.
        /// </summary>
        public virtual bool OnActivate(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_ACTIVATE), activator);
        }

        public bool OnEnter(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_ENTER), activator);
        }

        public bool OnLeave(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_LEAVE), activator);
        }

        public bool OnRemove(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_REMOVE), activator);
        }

        /// <summary>
        /// Move start and end events carry no activator and resolve with a null activator.
        /// </summary>
        public bool OnMoveStart() {
            return Resolve(GetEventForType(TileEventType.ON_MOVE_START), null);
        }

        public bool OnMoveEnd() {
            return Resolve(GetEventForType(TileEventType.ON_MOVE_END), null);
        }

        public bool OnPushStart(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_PUSH_START), activator);
        }

        public bool OnPushEnd(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_PUSH_END), activator);
        }

        public bool OnEnable(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_ENABLE), activator);
        }

        public bool OnDisable(Actor activator) {
            return Resolve(GetEventForType(TileEventType.ON_DISABLE), activator);
        }

        /// <summary>
        /// Linear scan that returns the first TileEvent of the requested type, or null. Any later
        /// duplicates of the same type are never reached.
        /// </summary>
        public TileEvent GetEventForType(TileEventType type) {
            foreach (var childInteraction in _events.Interactions) {
                if (childInteraction is TileEvent && ((TileEvent) childInteraction).Type == type) {
                    return (TileEvent) childInteraction;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the event lazily on the first interaction added for that type. ParentActor is
        /// copied from the current actor at creation time. A null interaction adds nothing and
        /// returns null.
        /// </summary>
        public Interaction AddInteractionToEvent(TileEventType type, Interaction interaction) {
            if (interaction != null) {
                var tileEvent = GetEventForType(type);
                if (tileEvent == null) {
                    tileEvent = TileEvent.GetTileEvent(type);
                    tileEvent.ParentActor = _actor;
                    _events.AddInteraction(tileEvent);
                }
                tileEvent.AddInteraction(interaction);
            }
            return interaction;
        }

        public bool RemoveInteractionsFromEvent(TileEventType type) {
            TileEvent tileEvent = GetEventForType(type);
            if (tileEvent != null) {
                // Clears the event's children but keeps the event itself. An emptied ON_ACTIVATE
                // then fails Resolve's interaction-count check. Returns false only when no event
                // of that type exists.
                tileEvent.Interactions.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same first-match lookup as the TileEvent overload, restricted to BeingEvent children.
        /// </summary>
        public BeingEvent GetEventForType(BeingEventType type) {
            foreach (var childInteraction in _events.Interactions) {
                if (childInteraction is BeingEvent &&
                    ((BeingEvent) childInteraction).Type == type) {
                    return (BeingEvent) childInteraction;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the BeingEvent lazily in the same way as the tile overload, with no ParentActor
        /// assignment.
        /// </summary>
        public Interaction AddInteractionToEvent(BeingEventType type, Interaction interaction) {
            if (interaction != null) {
                var beingEvent = GetEventForType(type);
                if (beingEvent == null) {
                    beingEvent = BeingEvent.GetBeingEvent(type);
                    _events.AddInteraction(beingEvent);
                }
                beingEvent.AddInteraction(interaction);
            }
            return interaction;
        }

        /// <summary>
        /// Returns whether the event was actually run. A null event gives false without logging.
        /// </summary>
        protected bool Resolve(TileEvent tileEvent, Actor activator) {
            bool resolved = false;
            if (tileEvent != null) {
                Logger.Debug("Checking to resolve event {0} for {1} by {2}", tileEvent, Id, activator);

                if (tileEvent is OnActivate) {
                    Logger.Debug(" - oriented activation evente ");
                    // An activation needs a non-empty event and approval from the event's
                    // CanBeActivated for this object and activator.
                    resolved = tileEvent.Interactions.Count > 0 && ((OnActivate) tileEvent).CanBeActivated(this, activator);
                    if (resolved) {
                        Logger.Debug(" - oriented activation event is OK ");
                        // The comparison is strict. After an activation at 5000 ms, the next one
                        // is accepted only once the timer exceeds 6000 ms.
                        if (GameTimer.TotalMilliseconds > _lastActivationTime + _activationTimeout) {
                            Logger.Debug(" - timed activation event is OK ");
                            resolved = true;
                        } else {
                            Logger.Debug(" - timed activation event is NOT OK ");
                            resolved = false;
                        }
                    } else {
                        Logger.Debug(" - oriented activation event is NOT OK ");
                    }
                } else {
                    // Non-activation events are run whenever they exist, with no cooldown.
                    resolved = true;
                }

                if (resolved) {
                    Logger.Debug("Resolving {0} event for {1} by {2}", tileEvent, Id, activator);
                    if (tileEvent is OnActivate) {
                        Logger.Debug(" - timing next activation evente");
                        // The time is stamped only on an accepted activation, so rejected attempts
                        // do not extend the cooldown.
                        _lastActivationTime = GameTimer.TotalMilliseconds;
                    }
                    // Children resolve with both the triggering actor and this object's own actor.
                    tileEvent.Resolve(activator, _actor);
                } else {
                    Logger.Debug("No {0} event to resolve for {1} by {2}", tileEvent, Id, activator);
                }
            }
            return resolved;
        }

        /// <summary>
        /// Unregisters the object from InteractivesComponent before firing ON_REMOVE. The event is
        /// still found because it lives in this object's own events container.
        /// </summary>
        public void Remove(Actor remover) {
            Logger.Debug("Removing interactive {0} from existence, source : {1}", Id, remover == null ? null : remover.Id);
            InteractivesComponent.Instance.RemoveInteractive(this);
            OnRemove(remover);
        }

        /// <summary>
        /// Always searches with this object's event children as the extra list. Any additional
        /// lists the caller passes are not forwarded.
        /// </summary>
        public override Interaction FindFirstChildrenInteraction(System.Predicate<Interaction> predicate,
            params System.Collections.Generic.List<Interaction>[] additionalInteractions) {
            return base.FindFirstChildrenInteraction(predicate, Events.Interactions);
        }

        public override Interaction FindFirstChildrenInteractionOfType(string typ,
            params System.Collections.Generic.List<Interaction>[] additionalInteractions) {
            return base.FindFirstChildrenInteractionOfType(typ, Events.Interactions);
        }

        public void Push(Actor pusher) {
            Logger.Warn("Not Implemented");
        }

        public InteractionContainer Events {
            get {
                return _events;
            }
        }

        public string State {
            get {
                return _state;
            }
            set {
                // The event fires only on a real change: null to "open", or "open" to "closed" or
                // to null. Assigning the same value, or null over null, does nothing.
                if (_state == null && value != null || _state != null && _state != value) {
                    _state = value;
                    // ON_STATE_CHANGE resolves with a null activator after the new state is
                    // stored, so its handlers read the new value.
                    Resolve(GetEventForType(TileEventType.ON_STATE_CHANGE), null);
                }
            }
        }

        public bool Movable {
            get {
                // An object counts as movable exactly when its weight is anything but NONE.
                // Momentum plays no part.
                return _movableWeight != MovableType.NONE;
            }
        }

        public MovableType MovableWeight {
            get {
                return _movableWeight;
            }
            set {
                _movableWeight = value;
            }
        }

        public MovableType MovableMomentum {
            get {
                return _movableMomentum;
            }
            set {
                _movableMomentum = value;
            }
        }

        /// <summary>
        /// Hides the base Id and reads and writes the actor's Id, so Actor must be set before use.
        /// TileX, TileY and Visible below forward to the actor the same way.
        /// </summary>
        public new string Id {
            get {
                return _actor.Id;
            }
            set {
                _actor.Id = value;
            }
        }

        public new bool Visible {
            get {
                return _actor.Visible;
            }
            set {
                _actor.Visible = value;
            }
        }

        public bool Permanent {
            get {
                return _permanent;
            }
            set {
                _permanent = value;
            }
        }

        public new int TileX {
            get {
                return _actor.TileX;
            }
            set {
                _actor.TileX = value;
            }
        }

        public new int TileY {
            get {
                return _actor.TileY;
            }
            set {
                _actor.TileY = value;
            }
        }

        /// <summary>
        /// A null actor is treated as blocked, and _solid 0 blocks nobody. The half-height bits can
        /// replace the default result true with checkSubSolid. The category bits then decide
        /// whether that result or false is returned.
        /// </summary>
        public bool IsSolidFor(Actor actor) {
            if (actor == null) {
                return true;
            }
            if (_solid == SolidFalse) {
                return false;
            }
            bool checkSubSolid = true;
            // The half-height rule applies when a half-height bit is set and either the actor
            // crawls or only the down bit is present. In that case only non-flying actors are
            // blocked, and only if the down bit is set.
            if (((_solid & SolidHalfHeightUp) == SolidHalfHeightUp
                 || (_solid & SolidHalfHeightDown) == SolidHalfHeightDown)
                && (actor.Crawling || (_solid & SolidHalfHeightUp) != SolidHalfHeightUp)) {
                // With _solid 8|16 (24), a walking hero is blocked and a flying hero is not. With
                // 8|32 (40), a standing hero is blocked, but a crawling hero gets false and
                // passes.
                checkSubSolid = !actor.Flying && (_solid & SolidHalfHeightDown) == SolidHalfHeightDown;
            }
            if (actor is Hero && (_solid & SolidForHero) == SolidForHero) {
                return checkSubSolid;
            } else if (!(actor is Hero) && actor.IsFriend() && (_solid & SolidForFriend) == SolidForFriend) {
                return checkSubSolid;
            } else if (actor.IsFoe() && (_solid & SolidForFoe) == SolidForFoe) {
                return checkSubSolid;
            } else if (actor.IsObject() || actor.IsContainer()) {
                if ((_solid & SolidForObject) == SolidForObject) {
                    return checkSubSolid;
                }
            }
            return false;
        }

        public bool IsNotSolid() {
            // True only for exactly 0 or exactly 16. Sixteen alone sets no category bit, so
            // IsSolidFor returns false for every actor.
            return _solid == SolidFalse || _solid == SolidHalfHeightDown;
        }

        public int Solid {
            get {
                return _solid;
            }
        }

        /// <summary>
        /// Sums the arguments, so no arguments give 0. Each flag must be passed once: SetSolid(8,
        /// 8) yields 16, which is the half-height-down bit.
        /// </summary>
        public void SetSolid(params int[] solid) {
            _solid = 0;
            for (int i = 0; i < solid.Length; i++) {
                _solid += solid[i];
            }
        }

        public void SetSolid(bool solid) {
            // true maps to 15, which blocks all four categories at full height. false maps to 0.
            SetSolid(solid ? SolidTrue : SolidFalse);
        }

        public Actor Actor {
            get {
                return _actor;
            }
            set {
                _actor = value;
                // A null actor is stored without linking anything back.
                if (_actor != null) {
                    _actor.InteractiveObject = this;
                }
            }
        }

        public override string ToString() {
            if (_actor != null) {
                // Prefixes the actor's id, for example "door_1 - " followed by the container's own
                // text.
                return string.Format("{0} - {1}", _actor.Id, base.ToString());
            }
            return base.ToString();
        }

        public ActorType Type {
            get {
                return ActorType;
            }
        }

        public bool Opaque {
            get {
                return _opaque;
            }
            set {
                _opaque = value;
            }
        }

        public bool Animated {
            get {
                return _animated;
            }
            set {
                _animated = value;
            }
        }

        public ExpressionType ActivationExpressionType {
            get {
                return _activationExpressionType;
            }
            set {
                _activationExpressionType = value;
            }
        }

        public bool Enabled {
            get {
                return _enabled;
            }
            set {
                // Acts only on a real change. Reassigning the current value neither refreshes the
                // sprite nor fires events.
                if (_enabled != value) {
                    _enabled = value;
                    if (_actor != null) {
                        // Forces the sprite's texture, position and color to update, and marks its
                        // tile grid clipping for an update, so the new enabled state is reflected.
                        _actor.ForceQuadTextureUpdate();
                        _actor.ForceQuadPositionUpdate();
                        _actor.ForceQuadColorUpdate();
                        TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(_actor, true);
                        // Every light attached to the actor follows the enabled flag.
                        _actor.Lights.ForEach(light => { light.On = _enabled; });
                    }
                    // ON_ENABLE or ON_DISABLE fires with the object's own actor as activator. This
                    // happens even when no actor is set.
                    if (_enabled) {
                        OnEnable(_actor);
                    } else {
                        OnDisable(_actor);
                    }
                }
            }
        }

        public bool MoveEased {
            get {
                return _moveEased;
            }
            set {
                _moveEased = value;
            }
        }
    }
}
