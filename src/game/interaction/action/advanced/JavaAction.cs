/*
 * Runs a script delegate that the current custom map registered under this Id, passing this action
 * and the activator. Nothing happens when there is no custom map or no entry for the Id.
 */
using game.actor;
using game.level;
using game.level.custo;
using game.xml;

namespace game.interaction.action.advanced;

public class JavaAction : InteractionAction
{
    public string Id;

    public JavaAction() : base(InteractionActionType.ADVANCED_JAVA_ACTION) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        CustomMap map = LevelComponent.Instance.CurrentMap.CustomMap;
        if (map != null)
        {
            JavaActionExec<JavaAction, Actor> action = null;
            map.CustomActions.TryGetValue(Id, out action);
            if (action != null)
            {
                action(this, activator);
            }
        }
    }

    /// <summary>
    /// Runs the inherited child-action resolution, which Resolve never does itself, so code holding
    /// this action, such as the delegate it receives, can continue the chain.
    /// </summary>
    public void ResolveChildActions(Actor activator, Actor activated = null)
    {
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
