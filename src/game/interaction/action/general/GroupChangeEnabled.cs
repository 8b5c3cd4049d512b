/*
 * Enables or disables every interaction group whose id matches, then resolves the base action
 * whether or not any group matched.
 */
using game.actor;
using game.component;
using game.logger;
using game.xml;

namespace game.interaction.action.general;

public class GroupChangeEnabled : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(GroupChangeEnabled));

    public string Id;
    public bool Enabled;

    public GroupChangeEnabled() : base(InteractionActionType.GENERAL_GROUP_ENABLE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The loop does not stop at the first hit, so duplicate ids are all set; with no match
        // nothing changes but the action still resolves.
        foreach (InteractionGroup group in InteractivesComponent.Instance.Groups)
        {
            if (group.Id == Id)
                group.Enabled = Enabled;
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(Interaction.ID);
        Enabled = node.GetBoolAttribute("enabled");
    }
}
