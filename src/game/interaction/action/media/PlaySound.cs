/*
 * Plays or stops a sound effect, optionally attached to a source actor found from the activator
 * and activated pair. Loop 0 stops the sound. Loop -1 plays it with no completion callback, and a
 * positive count plays it with a callback that carries base resolution. Zero and negative values
 * resolve right after the request, and disabled sounds resolve at once.
 */
using System;
using game.actor;
using game.component;
using game.interactive;
using game.sound;
using game.sprite;
using game.logger;
using game.timer;

using game.xml;

namespace game.interaction.action.media;

public class PlaySound : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(PlaySound));

    public string Id;
    public string Source;
    public int Loop;

    public PlaySound() : base(InteractionActionType.MEDIA_PLAY_SOUND)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Action action = delegate { base.Resolve(activator, activated); };

        if (SoundMusicComponent.Instance.PlaySounds)
        {
            Sprite source = null;
            // An unresolved Source leaves source null, and the sound is then played or stopped
            // without an actor.
            if (Source != null)
            {
                InteractiveObject interactiveObject =
                    GetInteractiveObjectForId(Source, activator, activated);
                if (interactiveObject != null)
                    source = interactiveObject.Actor;
            }

            try
            {
                SoundFx sound = SoundMusicComponent.Instance.GetSound(Id);
                if (sound != null && sound.IsExisting)
                {
                    if (Loop == 0)
                        SoundMusicComponent.Instance.Stop(sound, source);
                    else
                        try
                        {
                            // Loop -1 passes -1 and no callback, and Loop 3 passes 2 with the
                            // continuation. Other negative values, such as -2, pass -3 with no
                            // callback.
                            SoundMusicComponent.Instance.Play(sound, source, null,
                                Loop == -1 ? -1 : Loop - 1, Loop >= 0 ? action : null);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "Error while trying to play sound");
                            if (Loop > 0) action.Invoke();
                        }
                }
                else
                {
                    Logger.Warn("No sound found with id {0}", Id);
                    // A missing sound with a positive loop resumes the chain through a timed
                    // callback of 500 instead of at once.
                    if (Loop > 0) TimerComponent.Instance.AddTimedCallback(500, action);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to play sound", (object)e);
                if (Loop > 0) action.Invoke();
            }

            // For zero or negative loops the continuation runs here after the request, whatever
            // happened above.
            if (Loop <= 0) action.Invoke();
        }
        else
        {
            action.Invoke();
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Loop = node.GetIntAttribute("loop");
        Source = node.GetAttribute("source");
    }
}
