/*
 * Shows or hides the first tile grid whose full name matches and flags its grid set for a culling
 * update. The base action resolves only when a grid matches.
 */
using game.actor;
using game.component;
using game.tile;
using game.xml;

namespace game.interaction.action.grid;

public class GridChangeVisibility : InteractionAction
{
    public string Id;
    public bool Visible;

    public GridChangeVisibility() : base(InteractionActionType.GRID_CHANGE_VISIBILITY)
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
                    // Visibility is set directly on the grid, so the grid set must be told
                    // separately.
                    tileGrid.Visible = Visible;
                    // Without this flag the grid set's culling does not pick up the change in
                    // visibility.
                    TileLayerComponent.Instance.GetTileGridSet(tileGrid).NeedCullingUpdate = true;
                    base.Resolve(activator, activated);
                    // Only the first matching grid is changed; with no match there is no
                    // base.Resolve.
                    return;
                }
            }
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(Interaction.ID);
        Visible = node.GetBoolAttribute("visible");
    }
}
