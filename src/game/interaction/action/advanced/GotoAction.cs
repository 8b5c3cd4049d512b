/*
 * Jumps to a label action: it looks in the shared InteractivesComponent.GotoLabels for the
 * LabelAction whose Id equals this Id and resolves it. The label's children then run instead of
 * this action's own children, which are never resolved here. A null Id does nothing at all.
 */
using System;
using System.Diagnostics;
using System.Linq;
using game.actor;
using game.component;
using game.level.custo;
using game.logger;
using game.xml;

namespace game.interaction.action.advanced;

public class GotoAction : InteractionAction
{
    static readonly Logger Logger = LogManager.GetLogger(typeof(GotoAction));
    public string Id;

    public GotoAction() : base(InteractionActionType.ADVANCED_GOTO_ACTION) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        if (Id != null)
        {
            Logger.Debug("Trying to find goto label : {0}", Id);
            LabelAction label = null;
            try
            {
                // First throws when no label matches; the catch logs the error and leaves label
                // null, so the jump is quietly skipped.
                label = InteractivesComponent.Instance.GotoLabels.First(action => Id == action.Id);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to find goto label : {0}", Id);
            }

            label?.Resolve(activator, activated);
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
