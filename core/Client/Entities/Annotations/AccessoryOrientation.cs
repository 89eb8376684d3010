namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// Where an arrow's text sits against the arrow's tail.
    /// </summary>
    public enum AccessoryOrientation
    {
        Horizontal,
        Left,
        Right
    }
}
