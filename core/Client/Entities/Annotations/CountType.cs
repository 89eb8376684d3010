namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// The symbol of a count.
    /// </summary>
    public enum CountType
    {
        Circle,
        Square
    }
}
