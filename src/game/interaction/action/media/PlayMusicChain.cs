/*
 * Hands a music track to the sound component's ChainMusic with a channel and a clamped volume, and
 * no fade-in. Non-looping tracks pass the base-resolution delegate to ChainMusic, so the chain
 * waits on that callback. Looping tracks run the delegate without waiting, and so does disabled
 * music. A missing track or an error invokes the delegate directly for non-looping tracks.
 */
using System;
using game.actor;
using game.logger;
using game.sound;

using game.xml;

namespace game.interaction.action.media;

public class PlayMusicChain : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(PlayMusicChain));

    public string Id;
    public bool Loop;
    public int Volume;
    public string Channel;

    public PlayMusicChain() : base(InteractionActionType.MEDIA_PLAY_MUSIC_CHAIN)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Action action = delegate { base.Resolve(activator, activated); };

        if (SoundMusicComponent.Instance.PlayMusic)
        {
            try
            {
                Music music = SoundMusicComponent.Instance.GetMusic(Id);
                if (music != null && music.IsExisting)
                {
                    MusicPlay musicPlay = new MusicPlay();
                    musicPlay.Music = music;
                    musicPlay.Channel = Channel;
                    musicPlay.Loop = Loop;
                    musicPlay.Volume = 1f;
                    musicPlay.Paused = false;
                    // Volume is a percent clamped to 0..1. Example: 120 gives 1.0, -1 gives 0.0
                    // and 75 gives 0.75.
                    float num = Volume / 100.0f;
                    if (Volume < 0)
                        num = 0.0f;
                    else
                    {
                        if (Volume > 100)
                            num = 1f;
                    }

                    musicPlay.Volume = num;
                    // Looping tracks get a null callback; non-looping tracks get the continuation.
                    SoundMusicComponent.Instance.ChainMusic(musicPlay, Loop ? null : action);
                }
                else
                {
                    Logger.Warn("No music found with id {0}", Id);
                    if (!Loop) action.Invoke();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to play music");
                if (!Loop) action.Invoke();
            }

            // Every looping case continues here, including a missing track or an error.
            if (Loop) action.Invoke();
        }
        else
        {
            action.Invoke();
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Channel = node.GetAttribute("channel");
        Loop = node.GetBoolAttribute("loop");
        // Volume defaults to 100, which maps to full volume 1.0.
        Volume = node.GetIntAttribute("volume", 100);
    }
}
