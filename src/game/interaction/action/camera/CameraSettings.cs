/*
 * Either resets the camera to its defaults or applies a spring constant and an offset taken from
 * the speed and offset attributes. When reset is true, speed and offset are read but ignored, and
 * the child actions run in both cases.
 */
using game.camera;
using game.xml;
using Actor = game.actor.Actor;

namespace game.interaction.action.camera;

public class CameraSettings : InteractionAction
{
    bool _reset;
    int _speed;
    int _offset;

    public CameraSettings() : base(InteractionActionType.CAMERA_SETTINGS) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        if (_reset)
        {
            Camera.Get().ResetToDefaultSettings();
        }
        else
        {
            Camera.Get().SetSpringConstant(_speed);
            Camera.Get().Offset = _offset;
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        _speed = node.GetIntAttribute("speed");
        _offset = node.GetIntAttribute("offset");
        _reset = node.GetBoolAttribute("reset");
    }
}
