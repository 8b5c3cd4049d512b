/*
 * Maps a tile event name to its event container and adds the data some tile events need. The
 * factory upper-cases the name, parses it into TileEventType and builds a new subclass, giving
 * null for blank or unknown names. The activate event carries four side flags and a check that
 * lets an activator through only from an enabled side. The java event links itself at import to a
 * test from the current custom map, so that test can fire the event's children.
 */
using game.interactive;
using game.level;
using game.logger;
using game.level.custo;
using game.sprite;
using game.xml;

namespace game.interaction.evnt.tile {
    public abstract class TileEvent : InteractionContainer {
        private readonly TileEventType _type;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TileEvent));

        /// <summary>
        /// Public field assigned from outside; nothing in this file reads it.
        /// </summary>
        public game.actor.Actor ParentActor;

        public TileEvent(TileEventType type) : base(type.ToString()) {
            _type = type;
        }

        /// <summary>
        /// Case-insensitive because the name is upper-cased first; for example, "on_enter" gives a
        /// new OnEnter.
        /// </summary>
        public static TileEvent GetTileEvent(string tileEvent) {
            if (string.IsNullOrWhiteSpace(tileEvent))
                return null;

            if (!System.Enum.TryParse(tileEvent.ToUpperInvariant(), out TileEventType type))
                return null;

            return GetTileEvent(type);
        }

        /// <summary>
        /// Unmatched values, including undefined numbers that parsed, return null.
        /// </summary>
        public static TileEvent GetTileEvent(TileEventType type) {
            switch (type) {
                case TileEventType.ON_ACTIVATE:
                    return new OnActivate();
                case TileEventType.ON_DISABLE:
                    return new OnDisable();
                case TileEventType.ON_ENABLE:
                    return new OnEnable();
                case TileEventType.ON_ENTER:
                    return new OnEnter();
                case TileEventType.ON_INIT:
                    return new OnInit();
                case TileEventType.ON_JAVA_EVENT:
                    return new OnJavaEvent();
                case TileEventType.ON_LEAVE:
                    return new OnLeave();
                case TileEventType.ON_MOVE_END:
                    return new OnMoveEnd();
                case TileEventType.ON_MOVE_START:
                    return new OnMoveStart();
                case TileEventType.ON_PUSH_END:
                    return new OnPushEnd();
                case TileEventType.ON_PUSH_START:
                    return new OnPushStart();
                case TileEventType.ON_REMOVE:
                    return new OnRemove();
                case TileEventType.ON_STATE_CHANGE:
                    return new OnStateChange();
                default:
                    return null;
            }
        }

        public TileEventType Type => _type;

        public override string ToString() {
            return $"EVENT - {InfoForLogs}";
        }
    }

    public class OnActivate : TileEvent {
        /// <summary>
        /// Sides from which activation is allowed, set from the up, down, left and right
        /// attributes.
        /// </summary>
        public bool ActivateUp;
        public bool ActivateDown;
        public bool ActivateLeft;
        public bool ActivateRight;

        public OnActivate() : base(TileEventType.ON_ACTIVATE) {
        }

        /// <summary>
        /// A null activator always passes. Otherwise the side tested is the one
        /// GetOppositeOrientation returns for the activator's current facing: if that is LEFT, only
        /// ActivateLeft lets it through, and with all four flags false nothing passes. The method
        /// is virtual so subclasses can change the rule.
        /// </summary>
        public virtual bool CanBeActivated(InteractiveObject parentObject, game.actor.Actor activator) {
            if (activator == null)
                return true;

            var oppositeOrientationOfActivator = Orientation.GetOppositeOrientation(activator.CurrentOrientation);

            if (OrientationType.UP == oppositeOrientationOfActivator && ActivateUp)
                return true;

            if (OrientationType.DOWN == oppositeOrientationOfActivator && ActivateDown)
                return true;

            if (OrientationType.LEFT == oppositeOrientationOfActivator && ActivateLeft)
                return true;

            if (OrientationType.RIGHT == oppositeOrientationOfActivator && ActivateRight)
                return true;

            return false;
        }

        public override void ImportFromXmlAttributes(Xmlnode node) {
            ActivateUp = node.GetBoolAttribute("up");
            ActivateLeft = node.GetBoolAttribute("left");
            ActivateRight = node.GetBoolAttribute("right");
            ActivateDown = node.GetBoolAttribute("down");
        }
    }

    public class OnDisable : TileEvent {
        public OnDisable() : base(TileEventType.ON_DISABLE) {
        }
    }

    public class OnEnable : TileEvent {
        public OnEnable() : base(TileEventType.ON_ENABLE) {
        }
    }

    public class OnEnter : TileEvent {
        public OnEnter() : base(TileEventType.ON_ENTER) {
        }
    }

    public class OnInit : TileEvent {
        public OnInit() : base(TileEventType.ON_INIT) {
        }
    }

    public class OnJavaEvent : TileEvent {
        public string Id;
        public JavaEventTest JavaEventTest;

        public OnJavaEvent() : base(TileEventType.ON_JAVA_EVENT) {
        }

        /// <summary>
        /// Must be assigned before ImportData runs, because the import reads map.CustomMap.
        /// </summary>
        public Map map;

        /// <summary>
        /// The test is taken from the custom map's CustomEvents by this event's id and initialised
        /// with this event as its parent, so a passing test resolves these children; if CustomMap
        /// is not a CustomMap, JavaEventTest stays null.
        /// </summary>
        public override void ImportFromXmlAttributes(Xmlnode node) {
            Id = node.GetAttribute(ID);
            if (map.CustomMap is CustomMap customMap) {
                JavaEventTest = customMap.CustomEvents[Id];
                JavaEventTest.Init(this);
            }
        }
    }

    public class OnLeave : TileEvent {
        public OnLeave() : base(TileEventType.ON_LEAVE) {
        }
    }

    public class OnMoveEnd : TileEvent {
        public OnMoveEnd() : base(TileEventType.ON_MOVE_END) {
        }
    }

    public class OnMoveStart : TileEvent {
        public OnMoveStart() : base(TileEventType.ON_MOVE_START) {
        }
    }

    public class OnPushEnd : TileEvent {
        public OnPushEnd() : base(TileEventType.ON_PUSH_END) {
        }
    }

    public class OnPushStart : TileEvent {
        public OnPushStart() : base(TileEventType.ON_PUSH_START) {
        }
    }

    public class OnRemove : TileEvent {
        public OnRemove() : base(TileEventType.ON_REMOVE) {
        }
    }

    public class OnStateChange : TileEvent {
        public OnStateChange() : base(TileEventType.ON_STATE_CHANGE) {
        }
    }
}
