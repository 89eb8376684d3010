namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// A product offered through in-app billing.
    /// </summary>
    public class InAppPurchaseProduct
    {
    }
}
