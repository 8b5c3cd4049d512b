/*
 * Plays a cutscene by id and holds base resolution until the cutscene player calls the delegate
 * back. If PlayCutscene returns false or throws, the delegate runs at once so the interaction
 * still continues.
 */
using System;
using game.actor;
using game.logger;
using game.video;

using game.xml;

namespace game.interaction.action.media;

public class PlayCutscene : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(PlayCutscene));
    public string Id;

    public PlayCutscene() : base(InteractionActionType.MEDIA_PLAY_CUTSCENE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {

        Action action = delegate { base.Resolve(activator, activated); };

        try
        {
            if (!CutsceneComponent.Instance.CutscenePlayer.PlayCutscene(Id, action)) action.Invoke();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while trying to play video");
            action.Invoke();
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
