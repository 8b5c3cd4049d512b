/*
 * Writes the translated text for its value id to the info log, then resolves normally.
 */
using game.actor;
using game.logger;
using game.text;
using game.xml;

namespace game.interaction.action.output
{
    public class LogAction : InteractionAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LogAction));
        public string Value;

        public LogAction() : base(InteractionActionType.OUTPUT_LOG)
        {
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            // Value is a text id, not a literal message, so it passes through TextManager before
            // being logged.
            Logger.Info(TextManager.Instance.GetText(Value));
            base.Resolve(activator, activated);
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Value = node.GetAttribute("value", null);
        }
    }
}
