/*
 * Shows a prompt with a list of choices and resolves the one the player picks. Choices added as
 * children are kept in their own lists rather than among the base children. Each choice gets a
 * persistence id built from its map, actor, prompt text id and choice text. On Resolve, only
 * choices whose condition passes are offered; the pick records a variable, resolves the choice and
 * then resolves the prompt itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.interaction.condition;
using game.level;
using game.persistence;
using game.sprite;
using game.text;
using game.texture;
using game.ui;
using game.xml;

namespace game.interaction.action.output
{
    public class PromptAction : InteractionAction
    {
        /// <summary>
        /// The choices offered in the latest Resolve, rebuilt on every call.
        /// </summary>
        private List<PromptChoice> _availableChoices;
        public readonly List<PromptChoice> Choices = new List<PromptChoice>();
        public DialogTheme Theme;

        public string TextId;
        public string TitleId;
        public string Text;
        public string Title;
        public string Image;
        public int ImageOffsetX;
        public int ImageOffsetY;
        public string Icon;
        public string IconSide;
        public int Timer;
        public int Speed;

        /// <summary>
        /// The same choices typed as Interaction, passed to the base search methods as extra
        /// candidates.
        /// </summary>
        private List<Interaction> _choicesInConvenientListToUseForFind = new List<Interaction>();

        public PromptAction() : base(InteractionActionType.OUTPUT_PROMPT)
        {

        }

        public override void AddInteraction(Interaction interaction)
        {
            if (interaction is PromptChoice)
            {
                _choicesInConvenientListToUseForFind.Add(interaction);
                PromptChoice promptChoice = (PromptChoice)interaction;
                Choices.Add(promptChoice);
                promptChoice.ParentContainer = this;

                // Example: map "forest", no owning actor, TextId "intro" and choice text "yes"
                // give "prompt_choice_forest_forest_intro_yes". With no map and no actor, both
                // parts are "global".
                var mapName = "global";
                Map map = ParentMap;
                if (map != null)
                {
                    mapName = map.Name;
                }

                var actorId = mapName;
                Actor actor = ParentActor;
                if (actor != null)
                {
                    actorId = actor.Id;
                }

                // ParentMap, ParentActor and TextId are read when the choice is added, so the id
                // reflects the chain and attributes as they stand at that moment. A null TextId or
                // Text adds nothing between the underscores.
                promptChoice.PersistenceId = $"prompt_choice_{mapName}_{actorId}_{TextId}_{promptChoice.Text}";
                // Returning here keeps choices out of the base child list.
                return;
            }

            base.AddInteraction(interaction);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            // A choice with no condition is always offered.
            _availableChoices = Choices.Where(promptChoice => promptChoice.Condition == null || promptChoice.Condition.Test(activator, activated)).ToList();

            Actor me = ParentActor;
            if (me is Being && me != activator && activator != null && activator.IsInFront(me))
            {
                me.SetCurrentOrientation(activator.CurrentOrientation.GetOpposedOrientation());
                me.Update(0);
            }

            if (new List<string> { "name.Corvo", "name.Hair", "name.Hugo", "name.Sosa", "name.Spader", "name.Virgin" }.Contains(TitleId) && PersistenceManager.Instance.InventoryPersistenceManager.HasAllFamiliarItems())
            {
                TitleId += ".Familiar";
            }

            Title = TextManager.Instance.GetText(TitleId);
            Text = TextManager.Instance.GetText(TextId);

            void hideAndResolve(PromptChoice promptChoice)
            {
                UiComponent.Instance.HideCurrentComponent();
                // Marks the picked choice as taken under its PersistenceId, then runs the choice's
                // own resolution and finally the prompt's.
                PersistenceManager.Instance.VariablePersistenceManager.SetVariable(promptChoice.PersistenceId, "true");
                promptChoice.Resolve(activator, activated);
                base.Resolve(activator, activated);
            }

            UiComponent.Instance.ShowPrompt(Theme, Title, Text, TextureManager.Instance.GetTexture(Icon), TextureManager.Instance.GetTexture(Image), new[] { ImageOffsetX, ImageOffsetY }, "left" == IconSide, "right" == IconSide, _availableChoices, Timer, hideAndResolve);
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            TextId = node.GetAttribute(ID, null);
            TitleId = node.GetAttribute("title", null);
            Icon = node.GetAttribute("icon", null);
            Image = node.GetAttribute("image", null);
            ImageOffsetX = node.GetIntAttribute("imageOffsetX", 0);
            ImageOffsetY = node.GetIntAttribute("imageOffsetY", 0);
            IconSide = node.GetAttribute("iconside", null);
            Speed = node.GetIntAttribute("speed", BitmapText.DefaultRevealSpeed);
            Timer = node.GetIntAttribute("timer", 0);
        }
        
        /// <summary>
        /// The caller's additionalInteractions are replaced by the choice list, so the base search
        /// also reaches the choices.
        /// </summary>
        public override Interaction FindFirstChildrenInteraction(Predicate<Interaction> predicate, params List<Interaction>[] additionalInteractions)
        {
            return base.FindFirstChildrenInteraction(predicate, _choicesInConvenientListToUseForFind);
        }

        public override Interaction FindFirstChildrenInteractionOfType(string typ, params List<Interaction>[] additionalInteractions)
        {
            return base.FindFirstChildrenInteractionOfType(typ, _choicesInConvenientListToUseForFind);
        }
    }
}
