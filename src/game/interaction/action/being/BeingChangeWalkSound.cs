/*
 * Sets or clears the walking sound of the targeted being. A missing value attribute or the
 * "no_sound" marker stores null; any other value is looked up by name in SoundMusicComponent.
 */
using game.actor;
using game.interactive;
using game.sound;
using game.xml;

namespace game.interaction.action.being;

public class BeingChangeWalkSound : InteractionAction
{
    public string Id;
    public string WalkSound;
    public static string NoSound = "no_sound";

    public BeingChangeWalkSound() : base(InteractionActionType.BEING_CHANGE_WALK_SOUND) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                SoundFx sound = null;
                // For example, value="no_sound" skips the lookup, so being.WalkingSound becomes
                // null. The children run whether or not the target is a being.
                if (WalkSound != null && WalkSound != NoSound)
                {
                    sound = SoundMusicComponent.Instance.GetSound(WalkSound);
                }

                being.WalkingSound = sound;
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        WalkSound = node.GetAttribute("value");
    }
}
