/*
 * Change that shows one fixed frame of a texture pack in the animation state for a set time and
 * then triggers STOP. DelayedChange supplies the timer. The initial callback swaps in the pack,
 * disables animation and sets the frame, and the end callback runs the caller's action.
 * Interruption is refused.
 */
using System;
using game.actor;
using game.fsm.core;
using game.logger;
using game.texture;

namespace game.fsm.move.actor;

public class PlayTextureChange : DelayedChange
{
    public PlayTextureChange(Actor actor, TexturePack texturePackToPlay, int frame, int timer,
        Action animationCallback)
        : base(actor.ActorStateMachine, ActorTransitions.PLAY_ANIMATION, null, ActorTransitions.STOP, null, timer)
    {
        // These are assigned after the base constructor, so the base never links them back and
        // their ParentChange stays unset.
        initialTransitionCallback = new InternalInitialCallback(actor, texturePackToPlay, frame);
        endTransitionCallback = new InternalEndCallback(animationCallback);
    }

    /// <summary>
    /// Returning false makes Change.OnInterrupt return false and skip the end callback, so the
    /// frame stays until the timer ends.
    /// </summary>
    public override bool CanBeInterrupted()
    {
        return false;
    }

    internal class InternalInitialCallback : ChangeCallback
    {
        private Actor _actor;
        private TexturePack _texturePack;
        private int _frame;

        public InternalInitialCallback(Actor actor, TexturePack texturePack, int frame)
        {
            _actor = actor;
            _texturePack = texturePack;
            _frame = frame;
        }

        public override void OnSuccess()
        {
            base.OnSuccess();
            _actor.SetTexturePack(_texturePack);
            // Animation is switched off so the chosen frame does not advance.
            _actor.Animate = false;
            _actor.CurrentFrame = _frame;
        }
    }

    internal class InternalEndCallback : ChangeCallback
    {
        private Action _animCallback;

        public InternalEndCallback(Action animCallback)
        {
            _animCallback = animCallback;
        }

        public override void OnSuccess()
        {
            base.OnSuccess();
            if (_animCallback != null)
            {
                _animCallback();
            }
        }
    }
}
