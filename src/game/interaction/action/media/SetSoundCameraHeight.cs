/*
 * Stores the XML height in the sound component's CameraHeight, then resolves the base action.
 */
using game.actor;
using game.sound;

using game.xml;

namespace game.interaction.action.media;

public class SetSoundCameraHeight : InteractionAction
{
    public int Height;

    public SetSoundCameraHeight() : base(InteractionActionType.MEDIA_SET_SOUND_CAMERA_POSITION)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        SoundMusicComponent.Instance.CameraHeight = Height;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Height = node.GetIntAttribute("height");
    }
}
