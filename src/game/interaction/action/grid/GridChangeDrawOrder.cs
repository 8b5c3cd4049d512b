/*
 * Finds the first tile grid with a matching full name across all tile layers and changes its draw
 * order through TileLayerComponent. The base action resolves only when a grid matches.
 */
using game.actor;
using game.component;
using game.tile;
using game.xml;

namespace game.interaction.action.grid;

public class GridChangeDrawOrder : InteractionAction
{
    public string Id;
    /// <summary>
    /// Read from the value attribute, not from one named after draw order.
    /// </summary>
    public int DrawOrder;

    public GridChangeDrawOrder() : base(InteractionActionType.GRID_CHANGE_DRAW_ORDER)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        TileLayerComponent tileLayerComponent = TileLayerComponent.Instance;

        foreach (TileLayer tileLayer in tileLayerComponent.TileLayers)
        {
            foreach (TileGrid tileGrid in tileLayer.TileGrids)
            {
                // Matching uses FullName, so Id must hold the grid's full name.
                if (tileGrid.FullName == Id)
                {
                    tileLayerComponent.ChangeDrawOrder(tileGrid, DrawOrder);
                    // The return ends both loops after the first match, so later grids with the
                    // same name keep their order.
                    base.Resolve(activator, activated);
                    return;
                }
            }
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(Interaction.ID);
        DrawOrder = node.GetIntAttribute("value");
    }
}
