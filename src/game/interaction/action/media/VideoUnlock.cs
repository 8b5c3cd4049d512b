/*
 * Marks a video as watched by id, then resolves the base action.
 */
using game.actor;
using game.video;

using game.xml;

namespace game.interaction.action.media;

public class VideoUnlock : InteractionAction
{
    public string Id;

    public VideoUnlock() : base(InteractionActionType.MEDIA_VIDEO_UNLOCK)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // A missing id skips the marking, and base.Resolve still runs.
        if (Id != null) CutsceneComponent.Instance.SetVideoWatched(Id);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
