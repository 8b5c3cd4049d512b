/*
 * Sets the camera's boundaries from XML and then resolves the child actions. The x and y values
 * pass through unchanged, while width and height are multiplied by 32, so width="10" gives 320.
 */
using game.actor;
using game.camera;
using game.interactive;
using game.xml;

namespace game.interaction.action.camera;

public class CameraBoundaries : InteractionAction
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public CameraBoundaries() : base(InteractionActionType.CAMERA_BOUNDARIES) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        Camera.Get().SetBoundaries(X, Y, Width * 32, Height * 32);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        X = node.GetIntAttribute("x");
        Y = node.GetIntAttribute("y");
        Width = node.GetIntAttribute("width");
        Height = node.GetIntAttribute("height");
    }
}
