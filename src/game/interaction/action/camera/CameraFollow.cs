/*
 * Makes the camera track the targeted object's actor. With instant="true" it also calls
 * CenterOnSprite right away.
 */
using game.actor;
using game.camera;
using game.interactive;
using game.xml;

namespace game.interaction.action.camera;

public class CameraFollow : InteractionAction
{
    public string Id;
    public bool Instant;

    public CameraFollow() : base(InteractionActionType.CAMERA_FOLLOW) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        // If the Id resolves to nothing, the tracked sprite is left unchanged, but the child
        // actions still run.
        if (interactive != null)
        {
            Camera.Get().TrackedSprite = interactive.Actor;
            if (Instant)
            {
                Camera.Get().CenterOnSprite();
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Instant = node.GetBoolAttribute("instant");
    }
}
