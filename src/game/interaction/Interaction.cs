/*
 * Defines the tree of scripted interactions. Every node carries a type string and a log label.
 * Containers hold child interactions in order and resolve them one after another against an
 * activator and an activated actor, and groups and macros add an enabled switch and an id. Import
 * runs in two steps: first the log label is built from the XML node, then each subclass reads its
 * own attributes. A child learns its parent when a container adds it, and searches walk the tree
 * depth first, jumping into a named macro of the current map when they meet a macro action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.component;
using game.interaction.action;
using game.interactive;
using game.level;
using game.logger;
using game.xml;

namespace game.interaction {
    /// <summary>
    /// Base node of the tree; subclasses supply Resolve for what happens when the node fires and
    /// ImportFromXmlAttributes for how it reads its XML node.
    /// </summary>
    public abstract class Interaction {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Interaction));

        /// <summary>
        /// Attribute keys; ID is the one subclasses pass to GetAttribute to read their own id.
        /// </summary>
        public static readonly string NAME = "name";
        public static readonly string ID = "id";
        public static readonly string TYPE = "type";

        /// <summary>
        /// Reserved id that GetInteractiveObjectForId resolves to the activator's own interactive
        /// object instead of looking it up by name.
        /// </summary>
        public static readonly string DOLLAR_ACTIVATOR = "$activator";

        /// <summary>
        /// Fixed at construction; it starts the log label and is the value the tree searches
        /// compare against.
        /// </summary>
        private readonly string _interactionType;

        private InteractionContainer _parentContainer;

        /// <summary>
        /// Log label returned by ToString; it holds only the type until ImportData runs, then it
        /// also names the XML node and the runtime class.
        /// </summary>
        protected string InfoForLogs;

        public Interaction(string interactionType) {
            _interactionType = interactionType;
            InfoForLogs = interactionType;
        }

        public static Dictionary<string, string> GenerateMap<T2>(T2 objectType) where T2 : Type {
            Dictionary<string, string> map = new Dictionary<string, string>();
            return map;
        }

        /// <summary>
        /// StoreAttributesForLogging runs first so the trace line below already shows the node;
        /// only then are the subclass attributes read.
        /// </summary>
        public void ImportData(Xmlnode node) {
            StoreAttributesForLogging(node);
            Logger.Trace("Importing data : {0}", InfoForLogs);
            ImportFromXmlAttributes(node);
        }

        public void StoreAttributesForLogging(Xmlnode node) {
            // base.ToString() here is object.ToString, which gives the runtime type's full name,
            // so ToString overrides in subclasses cannot loop back into this label.
            InfoForLogs = $"{_interactionType} {node} [{base.ToString()}]";
        }

        public abstract void Resolve(Actor activator, Actor activated);

        public override string ToString() {
            return InfoForLogs;
        }

        /// <summary>
        /// Only the exact text $activator with a non-null activator takes the shortcut; with a null
        /// activator that id falls through to the ordinary lookup like any other id.
        /// </summary>
        public InteractiveObject GetInteractiveObjectForId(string id, Actor activator, Actor activated) {
            if (DOLLAR_ACTIVATOR == id && activator != null)
                return activator.InteractiveObject;
            return InteractivesComponent.Instance.GetInteractiveObject(id);
        }

        /// <summary>
        /// Set by InteractionContainer.AddInteraction; ContentContainer casts it to
        /// InteractiveContainer to log the owning container's id.
        /// </summary>
        public InteractionContainer ParentContainer {
            get => _parentContainer;
            set => _parentContainer = value;
        }

        public string InteractionType => _interactionType;

        public abstract void ImportFromXmlAttributes(Xmlnode node);
    }

    /// <summary>
    /// Node that owns an ordered list of children and resolves them in insertion order; it is the
    /// base of groups, macros, conditions, events and item content.
    /// </summary>
    public class InteractionContainer : Interaction {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractionContainer));

        private readonly List<Interaction> _interactions = new List<Interaction>();

        public InteractionContainer(string interactionType) : base(interactionType) {
        }

        public List<Interaction> Interactions => _interactions;

        /// <summary>
        /// Appends the child and points its ParentContainer here; adding the same child twice lists
        /// it twice, and it then resolves twice.
        /// </summary>
        public virtual void AddInteraction(Interaction interaction) {
            _interactions.Add(interaction);
            interaction.ParentContainer = this;
        }

        /// <summary>
        /// Removes only the first matching entry and leaves that child's ParentContainer as it was.
        /// </summary>
        public virtual bool RemoveInteraction(Interaction interaction) {
            return _interactions.Remove(interaction);
        }

        public override void ImportFromXmlAttributes(Xmlnode node) {
        }

        /// <summary>
        /// Resolves each child with the same activator and activated pair; Count is read again on
        /// every pass, so children appended to this list while one resolves also run in this same
        /// call.
        /// </summary>
        public override void Resolve(Actor activator, Actor activated) {
            if (_interactions.Count > 0) {
                if (LogManager.IsDebug)
                    Logger.Debug("Resolving children of {0}", this);
                for (var i = 0; i < _interactions.Count; i++) {
                    var interaction = _interactions[i];
                    if (LogManager.IsDebug)
                        Logger.Debug("#{0}/{1} : Resolving child : {2}", i, _interactions.Count - 1, interaction);
                    _interactions[i].Resolve(activator, activated);
                }
            }
            else
            if (LogManager.IsDebug)
                Logger.Debug("No children to resolve for {0}", this);
        }

        /// <summary>
        /// Depth-first search that tests this node first, then each container child in order, then
        /// the extra lists. Children that are not InteractionContainer are never tested. Recursive
        /// calls pass no extra lists, so those lists are searched only at the top level.
        /// </summary>
        public virtual Interaction FindFirstChildrenInteraction(Predicate<Interaction> predicate,
            params List<Interaction>[] additionalInteractions) {
            if (predicate(this))
                return this;

            // A macro action hands the whole search to the current map's macro with the same id,
            // and that macro's result, even null, is returned without looking at this node's
            // children or the extra lists; if no macro has that id, the search carries on below.
            if (InteractionType == InteractionActionType.ADVANCED_MACRO_ACTION.ToString()) {
                var macro = InteractionMacro.GetMacro(((action.advanced.MacroAction)this).Id);

                if (macro != null)
                    return macro.FindFirstChildrenInteraction(predicate);
            }

            foreach (var interaction in _interactions)
                if (interaction != null && interaction is InteractionContainer) {
                    var found = ((InteractionContainer)interaction).FindFirstChildrenInteraction(predicate);
                    if (found != null)
                        return found;
                }

            foreach (var interactions in additionalInteractions)
            foreach (var interaction in interactions)
                if (interaction != null && interaction is InteractionContainer) {
                    var found = ((InteractionContainer)interaction).FindFirstChildrenInteraction(predicate);
                    if (found != null)
                        return found;
                }

            return null;
        }

        /// <summary>
        /// Same walk as FindFirstChildrenInteraction, matching InteractionType against typ; for
        /// example, a search for "group" returns the first InteractionGroup met, this node
        /// included.
        /// </summary>
        public virtual Interaction FindFirstChildrenInteractionOfType(
            string typ,
            params List<Interaction>[] additionalInteractions) {
            if (typ == InteractionType)
                return this;

            if (InteractionType == InteractionActionType.ADVANCED_MACRO_ACTION.ToString()) {
                var macro = InteractionMacro.GetMacro(((action.advanced.MacroAction)this).Id);

                if (macro != null)
                    return macro.FindFirstChildrenInteractionOfType(typ);
            }

            foreach (var interaction in _interactions)
                if (interaction != null && interaction is InteractionContainer) {
                    var found = ((InteractionContainer)interaction).FindFirstChildrenInteractionOfType(typ);
                    if (found != null)
                        return found;
                }

            foreach (var interactions in additionalInteractions)
            foreach (var interaction in interactions)
                if (interaction != null && interaction is InteractionContainer) {
                    var found = ((InteractionContainer)interaction).FindFirstChildrenInteractionOfType(typ);
                    if (found != null)
                        return found;
                }

            return null;
        }
    }

    /// <summary>
    /// Container with an id whose children resolve only while it is enabled.
    /// </summary>
    public class InteractionGroup : InteractionContainer {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractionGroup));

        /// <summary>
        /// False until ImportFromXmlAttributes runs, so a group that was never imported skips its
        /// children.
        /// </summary>
        private bool _enabled;
        private string _id;

        public InteractionGroup() : base("group") {
        }

        public string Id => _id;
        public bool Enabled { get => _enabled; set => _enabled = value; }

        public override void Resolve(Actor activator, Actor activated) {
            if (_enabled)
                base.Resolve(activator, activated);
            else
                Logger.Debug("Group {0} disabled", ToString());
        }

        public override void ImportFromXmlAttributes(Xmlnode node) {
            _id = node.GetAttribute(ID);
            // Set from the enabled attribute at import; the Enabled property can change it later
            // to switch the group on and off.
            _enabled = node.GetBoolAttribute("enabled", true);
        }
    }

    /// <summary>
    /// Named container that macro actions jump into by id.
    /// </summary>
    public class InteractionMacro : InteractionContainer {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractionMacro));

        public static readonly string MACRO = "macro";
        /// <summary>
        /// Shared static container filled by ParseGlobalMacros; it lives for the whole process, so
        /// every parse appends to the same list.
        /// </summary>
        public static readonly InteractionContainer GlobalMacros = new InteractionContainer("GlobalMacros");
        public string Id;

        public InteractionMacro() : base(MACRO) {
        }

        public override void ImportFromXmlAttributes(Xmlnode node) {
            Id = node.GetAttribute(ID);
        }

        public override string ToString() {
            return "MACRO - " + Id;
        }

        /// <summary>
        /// Parses the level named global and appends its macros. Any exception is logged and not
        /// rethrown. Because AddRange runs before the log loop, a failed cast in that loop leaves
        /// every macro of that parse already in GlobalMacros.
        /// </summary>
        public static void ParseGlobalMacros() {
            Logger.Debug("Parsing global macros");

            try {
                var parser = new LevelParser("global");
                Map map = parser.Parse();
                // AddRange writes straight to the list, so these children are not re-parented to
                // GlobalMacros and keep the ParentContainer they had in the parsed map.
                GlobalMacros.Interactions.AddRange(map.Macros.Interactions);
                GlobalMacros.Interactions.ForEach(macro => {
                    Logger.Debug("- loaded global macro {0}", ((InteractionMacro)macro).Id);
                });
            }
            catch (Exception e) {
                Logger.Error(e, "Error while parsing global macros");
            }
        }

        /// <summary>
        /// Looks only in the current map's macro container, not in GlobalMacros, and returns the
        /// first InteractionMacro whose Id matches exactly; a null, empty or whitespace id, or no
        /// match, gives null.
        /// </summary>
        public static InteractionMacro GetMacro(string id) {
            if (string.IsNullOrWhiteSpace(id))
                return null;
            return LevelComponent.Instance.CurrentMap.Macros.Interactions.OfType<InteractionMacro>()
                .FirstOrDefault(macro => id == macro.Id);
        }
    }
}
