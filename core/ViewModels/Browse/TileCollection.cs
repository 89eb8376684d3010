using LannoDor.Core.ViewModels.Browse.Tiles;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// The tiles of a page. The service renders nothing, so a page is one tile: its own image.
    /// </summary>
    public class TileCollection
    {
        public TileCollection(IEnumerable<TileDefinition> tiles)
        {
            Tiles = tiles.ToList();
        }

        public IEnumerable<TileDefinition> Tiles { get; }

        public static TileCollection FromPageImage(Uri imageUrl) => new(new[] { new TileDefinition(imageUrl, 0, 0) });
    }
}
