/*
 * On map entry, lengthens Kate's scripted walk-right from 2500 to 2750 and makes emp01 solid for
 * objects.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.hero;
using game.interaction.action.actor;
using game.interaction.behaviour;
using game.interactive;
using game.sprite;
using game.texture;
using game.tile;

namespace game.level.custo;

public class Map_02_Domori_Corridor : CustomMap
{
	public override void InitCustomMap()
	{
		// Matches only the ActorInputMoveAction for Kate with WALK_RIGHT and duration exactly
		// 2500; otherwise nothing changes.
		ActorInputMoveAction actorInputMoveAction = Map.FindFirstChildrenInteraction((game.interaction.Interaction interaction) => interaction is ActorInputMoveAction && ((ActorInputMoveAction)(object)interaction).Id == "Kate" && ((ActorInputMoveAction)(object)interaction).Duration == 2500 && ((ActorInputMoveAction)(object)interaction).Action == game.action.GameActionType.WALK_RIGHT, Map.MapEvents.Interactions) as ActorInputMoveAction;
		if (actorInputMoveAction != null)
		{
			actorInputMoveAction.Duration = 2750;
		}
		// emp01 is given only the SolidForObject flag, unlike maps that also pass SolidForHero.
		InteractivesComponent.Instance.InteractiveObjects.Find((InteractiveObject o) => o.Id == "emp01").SetSolid(new int[1] { InteractiveObject.SolidForObject });
		base.InitCustomMap();
	}

	/// <summary>
	/// Empty override: it does not call base.ExitCustomMap.
	/// </summary>
	public override void ExitCustomMap()
	{
	}
}
