using game.actor;
using game.logger;
using game.manager;
using game.xml;

namespace game.interaction.action.general;

/// <summary>
/// Unlocks an achievement by name through AchievementManager, then resolves the base action in the
/// same call.
/// </summary>
public class UnlockAchievement : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(UnlockAchievement));

    public string Name;

    public UnlockAchievement() : base(InteractionActionType.GENERAL_ACHIEVEMENT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Resolution does not wait on the unlock; the next line runs right after the call returns.
        AchievementManager.Instance.UnlockAchievement(Name);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        // Only the name attribute is read; the achievement to unlock is fixed when the XML is
        // imported.
        Name = node.GetAttribute(Interaction.NAME);
    }
}
