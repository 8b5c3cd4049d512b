/*
 * Before the base setup runs, refreshes pending zones for every interactive whose id starts with
 * pukeguy.
 */
using System.Linq;
using game.component;
using game.interactive;
using game.logger;

namespace game.level.custo;

public class Map_04_Hive_DM_Arena : CustomMap
{
	private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_04_Hive_DM_Arena));

	public Map_04_Hive_DM_Arena()
	{
	}

	public override void InitCustomMap()
	{
		// The prefix match covers any number of pukeguy objects, including none.
		foreach (InteractiveObject item in InteractivesComponent.Instance.InteractiveObjects.Where((InteractiveObject o) => o.Id.StartsWith("pukeguy")))
		{
			item.Actor.UpdatePendingZones(true);
		}
		base.InitCustomMap();
	}
}
