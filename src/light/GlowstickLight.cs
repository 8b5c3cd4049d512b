/*
 * A glowstick light: a centered light that is on from creation and whose color oscillates between
 * 90% and 110% of a base color. The constructor sizes the light from its texture and attaches one
 * ColorChangingLightFx. SetColorChanging derives the two endpoint colors from baseColor, and the
 * BaseColor setter reruns it so that a color change also moves the oscillation range.
 */
using System.Collections.Generic;
using game.light;
using game.texture;
using game.util;
using Microsoft.Xna.Framework;

namespace game.light;

public class GlowstickLight : Light
{ 
    public static readonly string GLOWSTICK_LIGHT_TEXTURE = "zenlebex_candle_7x7_01";
    public static readonly Color GLOWSTICK_COLOR_RED = new(255, 0, 0);
    public static readonly Color GLOWSTICK_COLOR_GREEN = new(0, 255, 0);
    public static readonly Color GLOWSTICK_COLOR_BLUE = new(0, 153, 255);
    public static readonly Color GLOWSTICK_COLOR_YELLOW = new(255, 255, 0);
    public static readonly Color GLOWSTICK_COLOR_ORANGE = new(255, 102, 0);
    /// <summary>
    /// LightComponent.PickGlowstickColor draws one entry at random from this pool when its color
    /// stack is empty.
    /// </summary>
    public static readonly List<Color> GLOWSTICK_COLORS = new() { GLOWSTICK_COLOR_RED, GLOWSTICK_COLOR_GREEN, GLOWSTICK_COLOR_BLUE, GLOWSTICK_COLOR_YELLOW, GLOWSTICK_COLOR_ORANGE };
    private Color baseColor;
    private ColorChangingLightFx colorChangingLightFx;

    public GlowstickLight(actor.Actor parent, string lightId, Color lightColor) : base(parent)
    {
        Texture texture = TextureManager.Instance.GetTexture(GLOWSTICK_LIGHT_TEXTURE);

        baseColor = lightColor;
        Color = lightColor;
        HorizontalAlignCenter = true;
        VerticalAlignMiddle = true;
        Id = lightId;
        Width = texture.Width;
        Height = texture.Height;
        On = true;
        Texture = texture;

        colorChangingLightFx = new(this)
        {
            BackAndForth = true
        };

        // Needs colorChangingLightFx assigned above, since SetColorChanging writes its Color1 and
        // Color2.
        SetColorChanging();

        colorChangingLightFx.Fps = 24;
        colorChangingLightFx.Loop = -1;
        colorChangingLightFx.On = true;
        colorChangingLightFx.Smooth = true;
        colorChangingLightFx.Speed = 20.0f;

        LightFxs.Add(colorChangingLightFx);
    }
    private void SetColorChanging()
    {
        // Each channel is scaled, passed through MathUtils.Constraint with bounds 0 and 255, then
        // cast to byte, which truncates. A channel of 153 gives 137.7 → 137 here and 168.3 → 168
        // for the brighter end.
        Color color = baseColor;
        float multiplier = 0.9f;
        color.R = (byte)MathUtils.Constraint(color.R * multiplier, 0, 255);
        color.G = (byte)MathUtils.Constraint(color.G * multiplier, 0, 255);
        color.B = (byte)MathUtils.Constraint(color.B * multiplier, 0, 255);
        colorChangingLightFx.Color1 = color;

        multiplier = 1.1f;
        Color color2 = baseColor;
        color2.R = (byte)MathUtils.Constraint(color2.R * multiplier, 0, 255);
        color2.G = (byte)MathUtils.Constraint(color2.G * multiplier, 0, 255);
        color2.B = (byte)MathUtils.Constraint(color2.B * multiplier, 0, 255);
        colorChangingLightFx.Color2 = color2;
        colorChangingLightFx.ResetToOriginalColor();
    }

    public Color BaseColor
    {
        get
        {
            return baseColor;
        }
        set
        {
            baseColor = value;
            // Assigning Color resets the light's color-changing effects to the new color before
            // SetColorChanging recomputes the range around it.
            Color = baseColor;
            SetColorChanging();
        }
    }
}
