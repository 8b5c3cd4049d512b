/*
 * Configures two characters on map entry: the witch blocks when seen and can teleport, and Rostov
 * becomes solid once the party variable is set.
 */
using System;
using game.actor;
using game.component;
using game.persistence;

namespace game.level.custo;

public class Map_01_Dining_Room : CustomMap
{
	private Actor _rostov;

	public override void InitCustomMap()
	{
		// A missing or differently typed witch object is silently ignored.
		try
		{
			Witch witch = (Witch)InteractivesComponent.Instance.GetInteractiveObject("witch").Actor;
			witch.ShouldBeBlockedIfSeenByHero = true;
			witch.ShouldTeleport = true;
		}
		catch (Exception)
		{
		}
		try
		{
			_rostov = InteractivesComponent.Instance.GetInteractiveObject("Rostov").Actor;
		}
		catch (Exception)
		{
		}
		base.InitCustomMap();
	}

	public override void Update(int elapsedMilliseconds)
	{
		// Runs only while Rostov exists and is not yet solid, and only after GAMEST has the value
		// party.
		if (_rostov != null && _rostov.InteractiveObject.Solid == 0 && PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("GAMEST", "party"))
		{
			_rostov.InteractiveObject.SetSolid(true);
		}
		base.Update(elapsedMilliseconds);
	}
}
