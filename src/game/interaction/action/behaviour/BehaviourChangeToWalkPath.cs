/*
 * Puts the targeted being on a scripted path walk and defers this action's children until the path
 * ends. The path list from XML is stored on the new WalkPath walk. A callback on the being's
 * BehaviourStateWalkPath state later runs the child resolution with the original activator and
 * activated actors. Speed, mood and sight carry over as in the other behaviour changes.
 */
using System.Diagnostics;
using game.actor;
using game.fsm.behaviour;
using game.interaction.behaviour;
using game.logger;
using game.util;
using game.xml;

namespace game.interaction.action.behaviour;

public class BehaviourChangeToWalkPath : InteractionAction
{
    static readonly Logger Logger = LogManager.GetLogger(typeof(BehaviourChangeToWalkPath));
    public string Id;
    public string[] Paths;

    public BehaviourChangeToWalkPath() : base(InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_PATH) { }

    /// <summary>
    /// Resolve never resolves the children directly; they run only from the callback. So when the
    /// target is missing, is not a being, or has a walk state that is not BehaviourStateWalkPath,
    /// no children run from here.
    /// </summary>
    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                var behaviour = being.Behaviour;
                var speedType = SpeedType.NORMAL;
                var moodType = MoodType.OBJECT;
                var sightType = SightType.MEDIUM;
                if (behaviour != null)
                {
                    speedType = behaviour.SpeedType;
                    moodType = behaviour.MoodType;
                    sightType = behaviour.SightType;
                }
                else if (interactive.Actor is Hero)
                {
                    moodType = MoodType.FRIEND;
                    speedType = interactive.Actor.SpeedType;
                }

                var newBehaviour = Behaviour.GetBehaviour(being, WalkType.WALK_PATH);
                newBehaviour.ImportFromXmlAttributes(null);
                newBehaviour.SpeedType = speedType;
                newBehaviour.MoodType = moodType;
                newBehaviour.SightType = sightType;
                ((WalkPath) newBehaviour.Walk).TargetPaths = Paths;
                being.Behaviour = newBehaviour;

                BehaviourState state = being.BehaviourStateMachine.StateBaseWalk;
                if (state is BehaviourStateWalkPath behaviourStateWalkPath)
                {
                    // Inside the lambda, base.Resolve calls the InteractionAction implementation,
                    // not this override, so reaching the end of the path runs only the children
                    // and does not restart the walk.
                    behaviourStateWalkPath.FinishedPathCallback = () =>
                    {
                        Logger.Debug("Calling children actions because we've reached end of walk path");
                        base.Resolve(activator, activated);
                    };
                }
            }
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        // Segments are separated by '-'. For example, "a-left" yields two segments whose second is
        // a direction, so ArrayUtil.Copy is given the paths together with a one-element array
        // holding "stop". Only exactly two segments are checked; longer lists are kept as given.
        Paths = node.GetAttribute("walk_paths").Split('-');
        if (Paths.Length == 2)
        {
            var lastPath = Paths[1];
            if (lastPath == "up" || lastPath == "down" || lastPath == "left" || lastPath == "right")
            {
                Logger.Warn(
                    "Consolidating Walk path to add STOP to prevent locked path finding for actor {0}",
                    Id);
                Paths = ArrayUtil.Copy(Paths, new[] { "stop" });
            }
        }
    }
}
