/*
 * Maps a map event name to its event container, one subclass per MapEventType, each built fresh;
 * the children run when the event is resolved. Names are upper-cased and parsed with
 * Enum.TryParse, so "on_start" yields OnStart, and blank or unknown text yields null. The
 * ON_JAVA_EVENT form only stores its id from XML.
 */
using System;
using game.level;
using game.level.custo;
using game.logger;
using game.xml;

namespace game.interaction.evnt.map {
    public abstract class MapEvent : InteractionContainer {
        public readonly MapEventType Type;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MapEvent));

        /// <summary>
        /// Public field that the constructor and factory leave unset; whoever creates the event
        /// assigns it.
        /// </summary>
        public Map map;

        public MapEvent(MapEventType type) : base(type.ToString()) {
            Type = type;
        }

        public static MapEvent GetMapEvent(string mapEvent) {
            if (string.IsNullOrWhiteSpace(mapEvent))
                return null;

            if (!Enum.TryParse(mapEvent.ToUpperInvariant(), out MapEventType type))
                return null;

            return GetMapEvent(type);
        }

        /// <summary>
        /// A type with no case, including an undefined numeric value that parsed, returns null.
        /// </summary>
        public static MapEvent GetMapEvent(MapEventType type) {
            switch (type) {
                case MapEventType.ON_BEFORE_START:
                    return new OnBeforeStart();
                case MapEventType.ON_END:
                    return new OnEnd();
                case MapEventType.ON_ITEM_EAT:
                    return new OnItemEat();
                case MapEventType.ON_ITEM_EQUIP:
                    return new OnItemEquip();
                case MapEventType.ON_ITEM_UNEQUIP:
                    return new OnItemUnequip();
                case MapEventType.ON_ITEM_USE:
                    return new OnItemUse();
                case MapEventType.ON_JAVA_EVENT:
                    return new OnJavaEvent();
                case MapEventType.ON_START:
                    return new OnStart();
                case MapEventType.ON_UPDATE:
                    return new OnUpdate();
                default:
                    return null;
            }
        }

        public override string ToString() {
            return string.Format("MAP EVENT - {0}", InfoForLogs);
        }
    }

    public class OnBeforeStart : MapEvent {
        public OnBeforeStart() : base(MapEventType.ON_BEFORE_START) {
        }
    }

    public class OnEnd : MapEvent {
        public OnEnd() : base(MapEventType.ON_END) {
        }
    }

    public class OnItemEat : MapEvent {
        public OnItemEat() : base(MapEventType.ON_ITEM_EAT) {
        }
    }

    public class OnItemEquip : MapEvent {
        public OnItemEquip() : base(MapEventType.ON_ITEM_EQUIP) {
        }
    }

    public class OnItemUnequip : MapEvent {
        public OnItemUnequip() : base(MapEventType.ON_ITEM_UNEQUIP) {
        }
    }

    public class OnItemUse : MapEvent {
        public OnItemUse() : base(MapEventType.ON_ITEM_USE) {
        }
    }

    /// <summary>
    /// Unlike the tile version, this import reads only the id; JavaEventTest stays null until it is
    /// assigned from outside.
    /// </summary>
    public class OnJavaEvent : MapEvent {
        public string Id;
        public JavaEventTest JavaEventTest;

        public OnJavaEvent() : base(MapEventType.ON_JAVA_EVENT) {
        }

        /// <summary>
        /// Overrides the empty import of InteractionContainer so the id attribute is kept.
        /// </summary>
        public override void ImportFromXmlAttributes(Xmlnode node) {
            Id = node.GetAttribute(ID);
        }
    }

    public class OnStart : MapEvent {
        public OnStart() : base(MapEventType.ON_START) {
        }
    }

    public class OnUpdate : MapEvent {
        public OnUpdate() : base(MapEventType.ON_UPDATE) {
        }
    }
}
