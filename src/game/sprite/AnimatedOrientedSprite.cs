/*
 * Drives a four-direction animated sprite whose frames and per-direction draw offsets come from a
 * TexturePack. SetTexturePack copies the pack's per-direction frame arrays and offsets into this
 * sprite's dictionaries, then forces an orientation refresh. HandleOrientationChange swaps the
 * base animation's Textures for the current direction, keeping the frame index and remaining frame
 * time when they still fit. InitTexturePack builds a pack from a texture name and takes the
 * starting direction from markers in that name. PlayAnimation installs another pack for a one-shot
 * run and, through AnimationDoneCallback, can restore the previous pack and playback settings
 * before calling the caller's callback.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.texture;

namespace game.sprite
{

    /// <summary>
    /// A sprite with animations for 4 directions in a <seealso cref="TexturePack"/>
    /// </summary>
    public class AnimatedOrientedSprite : AnimatedSprite
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof (AnimatedOrientedSprite));

        /// <summary>
        /// Fallback offsets, one two-element {x, y} array per direction, zero-filled as created in
        /// the constructor; used only when _orientationOffsets has a null entry for the current
        /// direction.
        /// </summary>
        private readonly Dictionary<OrientationType, int[]> _defaultOrientationOffsets;

        /// <summary>
        /// Direction currently shown; starts as DOWN and changes through SetCurrentOrientation,
        /// which reloads frames only when the direction differs or the change is forced.
        /// </summary>
        private OrientationType _currentOrientation;
        private TexturePack _texturePack;
        
        /// <summary>
        /// Per-direction frame arrays taken from the active pack; a direction with no entry or a
        /// null array makes HandleOrientationChange return false without touching the current
        /// frames.
        /// </summary>
        private Dictionary<OrientationType, Texture[]> _orientationTextures;
        /// <summary>
        /// Per-direction {x, y} draw offsets, overwritten from each pack; a null entry falls back
        /// to _defaultOrientationOffsets.
        /// </summary>
        private Dictionary<OrientationType, int[]> _orientationOffsets;

        /// <summary>
        /// The base sprite starts with no textures; frames arrive later through SetTexturePack or
        /// InitTexturePack. Both offset dictionaries are pre-filled for all four directions, so the
        /// offset lookup finds an array even before any pack is loaded.
        /// </summary>
        public AnimatedOrientedSprite(float x, float y, float z = 0, int timeBetweenFrame = 150) : base(x, y, z, null, timeBetweenFrame)
        {
            _currentOrientation = OrientationType.DOWN;
            _orientationTextures = new Dictionary<OrientationType, Texture[]>(4);
            _orientationOffsets = new Dictionary<OrientationType, int[]>();

             _orientationOffsets[OrientationType.RIGHT] = new int[2];
             _orientationOffsets[OrientationType.LEFT] = new int[2];
             _orientationOffsets[OrientationType.DOWN] = new int[2];
             _orientationOffsets[OrientationType.UP] = new int[2];
             
             _defaultOrientationOffsets = new Dictionary<OrientationType, int[]>();
             
             _defaultOrientationOffsets[OrientationType.RIGHT] = new int[2];
             _defaultOrientationOffsets[OrientationType.LEFT] = new int[2];
             _defaultOrientationOffsets[OrientationType.DOWN] = new int[2];
             _defaultOrientationOffsets[OrientationType.UP] = new int[2];
        }

        public virtual bool SetCurrentOrientation(OrientationType currentOrientation)
        {
            return SetCurrentOrientation(currentOrientation, false);
        }

        /// <summary>
        /// Setting the same direction again is a no-op that returns false unless force is true.
        /// Force is needed after a pack change, when the direction is the same but its frames are
        /// new. Otherwise the result is HandleOrientationChange's, which is false when the pack has
        /// no frames for that direction.
        /// </summary>
        public virtual bool SetCurrentOrientation(OrientationType currentOrientation, bool force)
        {
            if (force || currentOrientation != _currentOrientation)
            {
                _currentOrientation = currentOrientation;
                return HandleOrientationChange();
            }

            return false;
        }

        /// <summary>
        /// Handle the animation direction change and sets the animation offset.
        /// </summary>
        /// <returns>True if the textures exist for this orientation</returns>
        protected virtual bool HandleOrientationChange()
        {
            // Change textures setting
            _orientationTextures.TryGetValue(_currentOrientation, out var textures);
            
            if (textures != null)
            {
                // Get current values (before textures change)
                int backupCurrentIndex = CurrentFrame;
                // Saved before Textures is replaced and restored afterwards, so the time left on
                // the current frame carries over to the new direction instead of restarting.
                int backupRemainingTime = RemainingTime;
                
                Textures = textures;
                
                // As the number of textures could change - check the currentTextureIndex is still in textureCoordinates array
                if (backupCurrentIndex >= 0 && backupCurrentIndex < FrameCount)
                {
                    // The saved index is kept only if it fits the new frame count. For example, at
                    // frame 2, switching to a 3-frame direction stays on frame 2. Switching to a
                    // 2-frame direction skips the restore, and CurrentFrame keeps whatever value
                    // it has after Textures was assigned.
                    CurrentFrame = backupCurrentIndex;
                }
                
                // Shows the frame at the chosen index right away rather than waiting for the next
                // animation step.
                UseTexture(Textures[CurrentFrame]);
                
                RemainingTime = backupRemainingTime;
            }
            else
            {
                // Returns before the offset step, so a direction without frames leaves both the
                // previous frames and the previous offset in place.
                return false;
            }
            
            // Change offset settings
            _orientationOffsets.TryGetValue(_currentOrientation, out var offsets);
            if (offsets == null)
            {
                offsets = _defaultOrientationOffsets[_currentOrientation];
            }

            // Each offset array is read as index 0 = x and index 1 = y, so it needs at least two
            // elements.
            SetOffset(offsets[0], offsets[1]);
            
            // Recomputes the quad placement so the new offset takes effect.
            UpdateQuadPosition();

            return true;
        }

        private void SetOrientationTextures(OrientationType orientation,
            Texture[] orientationTextures)
        {
            if (_orientationTextures == null)
            {
                _orientationTextures = new Dictionary<OrientationType, Texture[]>(4);
            }
            _orientationTextures[orientation] = orientationTextures;
        }

        /// <summary>
        /// Copies exactly the directions in OrientationType.Values. The pack's dictionary must hold
        /// every one of them, since the indexer throws KeyNotFoundException for a missing key. The
        /// arrays are shared by reference with the pack, not copied.
        /// </summary>
        private void SetOrientationTextures(Dictionary<OrientationType, Texture[]> orientationTextures)
        {
            if (_orientationTextures == null)
            {
                _orientationTextures = new Dictionary<OrientationType, Texture[]>(4);
            }

            for (var i = 0; i < OrientationType.Values.Length; i++)
            {
                var key = OrientationType.Values[i];
                _orientationTextures[key] = orientationTextures[key];
            }
        }

        /// <summary>
        /// Same rule as for frames: every direction must be a key of the pack's offsets. Each array
        /// is stored by reference, so later changes to the pack's arrays show up here.
        /// </summary>
        private void SetOrientationOffsets(Dictionary<OrientationType, int[]> orientationOffsets)
        {
            for (var i = 0; i < OrientationType.Values.Length; i++)
            {
                var key = OrientationType.Values[i];
                _orientationOffsets[key] = orientationOffsets[key];
            }
        }
        
        /// <summary>
        /// A null pack is ignored and the current one stays. The dictionaries must be filled first;
        /// the forced orientation change then takes the current direction's frames and offset from
        /// them. Only after that are the quad texture and position refreshed.
        /// </summary>
        public void SetTexturePack(TexturePack texturePack)
        {
            if (texturePack != null)
            {
                _texturePack = texturePack;
                
                SetOrientationTextures(texturePack.OrientationTextures);
                SetOrientationOffsets(texturePack.OrientationOffsets);
                
                ForceQuadPositionUpdate();
                
                SetCurrentOrientation(CurrentOrientation, true);

                UpdateQuadTexture();
                UpdateQuadPosition();
            }
        }

        /// <summary>
        /// With no name, the current texture's name is used; with no frames,
        /// TexturePack.Default4X3FrameOrder is used. The start direction is read from the name,
        /// checking "_up_", "_left_" and "_right_" in that order, with DOWN for anything else. For
        /// example, "hero_left_walk" starts facing LEFT. The change is forced so the frames are
        /// applied even if the direction already matched.
        /// </summary>
        public virtual TexturePack InitTexturePack(string textureName = null, params int[] frames)
        {
            Logger.Debug("Init texture pack for sprite with id #{0} using texture name : {1}", Id, textureName);
            
            if (textureName == null && Texture != null)
            {
                Logger.Debug("> forcing texture name to default : {0} ", Texture.Name);
                textureName = Texture.Name;
            }

            if (frames.Length == 0)
            {
                frames = TexturePack.Default4X3FrameOrder;
            }
            
            SetTexturePack(TexturePack.ComputeTexturePackForCharacters(textureName, frames));

            // Auto-set the orientation 
            if (textureName.Contains("_up_"))
            {
                SetCurrentOrientation(OrientationType.UP, true);
            }
            else if (textureName.Contains("_left_"))
            {
                SetCurrentOrientation(OrientationType.LEFT, true);
            } 
            else if (textureName.Contains("_right_"))
            {
                SetCurrentOrientation(OrientationType.RIGHT, true);
            } 
            else
            {
                SetCurrentOrientation(OrientationType.DOWN, true);
            } 
            
            return _texturePack;
        }

        /// <summary>
        /// Snapshots the current pack and the Animate, Loop and LoopCount settings before stopping
        /// the running animation, so the completion wrapper can put them back.
        /// </summary>
        public void PlayAnimation(TexturePack textures, bool restoreTexturePackAfterwards, Action animationDoneCallback)
        {
            Logger.Debug("Playing an animation for {0} - start", Id);

            var currentTexturePack = _texturePack;
            var currentAnimated = Animate;
            var currentLoop = Loop;
            var currentLoopCount = LoopCount;

            // Stop any existing animation
            ResetStopAnimation();

            Logger.Debug("Setting automatic animation callback for sprite {0}", Id);
            if (animationDoneCallback != null)
                Logger.Debug(" > The played animation callback has #id  {0}", animationDoneCallback.GetHashCode());


            // The wrapper first removes itself from AnimationDoneCallback. If
            // restoreTexturePackAfterwards is true, it reinstalls the saved pack and playback
            // settings and refreshes orientation and textures. The caller's callback runs last, so
            // it sees the restored state.
            AnimationDoneCallback = () =>
            {
                Logger.Debug("Playing animation callback with id #{0}", GetHashCode());
                Logger.Debug("Playing an animation for {0} - done", Id);
                AnimationDoneCallback = null;
                if (restoreTexturePackAfterwards)
                {
                    SetTexturePack(currentTexturePack);
                    Animate = currentAnimated;
                    Loop = currentLoop;
                    LoopCount = currentLoopCount;

                    SetCurrentOrientation(CurrentOrientation, true);
                    
                    UpdateTexture();
                    
                    UpdateQuadTexture();
                    ForceQuadTextureUpdate();
                }

                // Call the done callback
                if (animationDoneCallback != null)
                {
                    Logger.Debug("Playing animation callback #{0} for {1}", animationDoneCallback.GetHashCode(), Id);
                    animationDoneCallback.Invoke();
                }
            };

            // The new pack is shown in the current direction and played once, with Loop false and
            // Animate true.
            SetTexturePack(textures);
            SetCurrentOrientation(CurrentOrientation, true);
            Loop = false;
            Animate = true;
        }

        public OrientationType CurrentOrientation
        {
            get => _currentOrientation;
            protected set => _currentOrientation = value;
        }

        public TexturePack TexturePack => _texturePack;
    }
}
