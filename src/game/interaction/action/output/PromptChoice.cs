/*
 * One option of a prompt: its label text, an optional condition that decides whether it is shown,
 * and the persistence id its prompt assigns.
 */
using game.actor;
using game.interaction.condition;
using game.xml;

namespace game.interaction.action.output
{
    public class PromptChoice : InteractionAction
    {
        public string Text;
        public Condition Condition;

        public string PersistenceId;

        public PromptChoice() : base(InteractionActionType.OUTPUT_CHOICE)
        {
        }

        public override void AddInteraction(Interaction interaction)
        {
            // A Condition child becomes the gate instead of a normal child; a second one replaces
            // the first.
            if (interaction is Condition)
            {
                Condition = (Condition)interaction;
                interaction.ParentContainer = this;
                return;
            }

            base.AddInteraction(interaction);
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Text = node.GetAttribute("text", null);
        }
    }
}
