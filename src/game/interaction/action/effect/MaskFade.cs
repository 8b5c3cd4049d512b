/*
 * Fades a screen mask toward a colour over a given time, and resolves the base action from a fade
 * listener that removes itself when it fires.
 */
using game.actor;
using game.action;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class MaskFade : InteractionAction
{
    public Microsoft.Xna.Framework.Color TargetColor;
    public int Time;

    public MaskFade() : base(InteractionActionType.EFFECT_MASK_FADE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // A fresh listener is made on each Resolve, so each run tracks its own fade.
        CallbackListenerImpl fadeListener = new CallbackListenerImpl();
        // Only the fifth slot of Set gets a handler; the listener removes itself before resolving
        // so it does not stay attached to later fades.
        fadeListener.Set(null, null, null, null, () =>
        {
            ScreenFaderComponent.Instance.RemoveFadeListener(fadeListener);
            base.Resolve(activator, activated);
        });

        // The listener is attached before StartFade so it is already in place when the fade
        // begins.
        ScreenFaderComponent.Instance.AddFadeListener(fadeListener);
        ScreenFaderComponent.Instance.StartFade(TargetColor, Time);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        TargetColor = node.GetColorAttribute("color");
        Time = node.GetIntAttribute("time");
    }
}
