/*
 * Starts or stops an ambient sound described by XML, with volume, radii, loop count, channel and
 * an optional source actor. The continuation through base.Resolve is wrapped in a delegate. When
 * Loop is positive the delegate is handed to the sound component to run at the end of playback;
 * otherwise it runs right after the request. When ambients are disabled the delegate runs at once
 * and nothing plays.
 */
using System;
using game.actor;
using game.component;
using game.interactive;
using game.sound;
using game.sprite;
using game.logger;

using game.xml;

namespace game.interaction.action.media;

public class PlayAmbient : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(PlayAmbient));

    public string Id;
    public string Source;
    public string Channel;
    public int MaxVolume;
    public int MaxRadius;
    public int MinRadius;
    /// <summary>
    /// Zero stops the ambient. A positive value is passed on reduced by one, and the chain waits
    /// for playback to finish. A negative value is passed unchanged, and the chain continues at
    /// once.
    /// </summary>
    public int Loop;

    public PlayAmbient() : base(InteractionActionType.MEDIA_PLAY_AMBIENT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Action action = delegate { base.Resolve(activator, activated); };

        if (SoundMusicComponent.Instance.PlayAmbients)
        {
            try
            {
                Ambient ambient = SoundMusicComponent.Instance.GetAmbient(Id);
                if (ambient != null && ambient.IsExisting)
                {
                    AmbientPlay ambientPlay = new AmbientPlay();
                    ambientPlay.Ambient = ambient;
                    ambientPlay.Channel = Channel;
                    // Example: Loop 3 becomes 2, and Loop -1 stays -1.
                    ambientPlay.Loop = Loop > 0 ? Loop - 1 : Loop;
                    ambientPlay.MaxRadius = MaxRadius;
                    // MaxVolume is a percent clamped to 0..1. Example: 150 gives 1.0, -20 gives
                    // 0.0 and 40 gives 0.4.
                    ambientPlay.MaxVolume = MaxVolume / 100.0f;
                    if (ambientPlay.MaxVolume < 0.0f)
                        ambientPlay.MaxVolume = 0f;
                    else
                    {
                        if (ambientPlay.MaxVolume > 1.0f)
                            ambientPlay.MaxVolume = 1f;
                    }

                    ambientPlay.MinRadius = MinRadius;
                    ambientPlay.Source = null;

                    // Source is resolved relative to activator and activated. An id that does not
                    // resolve leaves the ambient without a source actor.
                    if (Source != null)
                    {
                        InteractiveObject interactiveObject =
                            GetInteractiveObjectForId(Source, activator, activated);
                        if (interactiveObject != null)
                            ambientPlay.Source = interactiveObject.Actor;
                    }

                    // Loop 0 stops the ambient instead of playing it.
                    if (Loop == 0)
                        SoundMusicComponent.Instance.Stop(ambientPlay, true);
                    else
                    {
                        SoundMusicComponent.Instance.Play(ambientPlay, Loop > 0 ? action : null);
                    }
                }
                else
                {
                    Logger.Warn("No ambient found with id {0}", Id);
                    // A missing ambient is only logged. For a positive loop the chain continues
                    // here, because no playback will call the delegate.
                    if (Loop > 0) action.Invoke();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to play ambient");
                if (Loop > 0) action.Invoke();
            }

            // For zero or negative loops the continuation runs here, even after a failure. For
            // positive loops it was either handed to Play or already invoked in a failure path.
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
        Source = node.GetAttribute("source");
        Loop = node.GetIntAttribute("loop");
        Channel = node.GetAttribute("channel");
        // Defaults are full volume, a radius of 100 and a minimum radius of 10.
        MaxVolume = node.GetIntAttribute("maxvol", 100);
        MaxRadius = node.GetIntAttribute("maxradius", 100);
        MinRadius = node.GetIntAttribute("minradius", 10);
    }
}
