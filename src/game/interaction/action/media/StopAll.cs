/*
 * Stops all sound and music, with fade-out on by default, then resolves the base action.
 */
using System;
using game.actor;
using game.logger;
using game.sound;

using game.xml;

namespace game.interaction.action.media;

public class StopAll : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(StopAll));

    public bool FadeOut;

    public StopAll() : base(InteractionActionType.MEDIA_STOP_ALL)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Action action = delegate { base.Resolve(activator, activated); };

        try
        {
            SoundMusicComponent.Instance.StopAll(FadeOut);
            // The continuation runs only after StopAll returns. If StopAll throws, the error is
            // logged and base.Resolve is not reached.
            action.Invoke();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while trying to stop all");
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        FadeOut = node.GetBoolAttribute("fadeOut", true);
    }
}
