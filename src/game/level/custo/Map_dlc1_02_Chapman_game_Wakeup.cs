/*
 * Sets the persisted "Building" variable to "damned" while this map runs and restores the earlier
 * value on exit. It also lengthens the first Wait with value 2500 in the map events to 4000.
 */
using game.interaction;
using game.interaction.action.general;
using game.persistence;

namespace game.level.custo
{
	public class Map_dlc1_02_Chapman_game_Wakeup : CustomMap
	{
		private string _previousBuildingValue;

		public override void InitCustomMap()
		{
			// Must be read before SetVariable overwrites it, or the exit restore loses the earlier
			// value.
			_previousBuildingValue = PersistenceManager.Instance.VariablePersistenceManager.GetVarString("Building");
			PersistenceManager.Instance.VariablePersistenceManager.SetVariable("Building", "damned");
			
			if (Map.MapEvents.FindFirstChildrenInteraction(interaction => interaction is Wait && ((Wait)interaction).Value == 2500) is Wait wait)
			{
				wait.Value = 4000;
			}
			
			base.InitCustomMap();
		}

		public override void ExitCustomMap()
		{
			PersistenceManager.Instance.VariablePersistenceManager.SetVariable("Building", _previousBuildingValue);
			base.ExitCustomMap();
		}
	}
}
