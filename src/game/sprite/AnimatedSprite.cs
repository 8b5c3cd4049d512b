/*
 * Advances a sprite through an array of textures on a timer and passes the current frame's texture
 * to the base sprite. Each Update feeds elapsed milliseconds into UpdateFrame. UpdateFrame turns
 * them into whole frame steps and carries the leftover time to the next call. It then wraps or
 * stops at the ends of the array, and on stopping runs the stored completion callback.
 * PlayAnimation plays another texture array once by swapping it in and wrapping the caller's
 * callback in one that can restore the previous textures and loop settings. Assigning Textures
 * always rewinds to frame 0 and drops any carried time.
 */
using System;
using game.texture;
using game.tile;
using game.logger;

namespace game.sprite
{
    public class AnimatedSprite : Sprite
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(AnimatedSprite));
        
        /// <summary>
        /// Frame duration in milliseconds; zero or less leaves UpdateFrame idle.
        /// </summary>
        private int _timeBetweenFrame;
        private int _currentFrame;
        private int _elapsedTime;
        /// <summary>
        /// Milliseconds left over after the last whole frame step, added to the next tick's elapsed
        /// time.
        /// </summary>
        private int _remainingTime;
        private int _frameCount;
        /// <summary>
        /// Number of wraps allowed before looping is switched off; -1 means unlimited, and wraps
        /// are then not counted.
        /// </summary>
        private int _loopCount;
        /// <summary>
        /// Wraps counted so far; reset to 0 whenever an animation finishes.
        /// </summary>
        private int _currentLoopCount;
        private bool _loop;
        private bool _animate;
        private bool _animationFinished;
        private bool _animationReversed;
        private Action _animationDoneCallback;
        private Texture[] _textures;

        /// <summary>
        /// Both constructors show the first texture, or none when the array is null or empty, and
        /// start animating with unlimited looping.
        /// </summary>
        public AnimatedSprite(float x, float y, float z, Texture[] textures, int timeBetweenFrame) : base(x, y, z, textures != null && textures.Length > 0 ? textures[0] : null)
        {
            Textures = textures;
            _timeBetweenFrame = timeBetweenFrame;
            _loop = true;
            _loopCount = -1;
            _currentLoopCount = 0;
            Animate = true;
        }

        public AnimatedSprite(int tileX, int tileY, Texture[] textures, TileGrid parentGrid, int timeBetweenFrame) : base(tileX, tileY, textures != null && textures.Length > 0 ? textures[0] : null, parentGrid)
        {
            Textures = textures;
            _timeBetweenFrame = timeBetweenFrame;
            _loop = true;
            _loopCount = -1;
            _currentLoopCount = 0;
            Animate = true;
        }

        /// <summary>
        /// The frame, and through UpdateTexture the base sprite's texture, is advanced before
        /// base.Update runs.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            UpdateFrame(elapsedMilliseconds);
            base.Update(elapsedMilliseconds);
        }

        public void UpdateFrame(int elapsedMilliseconds)
        {

            // With zero or one frame, or a non-positive frame time, nothing happens here, so such
            // an animation never finishes and never fires its callback.
            if (_animate && _frameCount > 1 && _timeBetweenFrame > 0)
            {
                // Cleared on every active tick; after finishing, Animate is false, so the flag
                // stays true until animation is resumed and ticks again.
                _animationFinished = false;
                // Example: with 100 ms frames, 30 ms carried and 250 ms elapsed, the total is 280,
                // 80 ms is kept for the next tick and the frame moves by 2.
                _elapsedTime = elapsedMilliseconds + _remainingTime;
                _remainingTime = _elapsedTime % _timeBetweenFrame;

                if (_animationReversed)
                {
                    CurrentFrame = _currentFrame - (_elapsedTime - _remainingTime) / _timeBetweenFrame;

                    if (_loop)
                    {
                        // Wraps a frame below zero back into range, counting one loop per wrap
                        // when a limit is set.
                        while (_currentFrame < 0)
                        {
                            _currentFrame += _frameCount;

                            if (_loopCount != -1)
                            {
                                _currentLoopCount++;
                            }
                        }
                        
                        // Reaching the limit turns Loop off for good; the frame has already
                        // wrapped, so the sprite finishes only when a later pass runs below 0.
                        if (_loopCount != -1 && _currentLoopCount >= _loopCount )
                        {
                            _loop = false;
                        }
                        else if (_currentFrame >= _frameCount)
                        {
                            // Clamps a frame that sits beyond the end, for example one set
                            // directly through CurrentFrame, to the last frame.
                            CurrentFrame = _frameCount - 1;
                        }
                    }

                    // Finishing backward sets the frame to 0, so the first texture stays shown.
                    if (!_loop && _currentFrame < 0)
                    {
                        CurrentFrame = 0;
                        Animate = false;
                        _animationFinished = true;
                        _currentLoopCount = 0;
                        UpdateOnFinishedAnimation();
                    }
                }
                else
                {
                    CurrentFrame = _currentFrame + (_elapsedTime - _remainingTime) / _timeBetweenFrame;

                    if (_loop)
                    {
                        // Example: with 4 frames, frame 3 stepped by 6 becomes 9, then 5, then 1,
                        // counting two wraps.
                        while (_currentFrame >= _frameCount)
                        {
                            CurrentFrame = _currentFrame - _frameCount;

                            if (_loopCount != -1)
                            {
                                _currentLoopCount++;
                            }
                        }
                        
                        // Example with LoopCount 1 and 4 frames: the first wrap sets Loop to
                        // false; the next pass runs past frame 3 without wrapping and finishes, so
                        // frames 0 to 3 play twice.
                        if (_loopCount != -1 && _currentLoopCount >= _loopCount )
                        {
                            _loop = false;
                        }
                        else if (_currentFrame < 0)
                        {
                            // Clamps a negative frame, such as one set directly through
                            // CurrentFrame, to the first frame.
                            CurrentFrame = 0;
                        }
                    }

                    // Finishing forward leaves the frame at or past FrameCount, so UpdateTexture
                    // skips it and the last texture shown remains; if the callback assigned
                    // Textures, the frame is back at 0 and that array's first texture is shown
                    // instead.
                    if (!_loop && _currentFrame >= _frameCount)
                    {
                        Animate = false;
                        _animationFinished = true;
                        _currentLoopCount = 0;
                        UpdateOnFinishedAnimation();
                    }
                }

                UpdateTexture();
            }
        }

        public void UpdateTexture()
        {
            // When the array is null, one of the first two checks fails before Textures.Length is
            // read.
            if (_currentFrame < _frameCount && _frameCount > 0 && _currentFrame < Textures.Length)
            {
                UseTexture(Textures[_currentFrame]);
            }
        }

        /// <summary>
        /// Runs after the sprite has been marked stopped, and leaves the callback registered, so
        /// the callback fires again if the animation is restarted and finishes; an override that
        /// skips this base call drops the callback.
        /// </summary>
        public virtual void UpdateOnFinishedAnimation()
        {
            if (_animationDoneCallback != null)
            {
                Logger.Debug("Playing animation callback #{0} for {1}", _animationDoneCallback.GetHashCode(), Id);
                _animationDoneCallback();
            }
        }

        /// <summary>
        /// Stops and rewinds without firing the callback, and clears the callback through the field
        /// rather than the logging setter.
        /// </summary>
        public void ResetStopAnimation()
        {
            Animate = false;

            if (_currentFrame != 0)
            {
                CurrentFrame = 0;
                UpdateTexture();
            }

            _elapsedTime = 0;
            _animationDoneCallback = null;
        }

        /// <summary>
        /// Plays textures once and then runs localAnimationDoneCallback; with
        /// restoreTextureAfterwards, the earlier textures, Animate, Loop and LoopCount are restored
        /// first, with the frame reset to 0.
        /// </summary>
        public void PlayAnimation(Texture[] textures, bool restoreTextureAfterwards, Action localAnimationDoneCallback)
        {
            Logger.Debug("Playing an animation for {0} - start", Id);
            
            // store current texture infos
            Texture[] currentTextures = Textures;
            // The state is captured before ResetStopAnimation, which switches Animate off.
            bool currentAnimated = _animate;
            bool currentLoop = _loop;
            int currentLoopCount = _loopCount;
        
            // stop the current animation
            ResetStopAnimation();

            // register the animation done callback
            Logger.Debug("Setting automatic animation callback for sprite {0}", Id);
            if (localAnimationDoneCallback != null)
            {
                Logger.Debug(" > The played animation callback has #id  {0}", localAnimationDoneCallback.GetHashCode());
            }
            AnimationDoneCallback = () =>
            {
                Logger.Debug("Playing animation callback with id #{0}", GetHashCode());
                Logger.Debug("Playing an animation for {0} - done", Id);
              
                Action callback = localAnimationDoneCallback;
                // Nulling the captured variable makes the caller's callback run at most once, even
                // though the wrapper stays registered and would run again on a later finish.
                localAnimationDoneCallback = null;
                
                // Restoring before the caller's callback means a PlayAnimation started from that
                // callback captures the restored state.
                if(restoreTextureAfterwards)
                {
                    Textures = currentTextures;
                    Animate = currentAnimated;
                    Loop = currentLoop;
                    LoopCount = currentLoopCount;
                }

                if (callback != null)
                {
                    Logger.Debug("Playing animation callback #{0} for {1}", callback.GetHashCode(), Id);
                    callback();
                }
            };

            // set the new textures, update and play the animation
            Textures = textures;
            // Shows frame 0 at once instead of waiting for the first frame step.
            UpdateTexture();
            UpdateQuadTexture();

            // With Loop off, one pass plays and UpdateFrame then calls the wrapper; LoopCount is
            // not consulted while Loop is false.
            Loop = false;
            Animate = true;
        }

        public int TimeBetweenFrame
        {
            get => _timeBetweenFrame;
            set => _timeBetweenFrame = value;
        }

        public bool Loop
        {
            get => _loop;
            set => _loop = value;
        }

        public bool Animate
        {
            get => _animate;
            set => _animate = value;
        }

        public int CurrentFrame
        {
            get => _currentFrame;
            // No bounds check; UpdateFrame wraps or clamps out-of-range values and UpdateTexture
            // skips indexes at or past the end.
            set => _currentFrame = value;
        }

        public void SetToFirstFrame()
        {
            CurrentFrame = 0;
        }
        
        public void SetToLastFrame()
        {
            // With an empty array this sets -1.
            CurrentFrame = Textures.Length - 1;
        }

        public Texture[] Textures
        {
            get => _textures;
            set
            {
                // Every assignment rewinds to frame 0 and drops carried time, even when the same
                // array is assigned again.
                _textures = value;
                CurrentFrame = 0;
                _remainingTime = 0;

                if (Textures != null)
                {
                    _frameCount = Textures.Length;
                }
                else
                {
                    _frameCount = 0;
                }
            }
        }

        public bool AnimationFinished
        {
            get => _animationFinished;
            set => _animationFinished = value;
        }

        public int RemainingTime
        {
            // Exposes the carried milliseconds that UpdateFrame adds to the next tick.
            get => _remainingTime;
            set => _remainingTime = value;
        }

        public int FrameCount => _frameCount;

        public bool AnimationReversed
        {
            get => _animationReversed;
            set => _animationReversed = value;
        }

        public Action AnimationDoneCallback
        {
            get => _animationDoneCallback;
            // Only logs which transition takes place, from empty or from an existing callback, to
            // empty or to a new one, then stores the value.
            set
            {
                if (_animationDoneCallback != null)
                {
                    if(value == null)
                    {
                        Logger.Debug("Resetting animation callback to null. A previous callback was existing ( #{0} )", _animationDoneCallback.GetHashCode());
                    }
                    else
                    {
                        Logger.Debug("Setting new animation callback with id #{0}. A previous callback was existing ( #{1} )", value.GetHashCode(), _animationDoneCallback.GetHashCode());
                    }
                }
                else
                {
                    if(value == null)
                    {
                        Logger.Debug("Resetting animation callback to null. No previous callback");
                    }
                    else
                    {
                        Logger.Debug("Setting new animation callback with id #{0}. No previous callback",  value.GetHashCode());
                    }
                }

                _animationDoneCallback = value;
            }
        }

        public int LoopCount
        {
            get => _loopCount;
            set => _loopCount = value;
        }
    }
}
