/*
 * Reports no purchasable products and answers every purchase with PurchaseResult.Error, so nothing
 * can be bought through this implementation.
 */
using LannoDor.Core.Enums;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services.Entities;
using System.Threading.Tasks;

namespace LannoDor.PlatformIntegrations
{
    public class InAppBillingService : IInAppBillingService
    {
        public Task<InAppPurchaseProduct[]> GetProductsInfo(string[] productIds)
        {
            return Task.FromResult(new InAppPurchaseProduct[0]);
        }

        public Task<PurchaseResult> Purchase(string productId)
        {
            return Task.FromResult(PurchaseResult.Error);
        }
    }
}
