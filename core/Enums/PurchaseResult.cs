namespace LannoDor.Core.Enums
{
    /// <summary>
    /// Outcome of an in-app purchase.
    /// </summary>
    public enum PurchaseResult
    {
        Error
    }
}
