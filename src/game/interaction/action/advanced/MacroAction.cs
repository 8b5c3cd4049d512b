/*
 * Runs a named InteractionMacro looked up by id, passing on the same activator and activated
 * actors. A missing macro is logged as a warning instead of failing. The base resolve runs after
 * the macro's resolve returns, and also when no macro was found.
 */
using game.interaction.evnt;
using game.logger;
using game.xml;

namespace game.interaction.action.advanced
{
    /// <summary>
    /// Another interaction action.
    /// </summary>
    public class MacroAction : InteractionAction
	{
		
		private static readonly Logger Logger = LogManager.GetLogger(typeof(MacroAction));

		public string Id;
		
		public MacroAction()
			: base(InteractionActionType.ADVANCED_MACRO_ACTION)
		{
		}
		
		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			Logger.Debug("Trying to resolve macro with id {0}", Id);
			InteractionMacro macro = InteractionMacro.GetMacro(Id);
			if (macro != null) 
			{
				macro.Resolve(activator, activated);
			} 
			else
			{
				Logger.Warn("Macro with id {0} is not existing", Id);
			}
			// Reached in both branches, so a missing macro does not block the base resolve.
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
		}
	}
}
