/*
 * Shows a dialog box for an action and holds back the rest of the action's resolution until the
 * dialog closes. Attributes read from XML give the text and title ids, images, icon placement and
 * timing. Resolve turns the owning being toward the activator, swaps in a variant title when
 * conditions hold, translates the ids, and hands a close callback to the UI.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.persistence;
using game.setting;
using game.sprite;
using game.text;
using game.texture;
using game.ui;
using game.xml;

namespace game.interaction.action.output
{
    public class DialogAction : InteractionAction
    {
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

        public DialogAction() : base(InteractionActionType.OUTPUT_DIALOG)
        {
        }

        /// <summary>
        /// Lets subclasses reuse this dialog behaviour under their own action type.
        /// </summary>
        protected DialogAction(InteractionActionType otherSubType) : base(otherSubType)
        {
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Actor me = ParentActor;
            // The owning being turns to face the activator only when the activator is someone else
            // and stands in front of it.
            if (me is Being && me != activator && activator != null && activator.IsInFront(me))
            {
                me.SetCurrentOrientation(Orientation.GetOppositeOrientation(activator.CurrentOrientation));
                me.Update(0);
            }

            if (new List<string> { "name.Corvo", "name.Hair", "name.Hugo", "name.Sosa", "name.Spader", "name.Virgin" }.Contains(TitleId) && PersistenceManager.Instance.InventoryPersistenceManager.HasAllFamiliarItems())
            {
                // The suffixed id no longer matches the list, so later resolves do not append the
                // suffix again; the field keeps the suffixed id.
                TitleId += ".Familiar";
            }
            Title = TextManager.Instance.GetText(TitleId);
            Text = TextManager.Instance.GetText(TextId);

            // Runs when the dialog closes. base.Resolve is delayed to that point instead of being
            // called at the end of this method.
            void hideAndResolve()
            {
                UiComponent.Instance.HideCurrentComponent();
                base.Resolve(activator, activated);
            }

            // An empty Icon or Image gives a null texture. IconSide "left" or "right" sets one
            // flag; any other value leaves both flags false.
            Dialog dialog = UiComponent.Instance.ShowDialog(Theme, Title, Text, string.IsNullOrEmpty(Icon) ? null : TextureManager.Instance.GetTexture(Icon), string.IsNullOrEmpty(Image) ? null : TextureManager.Instance.GetTexture(Image), new[] { ImageOffsetX, ImageOffsetY }, "left" == IconSide, "right" == IconSide, Timer, null, hideAndResolve);

            // The reveal needs the global setting, a positive Speed and some text, so speed="0"
            // turns the reveal off for this dialog.
            if (SettingsManager.Instance.TextReveal && Speed > 0 && !string.IsNullOrEmpty(Text))
            {
                dialog.DisplayCallback = () =>
                {
                    dialog.TextBitmapText.StartReveal(0, Dialog.DefaultLineCount, Speed);
                };
            }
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
            // Theme is not read from XML, so every imported dialog uses DEFAULT.
            Theme = DialogTheme.DEFAULT;
            Speed = node.GetIntAttribute("speed", BitmapText.DefaultRevealSpeed);
            Timer = node.GetIntAttribute("timer", 0);
        }
    }
}
