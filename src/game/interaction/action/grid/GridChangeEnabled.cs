/*
 * Enables or disables the first tile grid whose full name matches, searching every tile layer, and
 * resolves the base action only on a match.
 */
using game.actor;
using game.component;
using game.tile;
using game.xml;

namespace game.interaction.action.grid;

public class GridChangeEnabled : InteractionAction
{
    public string Id;
    public bool Enabled;

    public GridChangeEnabled() : base(InteractionActionType.GRID_CHANGE_ENABLED)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        foreach (TileLayer tileLayer in TileLayerComponent.Instance.TileLayers)
        {
            foreach (TileGrid tileGrid in tileLayer.TileGrids)
            {
                if (tileGrid.FullName == Id)
                {
                    // Changes go through SetEnabled rather than a field write.
                    tileGrid.SetEnabled(Enabled);
                    base.Resolve(activator, activated);
                    // The return leaves both loops, so only the first matching grid changes; when
                    // nothing matches, the loops end without reaching base.Resolve.
                    return;
                }
            }
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(Interaction.ID);
        Enabled = node.GetBoolAttribute("enabled");
    }
}
