namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// A line style's dashes, in multiples of the stroke thickness, and the caps that draw them.
    /// </summary>
    public record DashPattern(IReadOnlyList<float> Dashes, LineCapKind Cap)
    {
        public bool IsSolid => Dashes.Count == 0;
    }
}
