namespace LannoDor.Database.Entities
{
    /// <summary>
    /// Whether a layer is shown on this computer.
    /// </summary>
    public class LayerVisibility
    {
        public Guid LayerId { get; set; }
        public bool IsVisible { get; set; }
    }
}
