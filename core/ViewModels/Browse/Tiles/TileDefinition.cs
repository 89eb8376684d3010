namespace LannoDor.Core.ViewModels.Browse.Tiles
{
    /// <summary>
    /// An image of a page shown at a place of the tile grid.
    /// </summary>
    public record TileDefinition(Uri ImageUrl, int HorizontalIndex, int VerticalIndex);
}
