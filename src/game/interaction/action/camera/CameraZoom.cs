/*
 * Forces the camera zoom to the factor attribute, which defaults to 1 when absent, and passes the
 * instant flag along before the child actions run.
 */
using game.actor;
using game.camera;
using game.xml;

namespace game.interaction.action.camera;

public class CameraZoom : InteractionAction
{
    bool _instant;
    float _factor;

    public CameraZoom() : base(InteractionActionType.CAMERA_ZOOM) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        Camera.Get().ForceZoomFactor(_factor, _instant);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        _instant = node.GetBoolAttribute("instant");
        _factor = node.GetFloatAttribute("factor", 1);
    }
}
