/*
 * Patches the "spitgirl_out" macro when the map initialises. Inside it, the first move action that
 * walks right gets a duration of 800 and an extra child that turns the "spitgirl" actor to face
 * down. If the macro or that move action is not found, the map is left unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using game.action;
using game.interaction;
using game.interaction.action;
using game.interaction.action.actor;
using game.sprite;

namespace game.level.custo;

[SuppressMessage("Section", "CppExpressionWithoutSideEffects")]
public class Map_dlc1_03_Security_Hall : CustomMap
{
    public override void InitCustomMap()
    {
        // Add orientation action to spit girl chat
        if (Map.Macros.FindFirstChildrenInteraction(
                interaction => interaction is InteractionMacro && ((InteractionMacro) interaction).Id == "spitgirl_out"
            )!
            is
            InteractionMacro spitGirlOutMacro)
        {
            // The search looks only at this macro's children, and only the first WALK_RIGHT match
            // is edited. Any other move actions keep their settings.
            if (spitGirlOutMacro.FindFirstChildrenInteraction(
                    interaction =>
                        interaction is ActorInputMoveAction &&
                        ((ActorInputMoveAction) interaction).Action == GameActionType.WALK_RIGHT
                ) is
                ActorInputMoveAction spitGirlOutMove)
            {
                spitGirlOutMove.Duration = 800;
                // The orientation change is attached as a child of the move action, not of the
                // macro itself.
                spitGirlOutMove.AddInteraction(
                    new ActorChangeOrientation
                    {
                        Id = "spitgirl",
                        OrientationType = OrientationType.DOWN.ToString()
                    }
                );
            }
        }

        base.InitCustomMap();
    }
}
