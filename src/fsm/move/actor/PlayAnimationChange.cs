/*
 * Change that enters the animation state through PLAY_ANIMATION, plays a fixed texture pack with
 * restoreTextureAfterwards set to true, and ends with STOP. The caller's action runs as the end
 * hook.
 */
using System;
using game.actor;
using game.fsm.core;
using game.texture;

namespace game.fsm.move.actor;

public class PlayAnimationChange : AnimationPackChange
{
    public PlayAnimationChange(Actor actor, TexturePack texturePackToPlay, Action animationCallback)
        : base(actor.ActorStateMachine, actor, null, true, ActorTransitions.PLAY_ANIMATION, null,
            ActorTransitions.STOP, null, null)
    {
        // These are set after the base constructor; that is safe because the wrapper callbacks
        // read these fields only when they fire.
        getAnimationTexturesCallback = () => texturePackToPlay;
        innerEndTransitionCallback = animationCallback;
    }
}
