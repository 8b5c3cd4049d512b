/*
 * Queues a level change and, when a hero exists, offsets the blend quad by a fixed amount based on
 * the hero's facing. The base action resolves in the same call. ChangeLevelOnNextUpdate defers the
 * switch to LevelComponent's next update, so the shift and resolution below run before the new map
 * loads. Both fade flags default to true when their attributes are missing.
 */
using game.actor;
using game.component;
using game.level;
using game.logger;
using game.sprite;
using game.xml;

namespace game.interaction.action.general;

public class ChangeMap : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(ChangeMap));
    /// <summary>
    /// Public static, so the offset is shared by every ChangeMap and can be changed globally.
    /// </summary>
    public static int ShiftLength = 64;

    public string Id;

    public int X;

    public int Y;
    public int OffX;
    public int OffY;
    public bool FadeOnLoad;
    public bool FadeAfterLoad;

    public ChangeMap() : base(InteractionActionType.GENERAL_MAP_CHANGE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Logger.Debug("Changing map {0}", Id);
        // Target id, position, offsets and both fade flags are passed through exactly as imported.
        LevelComponent.Instance.ChangeLevelOnNextUpdate(Id, X, Y, OffX, OffY, FadeOnLoad,
            FadeAfterLoad);

        Hero hero = InteractivesComponent.Instance.GetHero(true);

        // With no hero, no shift happens but the map change is still queued and the action still
        // resolves.
        if (hero != null)
        {
            Logger.Debug("Shift screen");
            int offsetX = 0;
            int offsetY = 0;

            // Facing up gives offsetY -64 and down gives 64, while left gives offsetX 64 and right
            // -64; the X sign runs opposite to the Y sign, so a left-facing hero shifts the quad
            // by +64.
            if (OrientationType.UP == hero.CurrentOrientation)
            {
                offsetY = -ShiftLength;
            }
            else if (OrientationType.DOWN == hero.CurrentOrientation)
            {
                offsetY = ShiftLength;
            }
            else if (OrientationType.LEFT == hero.CurrentOrientation)
            {
                offsetX = ShiftLength;
            }
            else if (OrientationType.RIGHT == hero.CurrentOrientation)
            {
                offsetX = -ShiftLength;
            }

            // Any other orientation leaves both offsets at 0, so the quad is shifted by (0, 0).
            BlendComponent.Instance.ShiftBlendQuad(offsetX, offsetY, true, 0f);
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(Interaction.ID);
        X = node.GetIntAttribute("x");
        Y = node.GetIntAttribute("y");
        OffX = node.GetIntAttribute("offset_x");
        OffY = node.GetIntAttribute("offset_y");
        // The second argument sets the fallback, so a missing fade_on_load or fade_after_load
        // reads as true.
        FadeOnLoad = node.GetBoolAttribute("fade_on_load", true);
        FadeAfterLoad = node.GetBoolAttribute("fade_after_load", true);
    }
}
