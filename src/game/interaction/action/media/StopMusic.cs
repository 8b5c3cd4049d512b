/*
 * Stops music on one channel and passes the base-resolution delegate, so the chain continues when
 * the sound component calls it.
 */
using System;
using game.actor;
using game.logger;
using game.sound;

using game.xml;

namespace game.interaction.action.media;

public class StopMusic : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(StopMusic));

    public string Channel;
    public bool FadeOut;
    public int FadeOutTime;

    public StopMusic() : base(InteractionActionType.MEDIA_STOP_MUSIC)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Action action = delegate { base.Resolve(activator, activated); };

        try
        {
            // The fade-out time is used only when FadeOut is set; otherwise 0 is passed. With the
            // defaults, FadeOut true and fadeOutTime -1, the value -1 is passed.
            SoundMusicComponent.Instance.StopMusic(Channel, FadeOut ? FadeOutTime : 0, action);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while trying to stop music");
            // If stopping throws, the continuation runs here so the chain still moves on.
            action.Invoke();
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Channel = node.GetAttribute("channel");
        FadeOut = node.GetBoolAttribute("fadeOut", true);
        FadeOutTime = node.GetIntAttribute("fadeOutTime", -1);
    }
}
