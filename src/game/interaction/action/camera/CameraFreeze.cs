/*
 * Freezes or unfreezes camera movement per axis. Both the vertical and horizontal attributes
 * default to true, so an element with neither attribute freezes both axes.
 */
using game.actor;
using game.camera;
using game.xml;

namespace game.interaction.action.camera;

public class CameraFreeze : InteractionAction
{
    bool _freezeV;
    bool _freezeH;

    public CameraFreeze() : base(InteractionActionType.CAMERA_FREEZE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Camera.Get().SetFrozen(_freezeV, _freezeH);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        _freezeV = node.GetBoolAttribute("vertical", true);
        _freezeH = node.GetBoolAttribute("horizontal", true);
    }
}
