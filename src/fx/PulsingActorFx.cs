/*
 * Makes an actor pulse by growing and shrinking its Width and Height between two size offsets read
 * from XML. _totalIncrWidth/Height hold how much the effect has added to the actor since Init, and
 * each frame step heads toward the offset chosen by the direction flag, either by a share of the
 * remaining difference (smooth) or by a fixed step (linear). On arrival the last step is reshaped
 * so the size lands exactly on the target or returns to offset 1, then loop counters and callbacks
 * run and the effect may switch off.
 */
using System;
using Microsoft.Xna.Framework;
using game.actor;
using game.xml;
using Math = System.Math;

namespace game.fx;

public class PulsingActorFx : LoopActorFx
{
    #region Variables declarations

    private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(PulsingActorFx));

    private float _currentIncrWidth;
    private float _currentIncrHeight;
    /// <summary>
    /// Every step adds the same _currentIncr here and to the actor, so the actor's size minus its
    /// size at Init equals this total unless something else resizes it.
    /// </summary>
    private float _totalIncrWidth;
    private float _totalIncrHeight;

    // Only in non smooth mode: increment are dependent of the time of loop. Given that the scale is constant, an 
    // increment increment cannot exceed +- 1
    private float _linearIncrWidth;
    private float _linearIncrHeight;

    // Only in non smooth mode: this to check if the new width/height incremented dimensions hit the target width/height.
    // Only in non smooth mode: once reached no more increment. This avoids target dimensions hovering whereas 
    // destination is reached
    private int _linearWidthDirectionBefore;
    private int _linearWidthDirectionAfter;
    private int _linearHeightDirectionBefore;
    private int _linearHeightDirectionAfter;

    // Position
    private float _thresholdWidth;
    private float _thresholdHeight;
    
    /// <summary>
    /// Size changes relative to the actor's size at Init; while direction is false the target is
    /// offset 2, while true offset 1.
    /// </summary>
    private int _offset1Width;
    private int _offset1Height;
    private int _offset2Width;
    private int _offset2Height;

    #endregion

    public PulsingActorFx(Actor actor) : base(ActorFxType.PULSE, actor)
    {
    }

    public override void Init()
    {
        // Converts the XML speed in place into the divisor, e.g. 20 becomes 5, so Init must run
        // once, after ImportAttributes.
        speed = 100f / speed;
        timeBetweenFrame = 1000 / Fps;

        _totalIncrWidth = 0;
        _totalIncrHeight = 0;

        _thresholdWidth = Math.Abs((_offset2Width - _offset1Width) / 100f);
        _thresholdWidth = _thresholdWidth < 1 ? 1 : _thresholdWidth;
        _thresholdHeight = Math.Abs((_offset2Height - _offset1Height) / 100f);
        _thresholdHeight = _thresholdHeight < 1 ? 1 : _thresholdHeight;

        if (!smooth)
        {
            // The totals start at 0, so this step is sized on offset 2 alone; later legs use the
            // span between the offsets.
            _linearIncrWidth = Math.Abs(_offset2Width / speed);
            _linearIncrHeight = Math.Abs(_offset2Height / speed);
        }

        loopCount = 0;
    }

    public override void Update(int elapsedMilliseconds)
    {
        base.Update(elapsedMilliseconds);
        if (On)
        {
            elapsedTime += elapsedMilliseconds;
            if (elapsedTime >= timeBetweenFrame)
            {
                // Keeps leftover milliseconds; one step at most per Update.
                elapsedTime %= timeBetweenFrame;

                if (smooth)
                {
                    // With a divisor of 5 and target width 100 the total grows 20, 36, 48.8, and
                    // so on, slowing near the target.
                    _currentIncrWidth = ((direction ? _offset1Width : _offset2Width) - _totalIncrWidth) / speed;
                    _currentIncrHeight = ((direction ? _offset1Height : _offset2Height) - _totalIncrHeight) / speed;

                    _totalIncrWidth += _currentIncrWidth;
                    _totalIncrHeight += _currentIncrHeight;

                    // Both dimensions must be within tolerance to end the leg.
                    targetReached = Math.Abs((direction ? _offset1Width : _offset2Width) - _totalIncrWidth) <= _thresholdWidth &&
                                    Math.Abs((direction ? _offset1Height : _offset2Height) - _totalIncrHeight) <= _thresholdHeight;
                }
                else
                {
                    // -1 when the total already exceeds the target, 1 otherwise; a different sign
                    // after the step means it reached or passed the target.
                    _linearWidthDirectionBefore = _totalIncrWidth - (direction ? _offset1Width : _offset2Width) > 0f ? -1 : 1;
                    _linearHeightDirectionBefore = _totalIncrHeight - (direction ? _offset1Height : _offset2Height) > 0f ? -1 : 1;

                    _currentIncrWidth = _linearWidthDirectionBefore * _linearIncrWidth;
                    _currentIncrHeight = _linearHeightDirectionBefore * _linearIncrHeight;

                    _totalIncrWidth += _currentIncrWidth;
                    _totalIncrHeight += _currentIncrHeight;

                    _linearWidthDirectionAfter = _totalIncrWidth - (direction ? _offset1Width : _offset2Width) > 0f ? -1 : 1;
                    _linearHeightDirectionAfter = _totalIncrHeight - (direction ? _offset1Height : _offset2Height) > 0f ? -1 : 1;

                    // Either dimension crossing ends the leg; one with a zero step never changes
                    // sign.
                    targetReached = _linearWidthDirectionBefore != _linearWidthDirectionAfter ||
                                    _linearHeightDirectionBefore != _linearHeightDirectionAfter;
                }

                if (targetReached)
                {
                    if (backAndForth)
                    {
                        // RESET to target
                        _currentIncrWidth = (direction ? _offset1Width : _offset2Width) - (_totalIncrWidth - _currentIncrWidth);
                        _currentIncrHeight = (direction ? _offset1Height : _offset2Height) - (_totalIncrHeight - _currentIncrHeight);

                        _totalIncrWidth = direction ? _offset1Width : _offset2Width;
                        _totalIncrHeight = direction ? _offset1Height : _offset2Height;

                        direction = !direction;
                    }
                    else
                    {
                        // RESET to source
                        _currentIncrWidth = _offset1Width - (_totalIncrWidth - _currentIncrWidth);
                        _currentIncrHeight = _offset1Height - (_totalIncrHeight - _currentIncrHeight);

                        _totalIncrWidth = _offset1Width;
                        _totalIncrHeight = _offset1Height;
                    }

                    if (!smooth)
                    {
                        _linearIncrWidth = Math.Abs((_offset2Width - _offset1Width) / speed);
                        _linearIncrHeight = Math.Abs((_offset2Height - _offset1Height) / speed);
                    }

                    loopCount++; // Increment even if no loop to match looping count
                    onLoopCallback?.Invoke();

                    // Only a positive loop count can match after the increment, so -1 and the
                    // default 0 keep pulsing.
                    if (loop != -1 && loopCount == loop)
                    {
                        On = false; // Fx not to be applied anymore
                        onLoopEndCallback?.Invoke();
                    }
                }

                // Applied after the leg-end handling, so the landing step still takes effect on
                // the step that switches the effect off.
                Actor.Width += _currentIncrWidth;
                Actor.Height += _currentIncrHeight;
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
        _offset1Width = node.GetIntAttribute("offset_1_width", 0);
        _offset1Height = node.GetIntAttribute("offset_1_height", 0);
        _offset2Width = node.GetIntAttribute("offset_2_width", 0);
        _offset2Height = node.GetIntAttribute("offset_2_height", 0);
            
        // The slower the value is the greater is the speed
        speed = node.GetFloatAttribute("speed", 0);
        smooth = "smooth" == node.GetAttribute("move");
        loop = node.GetIntAttribute("loop", 0);
        backAndForth = node.GetBoolAttribute("backforth");
    }
        
}
