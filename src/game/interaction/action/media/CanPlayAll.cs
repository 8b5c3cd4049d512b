/*
 * Turns ambient, music and sound playback permission on or off together, then resolves the base
 * action.
 */
using game.actor;
using game.sound;

using game.xml;

namespace game.interaction.action.media;

public class CanPlayAll : InteractionAction
{
    public bool Enabled;

    public CanPlayAll() : base(InteractionActionType.MEDIA_CAN_PLAY_ALL)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        SoundMusicComponent.Instance.PlayAmbients = Enabled;
        SoundMusicComponent.Instance.PlayMusic = Enabled;
        SoundMusicComponent.Instance.PlaySounds = Enabled;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        // A missing enabled attribute defaults to true, which allows all three.
        Enabled = node.GetBoolAttribute("enabled", true);
    }
}
