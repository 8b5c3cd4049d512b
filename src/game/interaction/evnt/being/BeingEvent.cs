/*
 * Maps a being event name to one of four event containers, each subclass fixing only its
 * BeingEventType; the children run when the container is resolved. Names are upper-cased before
 * Enum.TryParse, so "on_heal" gives a new OnHeal, while blank or unknown names give null.
 */
using System;
using game.logger;

namespace game.interaction.evnt.being {
    public abstract class BeingEvent : InteractionContainer {
        private readonly BeingEventType _type;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BeingEvent));

        public BeingEvent(BeingEventType type) : base(type.ToString()) {
            _type = type;
        }

        public static BeingEvent GetBeingEvent(string tileEvent) {
            if (string.IsNullOrWhiteSpace(tileEvent))
                return null;

            if (!Enum.TryParse(tileEvent.ToUpperInvariant(), out BeingEventType type))
                return null;

            return GetBeingEvent(type);
        }

        /// <summary>
        /// Each call builds a new instance; a value without a case returns null.
        /// </summary>
        public static BeingEvent GetBeingEvent(BeingEventType type) {
            switch (type) {
                case BeingEventType.ON_DAMAGE:
                    return new OnDamage();
                case BeingEventType.ON_BEFORE_DEATH:
                    return new OnBeforeDeath();
                case BeingEventType.ON_DEATH:
                    return new OnDeath();
                case BeingEventType.ON_HEAL:
                    return new OnHeal();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The same value also serves as InteractionType, since the constructor passes its name to
        /// the base.
        /// </summary>
        public BeingEventType Type => _type;

        public override string ToString() {
            return string.Format("BEING EVENT - {0}", InfoForLogs);
        }
    }

    public class OnBeforeDeath : BeingEvent {
        public OnBeforeDeath() : base(BeingEventType.ON_BEFORE_DEATH) {
        }
    }

    public class OnDamage : BeingEvent {
        public OnDamage() : base(BeingEventType.ON_DAMAGE) {
        }
    }

    public class OnDeath : BeingEvent {
        public OnDeath() : base(BeingEventType.ON_DEATH) {
        }
    }

    public class OnHeal : BeingEvent {
        public OnHeal() : base(BeingEventType.ON_HEAL) {
        }
    }
}
