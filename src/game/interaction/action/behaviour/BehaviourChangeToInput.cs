/*
 * Switches the targeted being to an input-driven walk behaviour while keeping its speed, mood and
 * sight. The XML node saved at import is replayed into the new behaviour at resolve time, so walk
 * settings written on this action's element reach that behaviour.
 */
using game.actor;
using game.interaction.behaviour;
using game.xml;

namespace game.interaction.action.behaviour;

public class BehaviourChangeToInput : InteractionAction
{
    public string Id;
    Xmlnode _node;

    public BehaviourChangeToInput() : base(InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_INPUT) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                var behaviour = being.Behaviour;
                // Defaults used when there is no behaviour to copy: normal speed, object mood and
                // medium sight. A hero without a behaviour instead gets friend mood and its own
                // actor speed.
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

                var newBehaviour = Behaviour.GetBehaviour(interactive.Actor as Being, WalkType.INPUT);
                newBehaviour.ImportFromXmlAttributes(_node);
                // The carried-over values are written after the import, so they take precedence
                // over anything the imported attributes set.
                newBehaviour.SpeedType = speedType;
                newBehaviour.MoodType = moodType;
                newBehaviour.SightType = sightType;
                being.Behaviour = newBehaviour;
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        _node = node;
    }
}
