/*
 * Underwater map with no added behaviour; all of it comes from UnderwaterMap.
 */
namespace game.level.custo;

public class Map_02_Water_Office : UnderwaterMap
{
}
