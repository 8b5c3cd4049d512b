/*
 * Replaces the targeted being's behaviour with a random walk, keeping its speed, mood and sight,
 * and sets the walk area, walk time and wait time taken from the XML. Targets that are not beings
 * are skipped, and the child actions run in every case.
 */
using game.actor;
using game.interaction.behaviour;
using game.xml;

namespace game.interaction.action.behaviour;

public class BehaviourChangeToWalkRandom : InteractionAction
{
    public string Id;
    int _walkArea, _walkTime, _waitTime;

    public BehaviourChangeToWalkRandom() : base(InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_RANDOM) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);
        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                var behaviour = being.Behaviour;
                // Without a behaviour to copy, the values fall back to normal speed, object mood
                // and medium sight. A hero takes friend mood and its actor speed instead.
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

                var newBehaviour = Behaviour.GetBehaviour(interactive.Actor as Being, WalkType.WALK_RANDOM);
                // The import runs with no node before the copied values and walk settings are
                // written. The casts require the WALK_RANDOM walk to be a WalkRandom.
                newBehaviour.ImportFromXmlAttributes(null);
                newBehaviour.SpeedType = speedType;
                newBehaviour.MoodType = moodType;
                newBehaviour.SightType = sightType;
                ((WalkRandom) newBehaviour.Walk).WalkArea = _walkArea;
                ((WalkRandom) newBehaviour.Walk).WalkTime = _walkTime;
                ((WalkRandom) newBehaviour.Walk).WaitTime = _waitTime;
                being.Behaviour = newBehaviour;
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        // The attribute names come from WalkAround's constants, so walk-around and random-walk
        // elements use the same keys.
        _walkArea = node.GetIntAttribute(WalkAround.WALK_AREA);
        _walkTime = node.GetIntAttribute(WalkAround.WALK_TIME);
        _waitTime = node.GetIntAttribute(WalkAround.WAIT_TIME);
    }
}
