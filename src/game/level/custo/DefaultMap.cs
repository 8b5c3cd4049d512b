/*
 * Empty CustomMap used when no level-specific subclass matches the map's name.
 */
namespace game.level.custo
{
	public class DefaultMap : CustomMap
	{
	}
}
