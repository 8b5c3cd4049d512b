/*
 * Models movement behaviours as a small class hierarchy in which Walk carries only the WalkType
 * tag. GetWalk is a factory that creates the matching subclass with default settings. The caller
 * then passes an XML node to ImportFromXmlAttributes so each subclass reads its own parameters
 * from attributes. Subclasses without parameters keep the empty base import. WalkPath additionally
 * splits a dash-separated list of steps and, for two-step lists ending in a direction,
 * consolidates it with a stop step.
 */
using System;
using game.logger;
using game.xml;

namespace game.interaction.behaviour
{
    public abstract class Walk
    {
        /// <summary>
        /// Fixed by each subclass constructor, so it always matches the concrete type GetWalk
        /// produced.
        /// </summary>
        protected readonly WalkType walkType;
        
        public Walk(WalkType walkType) {
            this.walkType = walkType;
        }

        /// <summary>
        /// Returns a fresh instance with default field values; ImportFromXmlAttributes must be
        /// called afterwards to load settings. Enum values without a case fall back to WalkStill.
        /// </summary>
        public static Walk GetWalk(WalkType walkType)
        {
            switch (walkType)
            {
                case WalkType.STILL:
                    return new WalkStill();
                case WalkType.WALK_AROUND:
                    return new WalkAround();
                case WalkType.WALK_RANDOM:
                    return new WalkRandom();
                case WalkType.WALK_PATH:
                    return new WalkPath();
                case WalkType.INPUT:
                    return new WalkInput();
                case WalkType.LOOK:
                    return new WalkLook();
                default:
                    return new WalkStill();
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses with settings override it and call base first.
        /// </summary>
        public virtual void ImportFromXmlAttributes(Xmlnode node) { }
        
        public WalkType WalkType => walkType;
    }

    public class WalkAround : Walk
    {
        public static String WALK_AREA = "walk_area";
        public static String WALK_TIME = "walk_time";
        public static String WAIT_TIME = "wait_time";

        public int WalkArea;
        public int WalkTime;
        public int WaitTime;
        
        public WalkAround() : base(WalkType.WALK_AROUND) { }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            base.ImportFromXmlAttributes(node);
            
            // Each value is read as an integer and falls back to 0 when the attribute is absent.
            WalkArea = node.GetIntAttribute(WALK_AREA, 0);
            WalkTime = node.GetIntAttribute(WALK_TIME, 0);
            WaitTime = node.GetIntAttribute(WAIT_TIME, 0);
        }
    }

    public class WalkInput : Walk
    {
        public WalkInput() : base(WalkType.INPUT) { }
    }

    public class WalkLook : Walk
    {
        public static String LOOK_TARGET = "look_target";
        public static String SEE_THROUGH = "see_through";

        public string LookTarget;
        public bool SeeThrough;
        
        public WalkLook() : base(WalkType.LOOK) { }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            base.ImportFromXmlAttributes(node);
            // LookTarget falls back to "hero" and SeeThrough to false when their attributes are
            // missing.
            LookTarget = node.GetAttribute(LOOK_TARGET, "hero");
            SeeThrough = node.GetBoolAttribute(SEE_THROUGH, false);
        }
    }
    
    public class WalkPath : Walk
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(WalkPath));
        
        /// <summary>
        /// Path steps in order; this stays null if parsing fails before the split.
        /// </summary>
        public string[] TargetPaths;

        public WalkPath() : base(WalkType.WALK_PATH) { }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            base.ImportFromXmlAttributes(node);
            
            try
            {
                // If this comes back null, Split throws and the catch below logs it, leaving
                // TargetPaths unset.
                String paths = node.GetAttribute("walk_paths", null);
                // For example, "left-right" gives the two steps "left" and "right".
                TargetPaths = paths.Split('-');

                if (TargetPaths.Length == 2) // Only two ways is problematic because of inverting directions
                {
                    String nextPath = TargetPaths[1];
                    // Only a second step that is one of the four direction words triggers the
                    // consolidation; any other second step keeps the two-element list.
                    if (nextPath == "up" || nextPath == "down" || nextPath == "left" || nextPath == "right")
                    {
                        Logger.Warn("Consolidating Walk path to add STOP to prevent locked path finding");
                        TargetPaths = util.ArrayUtil.Copy(TargetPaths, "stop");
                    }
                }
            }
            catch (Exception e)
            {
                // Parsing errors are logged and swallowed, so loading goes on with whatever
                // TargetPaths held at the failure.
                Logger.Warn(e, "error while parsing paths");
            }
        }
    }

    public class WalkRandom : Walk
    {
        /// <summary>
        /// Uses the same attribute keys as WalkAround; the two classes read identical settings and
        /// differ only in their WalkType.
        /// </summary>
        public static String WALK_AREA = "walk_area";
        public static String WALK_TIME = "walk_time";
        public static String WAIT_TIME = "wait_time";

        public int WalkArea;
        public int WalkTime;
        public int WaitTime;
        
        public WalkRandom() : base(WalkType.WALK_RANDOM) {}
        
        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            base.ImportFromXmlAttributes(node);
            
            WalkArea = node.GetIntAttribute(WALK_AREA, 0);
            WalkTime = node.GetIntAttribute(WALK_TIME, 0);
            WaitTime = node.GetIntAttribute(WAIT_TIME, 0);
        }
    }

    public class WalkStill : Walk
    {
        /// <summary>
        /// Also the fallback type that GetWalk returns for unmatched walk types.
        /// </summary>
        public WalkStill() : base(WalkType.STILL) { }
    }
}
