/*
 * Forwards a sound, a source id and a clear flag to the sound component's PreventSoundPlaying,
 * then resolves the base action.
 */
using game.actor;
using game.logger;
using game.sound;

using game.xml;

namespace game.interaction.action.media;

public class PreventSound : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(PlaySound));

    public string Id;
    public string Source;
    public bool Clear;

    public PreventSound() : base(InteractionActionType.MEDIA_PREVENT_SOUND)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The sound is looked up by Id and passed on as found. Source stays a raw id string here
        // and is not resolved to an actor.
        SoundMusicComponent.Instance.PreventSoundPlaying(
            SoundMusicComponent.Instance.GetSound(Id), Source, Clear);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Source = node.GetAttribute("source");
        Clear = node.GetBoolAttribute("clear");
    }
}
