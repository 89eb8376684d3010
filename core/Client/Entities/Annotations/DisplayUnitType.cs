namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// How a measure group shows its lengths: not at all, as letters, or in metric or imperial
    /// units.
    /// </summary>
    public enum DisplayUnitType
    {
        None,
        Letter,
        Metric,
        Imperial
    }
}
