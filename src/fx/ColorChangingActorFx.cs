/*
 * Animates an actor's RGBA color between two colors read from XML, one frame step at a time on the
 * frame clock fields inherited from LoopActorFx. Init takes the actor's current color as the first
 * source and _color2 as the first target. Each step moves every channel toward the target, either
 * by a share of the remaining gap (smooth) or by a fixed per-leg step sized in CalculateLinear
 * (linear), and snaps channels that arrive. When all four channels match, the direction flag picks
 * the next source and target, loop counters and callbacks run, and the effect can switch itself
 * off.
 */
using System;
using Microsoft.Xna.Framework;
using game.actor;
using game.xml;
using Math = System.Math;

namespace game.fx;

public class ColorChangingActorFx : LoopActorFx
{
    #region Variables declarations

    private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(ColorChangingActorFx));

    /// <summary>
    /// Start color of the current leg; CalculateLinear sizes the linear step from it, and a one-way
    /// effect jumps the actor back to it when a leg ends.
    /// </summary>
    private Color _sourceColor;
    private Color _targetColor;

    /// <summary>
    /// Per-tick change for each channel, recomputed every frame step; a channel that has reached
    /// its target gets 0, so the final add in Update leaves it unchanged.
    /// </summary>
    private float _currentIncrRed;
    private float _currentIncrGreen;
    private float _currentIncrBlue;
    private float _currentIncrAlpha;

    // Only in non smooth mode: increment are dependent of the time of loop. Given that the scale is constant, an 
    // increment increment cannot exceed +- 1
    private float _linearIncrRed;
    private float _linearIncrGreen;
    private float _linearIncrBlue;
    private float _linearIncrAlpha;

    // Only in non smooth mode: this to check if the old value was equal or exceeded the require increment
    private float _linearRedDirectionBefore;
    /// <summary>
    /// Each holds -1 or 1: -1 when the channel is above the target, 1 when below or equal; Before
    /// is taken from the current value and After from the value plus this tick's step, so a
    /// differing pair means the step reaches or passes the target.
    /// </summary>
    private float _linearRedDirectionAfter;
    private float _linearGreenDirectionBefore;
    private float _linearGreenDirectionAfter;
    private float _linearBlueDirectionBefore;
    private float _linearBlueDirectionAfter;
    private float _linearAlphaDirectionBefore;
    private float _linearAlphaDirectionAfter;

    /// <summary>
    /// The two endpoint colors from XML; the direction flag picks which one is source and which is
    /// target after each completed leg.
    /// </summary>
    private Color _color1;
    private Color _color2;

    #endregion

    public ColorChangingActorFx(Actor actor) : base(ActorFxType.COLOR_CHANGE, actor)
    {
    }

    public override void Init()
    {
        // Turns the XML speed into the divisor both modes use, e.g. 20 becomes 5, so a smooth step
        // covers a fifth of the gap; because the conversion is done in place, Init must run once,
        // after ImportAttributes.
        speed = 100f / speed;
        // Integer division, e.g. Fps 60 gives 16 ms per frame step.
        timeBetweenFrame = 1000 / Fps;

        // The first leg starts from whatever color the actor has now, not from _color1.
        _sourceColor = Actor.Color;
        _targetColor = _color2;

        if (!smooth)
        {
            CalculateLinear();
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
                // Keeps the leftover milliseconds so timing does not drift; at most one frame step
                // runs per Update even when several intervals have passed.
                elapsedTime %= timeBetweenFrame;

                if (smooth)
                {
                    // The step is the remaining gap divided by speed, so it shrinks near the
                    // target: red from 0 toward 200 with speed 5 goes 0, 40, 72, and so on. The
                    // two clamps that follow lift any step between -1 and 1 to a full unit so a
                    // byte channel keeps moving instead of truncating to no change.
                    _currentIncrRed = (_targetColor.R - Actor.Color.R) / speed;
                    _currentIncrRed = _currentIncrRed < 0 && _currentIncrRed > -1 ? -1 : _currentIncrRed;
                    _currentIncrRed = _currentIncrRed > 0 && _currentIncrRed < 1 ? 1 : _currentIncrRed;

                    _currentIncrGreen = (_targetColor.G - Actor.Color.G) / speed;
                    _currentIncrGreen = _currentIncrGreen < 0 && _currentIncrGreen > -1 ? -1 : _currentIncrGreen;
                    _currentIncrGreen = _currentIncrGreen > 0 && _currentIncrGreen < 1 ? 1 : _currentIncrGreen;

                    _currentIncrBlue = (_targetColor.B - Actor.Color.B) / speed;
                    _currentIncrBlue = _currentIncrBlue < 0 && _currentIncrBlue > -1 ? -1 : _currentIncrBlue;
                    _currentIncrBlue = _currentIncrBlue > 0 && _currentIncrBlue < 1 ? 1 : _currentIncrBlue;

                    _currentIncrAlpha = (_targetColor.A - Actor.Color.A) / speed;
                    _currentIncrAlpha = _currentIncrAlpha < 0 && _currentIncrAlpha > -1 ? -1 : _currentIncrAlpha;
                    _currentIncrAlpha = _currentIncrAlpha > 0 && _currentIncrAlpha < 1 ? 1 : _currentIncrAlpha;

                    Color color = Actor.Color;

                    // A channel within 1 of its target snaps to it and gets a zero step, which
                    // also settles gaps of exactly 1 or 0.
                    if (Math.Abs(_targetColor.R - Actor.Color.R) <= 1) {
                        color.R = _targetColor.R;
                        _currentIncrRed = 0;
                    }
                    if (Math.Abs(_targetColor.G - Actor.Color.G) <= 1) {
                        color.G = _targetColor.G;
                        _currentIncrGreen = 0;
                    }
                    if (Math.Abs(_targetColor.B - Actor.Color.B) <= 1) {
                        color.B = _targetColor.B;
                        _currentIncrBlue = 0;
                    }
                    if (Math.Abs(_targetColor.A - Actor.Color.A) <= 1) {
                        color.A = _targetColor.A;
                        _currentIncrAlpha = 0;
                    }

                    // Writes back only the snapped channels; the other channels move through the
                    // increments added in the final else branch.
                    Actor.Color = color;
                }
                else
                {
                    // Sign toward the target: -1 when the channel is above it, 1 when below or
                    // equal.
                    _linearRedDirectionBefore = Actor.Color.R - _targetColor.R > 0 ? -1 : 1;
                    _linearGreenDirectionBefore = Actor.Color.G - _targetColor.G > 0 ? -1 : 1;
                    _linearBlueDirectionBefore = Actor.Color.B - _targetColor.B > 0 ? -1 : 1;
                    _linearAlphaDirectionBefore = Actor.Color.A - _targetColor.A > 0 ? -1 : 1;

                    _currentIncrRed = _linearRedDirectionBefore * _linearIncrRed;
                    _currentIncrGreen = _linearGreenDirectionBefore * _linearIncrGreen;
                    _currentIncrBlue = _linearBlueDirectionBefore * _linearIncrBlue;
                    _currentIncrAlpha = _linearAlphaDirectionBefore * _linearIncrAlpha;

                    // Same sign test on the value this step would produce; a change of sign means
                    // the step lands on or passes the target.
                    _linearRedDirectionAfter = Actor.Color.R + _currentIncrRed - _targetColor.R > 0 ? -1 : 1;
                    _linearGreenDirectionAfter = Actor.Color.G + _currentIncrGreen - _targetColor.G > 0 ? -1 : 1;
                    _linearBlueDirectionAfter = Actor.Color.B + _currentIncrBlue - _targetColor.B > 0 ? -1 : 1;
                    _linearAlphaDirectionAfter = Actor.Color.A + _currentIncrAlpha - _targetColor.A > 0 ? -1 : 1;

                    Color color = Actor.Color;

                    // Zeroing the linear step keeps the channel parked for the rest of the leg,
                    // until CalculateLinear sizes it again at the leg's end.
                    if (_linearRedDirectionBefore != _linearRedDirectionAfter)
                    {
                        // Apply target red, reset increment and avoid any increment
                        color.R = _targetColor.R;
                        _linearIncrRed = 0;
                        _currentIncrRed = 0;
                    }

                    if (_linearGreenDirectionBefore != _linearGreenDirectionAfter)
                    {
                        // Apply target green, reset increment and avoid any increment
                        color.G = _targetColor.G;
                        _linearIncrGreen = 0;
                        _currentIncrGreen = 0;
                    }

                    if (_linearBlueDirectionBefore != _linearBlueDirectionAfter)
                    {
                        // Apply target blue, reset increment and avoid any increment
                        color.B = _targetColor.B;
                        _linearIncrBlue = 0;
                        _currentIncrBlue = 0;
                    }

                    if (_linearAlphaDirectionBefore != _linearAlphaDirectionAfter)
                    {
                        // Apply target alpha, reset increment and avoid any increment
                        color.A = _targetColor.A;
                        _linearIncrAlpha = 0;
                        _currentIncrAlpha = 0;
                    }

                    Actor.Color = color;
                }

                // Color equality compares all four channels, so the leg ends only once every
                // channel has snapped.
                targetReached = Actor.Color == _targetColor;

                if (targetReached)
                {
                    if (backAndForth)
                    {
                        direction = !direction;
                    }

                    // With direction true the leg runs from _color2 to _color1, otherwise from
                    // _color1 to _color2; without backAndForth the flag is not toggled here, so
                    // legs repeat the same pair.
                    _sourceColor = direction ? _color2 : _color1;
                    _targetColor = direction ? _color1 : _color2;

                    // A one-way effect jumps back to the source color to start the next leg,
                    // except on the final loop, so the actor keeps the end color.
                    if (!backAndForth && loopCount + 1 != loop)
                    {
                        Actor.Color = _sourceColor;
                    }

                    Actor.UpdateQuadColor();

                    if (!smooth)
                    {
                        // Linear steps must be sized again because arriving zeroed each channel's
                        // step and source and target may have swapped.
                        CalculateLinear();
                    }

                    loopCount++; // Increment even if no loop to match looping count
                    onLoopCallback?.Invoke();

                    // Only a positive loop count can match after the increment, so -1 and the XML
                    // default of 0 both keep the effect running.
                    if (loop != -1 && loopCount == loop)
                    {
                        On = false; // Fx not to be applied anymore
                        onLoopEndCallback?.Invoke();
                    }
                }
                else
                {
                    // Calculate new color to avoid an infinite value along ticks
                    Color color = default;
                    // The cast truncates toward zero, e.g. 100 + 2.7 gives 102 and 100 - 2.7 gives
                    // 97; the sign and snap checks read the stored byte values, so this rounding
                    // does not build up across steps.
                    color.R = (byte) (Actor.Color.R + _currentIncrRed);
                    color.G = (byte) (Actor.Color.G + _currentIncrGreen);
                    color.B = (byte) (Actor.Color.B + _currentIncrBlue);
                    color.A = (byte) (Actor.Color.A + _currentIncrAlpha);
                    Actor.Color = color;
                    Actor.UpdateQuadColor();
                }
            }
        }
    }

    private void CalculateLinear()
    {
        // Increment for speed = 1 tick
        _linearIncrRed = Math.Abs((_targetColor.R - _sourceColor.R) / speed);
        // E.g. 0 to 255 with speed 5 gives 51 per step, five steps per leg; a span smaller than
        // speed is lifted to 1 per step, and a zero span leaves the channel still.
        _linearIncrRed = _linearIncrRed > 0 && _linearIncrRed < 1 ? 1 : _linearIncrRed;

        _linearIncrGreen = Math.Abs((_targetColor.G - _sourceColor.G) / speed);
        _linearIncrGreen = _linearIncrGreen > 0 && _linearIncrGreen < 1 ? 1 : _linearIncrGreen;

        _linearIncrBlue = Math.Abs((_targetColor.B - _sourceColor.B) / speed);
        _linearIncrBlue = _linearIncrBlue > 0 && _linearIncrBlue < 1 ? 1 : _linearIncrBlue;

        _linearIncrAlpha = Math.Abs((_targetColor.A - _sourceColor.A) / speed);
        _linearIncrAlpha = _linearIncrAlpha > 0 && _linearIncrAlpha < 1 ? 1 : _linearIncrAlpha;
    }

    /// <summary>
    /// Import XML attributes into this effect
    /// </summary>
    /// <param name="node">XML Node</param>
    public override void ImportAttributes(Xmlnode node)
    {
        base.ImportAttributes(node);
        _color1 = node.GetColorAttribute("color_1", default);
        _color2 = node.GetColorAttribute("color_2", default);

        // The slower the value is the greater is the speed
        speed = node.GetFloatAttribute("speed", 0);
        // Any other move value, including a missing attribute, selects linear mode.
        smooth = "smooth" == node.GetAttribute("move");
        loop = node.GetIntAttribute("loop", 0);
        backAndForth = node.GetBoolAttribute("backforth");
    }

    #region Properties

    public Color Color1
    {
        get => _color1;
        set => _color1 = value;
    }

    public Color Color2
    {
        get => _color2;
        set => _color2 = value;
    }

    #endregion
}
