/*
 * Makes desk_man15 solid for both the hero and objects when the map starts.
 */
using game.component;
using game.interactive;
using game.logger;

namespace game.level.custo;

public class Map_04_Hive_Hall : CustomMap
{
	private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_04_Hive_Hall));

	public Map_04_Hive_Hall()
	{
	}

	public override void InitCustomMap()
	{
		// Every interactive is scanned, so all objects with the id desk_man15 are changed, not
		// just the first.
		foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
		{
			if (interactiveObject.Id == "desk_man15")
			{
				interactiveObject.SetSolid(new int[2]
				{
					InteractiveObject.SolidForHero,
					InteractiveObject.SolidForObject
				});
			}
		}
		base.InitCustomMap();
	}
}
