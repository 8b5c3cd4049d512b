/*
 * Shows a localized subtitle dialog. The base action is resolved only when the dialog closes,
 * after the current UI component is hidden. When text reveal is enabled, the text and its shadow
 * start revealing together once the dialog is displayed.
 */
using game.actor;
using game.component;
using game.setting;
using game.text;
using game.ui;
using game.xml;

namespace game.interaction.action.output;

public class SubtitleAction : InteractionAction
{
    public string Text;
    public int Speed = BitmapText.DefaultRevealSpeed;

    public SubtitleAction() : base(InteractionActionType.OUTPUT_SUBTITLE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        SubtitleDialog subtitles = UiComponent.Instance.ShowSubtitle(TextManager.Instance.GetText(Text));
        subtitles.CloseCallback = delegate
        {
            UiComponent.Instance.HideCurrentComponent();
            base.Resolve(activator, activated);
        };

        // A reveal needs the setting on, a positive Speed and non-empty text; otherwise no display
        // callback is set.
        if (SettingsManager.Instance.TextReveal && Speed > 0 && !string.IsNullOrEmpty(Text))
        {
            subtitles.DisplayCallback = delegate
            {
                subtitles.TextBitmapText.StartReveal(0, Dialog.DefaultLineCount, Speed);
                subtitles.TextShadowBitmapText.StartReveal(0, Dialog.DefaultLineCount, Speed);
            };
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Text = node.GetAttribute("value");
    }
}
