/*
 * Makes the targeted being stand still and then resolves the child actions. The work is in
 * ChangeBehaviour, which is public and static, so it can also be called with just a being.
 */
using game.actor;
using game.interaction.behaviour;
using game.xml;

namespace game.interaction.action.behaviour;

public class BehaviourChangeToStill : InteractionAction
{
    public string Id;

    public BehaviourChangeToStill() : base(InteractionActionType.BEHAVIOUR_CHANGE_TO_STILL) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                ChangeBehaviour(being);
            }
        }

        base.Resolve(activator, activated);
    }

    /// <summary>
    /// Picks speed, mood and sight in order of preference: the current behaviour, then the
    /// behaviour state machine, then the hero case, else normal, object and medium. For example, a
    /// being with no behaviour whose state machine reports IsFoe gets its own speed, foe mood and
    /// medium sight. If the machine reports neither friend nor foe, the mood stays object. The
    /// walking sound is stopped whichever source was used.
    /// </summary>
    public static void ChangeBehaviour(Being being)
    {
        var speedType = SpeedType.NORMAL;
        var moodType = MoodType.OBJECT;
        var sightType = SightType.MEDIUM;
        var behaviour = being.Behaviour;
        if (behaviour != null)
        {
            speedType = behaviour.SpeedType;
            moodType = behaviour.MoodType;
            sightType = behaviour.SightType;
        }
        else if (being.BehaviourStateMachine != null)
        {
            speedType = being.SpeedType;
            if (being.BehaviourStateMachine.IsFriend())
            {
                moodType = MoodType.FRIEND;
            }
            else if (being.BehaviourStateMachine.IsFoe())
            {
                moodType = MoodType.FOE;
            }
        }
        else if (being is Hero)
        {
            moodType = MoodType.FRIEND;
            speedType = being.SpeedType;
        }

        being.ActorStateMachine.StopWalkingSound();

        var newBehaviour = Behaviour.GetBehaviour(being, WalkType.STILL);
        newBehaviour.ImportFromXmlAttributes(null);
        newBehaviour.SpeedType = speedType;
        newBehaviour.MoodType = moodType;
        newBehaviour.SightType = sightType;
        being.Behaviour = newBehaviour;
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
