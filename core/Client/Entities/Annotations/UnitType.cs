namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// The unit system of measured values.
    /// </summary>
    public enum UnitType
    {
        Metric,
        Imperial
    }
}
