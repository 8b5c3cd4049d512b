/*
 * Sets or clears the hero's sprinting sound by looking up a sound id from XML, then resolves the
 * base action immediately.
 */
using game.actor;
using game.component;
using game.interaction.action.being;
using game.sound;
using game.xml;

namespace game.interaction.action.hero;

public class HeroChangeSprintSound : InteractionAction
{
    public string Id;

    public string RunSound;

    public HeroChangeSprintSound() : base(InteractionActionType.HERO_CHANGE_RUN_SOUND)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        SoundFx soundFx = null;

        // A null value or the NoSound marker from BeingChangeWalkSound leaves soundFx null, so the
        // hero's sprint sound is cleared rather than kept.
        if (RunSound != null && RunSound != BeingChangeWalkSound.NoSound)
        {
            soundFx = SoundMusicComponent.Instance.GetSound(RunSound);
        }

        // The result of GetHero(true) is used without a null check.
        InteractivesComponent.Instance.GetHero(true).SprintingSound = soundFx;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(Interaction.ID);
        // The sound id is taken from the value attribute.
        RunSound = node.GetAttribute("value");
    }
}
