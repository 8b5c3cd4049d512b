using Microsoft.Xna.Framework.Input;

namespace game.setting;

/// <summary>
/// Default key codes, written in the settings as numbers
/// </summary>
public static class InputKey
{
    public const int W = (int)Keys.W;
    public const int A = (int)Keys.A;
    public const int S = (int)Keys.S;
    public const int D = (int)Keys.D;
    public const int E = (int)Keys.E;
    public const int I = (int)Keys.I;
    public const int T = (int)Keys.T;
    public const int Y = (int)Keys.Y;
    public const int LeftShift = (int)Keys.LeftShift;
    public const int RightShift = (int)Keys.RightShift;
}
