/*
 * Sets the mood of the targeted being, both on its behaviour and through ChangeMood. Beings
 * without a behaviour are left alone, and the child actions run either way.
 */
using System;
using game.actor;
using game.interaction.behaviour;
using game.util;
using game.xml;

namespace game.interaction.action.behaviour;

public class BehaviourChangeMood : InteractionAction
{
    public string Id;
    public MoodType MoodType;

    public BehaviourChangeMood() : base(InteractionActionType.BEHAVIOUR_CHANGE_MOOD) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);
        if (interactive != null && interactive.Actor is Being being && being.Behaviour != null)
        {
            being.Behaviour.MoodType = MoodType;
            being.ChangeMood(MoodType);
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        // A missing or unparsable mood attribute is swallowed, so MoodType keeps its prior value,
        // which on a fresh action is the enum default.
        try
        {
            MoodType = EnumUtil.ParseEnum<MoodType>(node.GetAttribute("mood"), true);
        }
        catch (Exception)
        {
        }
    }
}
