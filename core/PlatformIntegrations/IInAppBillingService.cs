/*
 * Lets callers ask the platform's store for product details by id, and start the purchase of one
 * product and await its result.
 */
using System.Threading.Tasks;
using LannoDor.Core.Enums;
using LannoDor.Core.Services.Entities;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Purchases through the platform's store.
    /// </summary>
    public interface IInAppBillingService
    {
        Task<InAppPurchaseProduct[]> GetProductsInfo(string[] productIds);

        Task<PurchaseResult> Purchase(string productId);
    }
}
