/*
 * Moves an actor between two offsets read from XML by adding a per-tick step to its OffsetX and
 * OffsetY. _totalIncrX/Y hold how far the effect has moved the actor since Init, and each frame
 * step heads toward the offset chosen by the direction flag, either by a share of the remaining
 * distance (smooth) or by a fixed step (linear). On arrival the last step is reshaped so the actor
 * lands exactly on the target or returns to offset 1, then loop counters and callbacks run.
 * ImportAttributes converts speed, so it must run before Init.
 */
using System;
using Microsoft.Xna.Framework;
using game.actor;
using game.xml;
using Math = System.Math;

namespace game.fx
{
    public class MovingActorFx : LoopActorFx
    {
        #region Variables declarations

        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(MovingActorFx));
        
        private float _currentIncrX;
        private float _currentIncrY;
        /// <summary>
        /// Each step adds the same _currentIncr to this total and to the actor, so the actor's
        /// offset minus its value at Init equals the total, as long as nothing else moves the
        /// actor.
        /// </summary>
        private float _totalIncrX;
        private float _totalIncrY;

        // Only in non smooth mode: increment are dependent of the time of loop. Given that the scale is constant, an 
        // increment increment cannot exceed +- 1
        private float _linearIncrX;
        private float _linearIncrY;

        // Only in non smooth mode: this to check if the new x/y incremented coordinates hit the target x/y. Once 
        // reached no more increment. This avoids target coordinates hovering whereas destination is reached
        private int _linearXDirectionBefore;
        private int _linearXDirectionAfter;
        private int _linearYDirectionBefore;
        private int _linearYDirectionAfter;

        // Position
        private float _thresholdX;
        private float _thresholdY;

        /// <summary>
        /// Offsets are relative to the actor's position at Init; while direction is false the
        /// target is offset 2, while true offset 1.
        /// </summary>
        private int _offset1X;
        private int _offset1Y;
        private int _offset2X;
        private int _offset2Y;

        #endregion
        
        public MovingActorFx(Actor actor) : base(ActorFxType.MOVE, actor)
        {
        }

        public override void Init()
        {
            elapsedTime = 0;
            timeBetweenFrame = 1000 / Fps;

            _totalIncrX = 0;
            _totalIncrY = 0;

            _thresholdX = Math.Abs((_offset2X - _offset1X) / 100f);
            _thresholdX = _thresholdX < 1 ? 1 : _thresholdX;
            _thresholdY = Math.Abs((_offset2Y - _offset1Y) / 100f);
            _thresholdY = _thresholdY < 1 ? 1 : _thresholdY;

            if (!smooth)
            {
                // The totals start at 0, so this step is sized on offset 2 alone; later legs use
                // the span between the two offsets.
                _linearIncrX = Math.Abs(_offset2X / speed);
                _linearIncrY = Math.Abs(_offset2Y / speed);
            }

            loopCount = 0;
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            // fx has a posibility to be already removed from actor (cf. LoopFx with loop and removeOnLoopEnd)
            if (On)
            {
                elapsedTime += elapsedMilliseconds;
                if (elapsedTime >= timeBetweenFrame)
                {
                    // Keeps the leftover milliseconds; at most one step runs per Update.
                    elapsedTime %= timeBetweenFrame;

                    if (smooth)
                    {
                        // Remaining distance divided by speed: with a divisor of 5 and target 200
                        // the total goes 40, 72, 97.6, and so on, slowing as it nears.
                        _currentIncrX = ((direction ? _offset1X: _offset2X) - _totalIncrX) / speed;
                        _currentIncrY = ((direction ? _offset1Y : _offset2Y) - _totalIncrY) / speed;

                        _totalIncrX += _currentIncrX;
                        _totalIncrY += _currentIncrY;

                        targetReached = Math.Abs((direction ? _offset1X : _offset2X) - _totalIncrX) <= _thresholdX &&
                                        Math.Abs((direction ? _offset1Y : _offset2Y) - _totalIncrY) <= _thresholdY;
                    }
                    else
                    {
                        // -1 when the total is beyond the target on the positive side, 1
                        // otherwise; comparing with the sign after the step detects a step that
                        // reaches or passes the target.
                        _linearXDirectionBefore = _totalIncrX - (direction ? _offset1X : _offset2X) > 0 ? -1 : 1;
                        _linearYDirectionBefore = _totalIncrY - (direction ? _offset1Y : _offset2Y) > 0 ? -1 : 1;

                        _currentIncrX = _linearXDirectionBefore * _linearIncrX;
                        _currentIncrY = _linearYDirectionBefore * _linearIncrY;

                        _totalIncrX += _currentIncrX;
                        _totalIncrY += _currentIncrY;

                        _linearXDirectionAfter = _totalIncrX - (direction ? _offset1X : _offset2X) > 0 ? -1 : 1;
                        _linearYDirectionAfter = _totalIncrY - (direction ? _offset1Y : _offset2Y) > 0 ? -1 : 1;

                        // Either axis crossing ends the leg; an axis with a zero step never
                        // changes sign and so never ends it.
                        targetReached = _linearXDirectionBefore != _linearXDirectionAfter ||
                                        _linearYDirectionBefore != _linearYDirectionAfter;
                    }

                    if (targetReached)
                    {
                        if (backAndForth)
                        {
                            // RESET to target
                            _currentIncrX = (direction ? _offset1X : _offset2X) - (_totalIncrX - _currentIncrX);
                            _currentIncrY = (direction ? _offset1Y : _offset2Y) - (_totalIncrY - _currentIncrY);

                            _totalIncrX = direction ? _offset1X : _offset2X;
                            _totalIncrY = direction ? _offset1Y : _offset2Y;

                            direction = !direction;
                        }
                        else
                        {
                            // RESET to source
                            _currentIncrX = _offset1X - (_totalIncrX - _currentIncrX);
                            _currentIncrY = _offset1Y - (_totalIncrY - _currentIncrY);

                            _totalIncrX = _offset1X;
                            _totalIncrY = _offset1Y;
                        }

                        if (!smooth)
                        {
                            _linearIncrX = Math.Abs((_offset2X - _offset1X) / speed);
                            _linearIncrY = Math.Abs((_offset2Y - _offset1Y) / speed);
                        }

                        loopCount++; // Increment even if no loop to match looping count
                        onLoopCallback?.Invoke();

                        // Only a positive loop count can match after the increment, so -1 and the
                        // default 0 keep the effect running.
                        if (loop != -1 && loopCount == loop)
                        {
                            On = false; // Fx not to be applied anymore
                            onLoopEndCallback?.Invoke();
                        }
                    }

                    // Runs after the leg-end handling, so the landing step is still applied on the
                    // step where the effect switches off.
                    Actor.OffsetX += _currentIncrX;
                    Actor.OffsetY += _currentIncrY;
                    Actor.UpdateQuadPosition();
                }
            }
        }

        /// <summary>
        /// Import XML attributes into this effect
        /// </summary>
        /// <param name="node">XML Node</param>
        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            _offset1X = node.GetIntAttribute("offset_1_x", 0);
            _offset1Y = node.GetIntAttribute("offset_1_y", 0);
            _offset2X = node.GetIntAttribute("offset_2_x", 0);
            _offset2Y = node.GetIntAttribute("offset_2_y", 0);

            // The slower the value is the greater is the speed
            speed = 100f / node.GetFloatAttribute("speed", 0);
            smooth = "smooth" == node.GetAttribute("move");
            loop = node.GetIntAttribute("loop", 0);
            backAndForth = node.GetBoolAttribute("backforth");
        }
    }
}
