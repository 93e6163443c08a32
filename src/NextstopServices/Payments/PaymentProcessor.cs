/*
 * Gives static entry points for card payment on on-demand orders. PreAuthorize sums the order's
 * item prices and asks the card proxy to preauthorize that total. PersistPreAuth saves the
 * returned authorization against the order's customer and id through one CreditCardService shared
 * by all calls.
 */
using LordeVan.Utilities.PaymentProcessing;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Payments.Models;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.MiddleTier.Utilities;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.Payments
{
    public static class PaymentProcessor
    {

        private static ICreditCardService ccSvc;
        static PaymentProcessor()
        {
            ccSvc = new CreditCardService();
        }

        public static CreditCardDTO PreAuthorize(OnDemandOrder order, Proxies.Requests.CreditCard cc)
        {
            ValidationUtility.ValidateArgumentNonNull(order, nameof(order));
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(order.items, nameof(order.items));

            // Summing nullable prices skips nulls, so items priced 10 and null give 10, and an
            // order whose prices are all null gives 0.
            decimal? orderTotal = order.items.Sum(i => i.price);

            PlugNPayCreditCardProxy plugNPayProxy = new PlugNPayCreditCardProxy();
            return plugNPayProxy.PreAuthorization(cc, orderTotal.GetValueOrDefault());
        }

        public static void PersistPreAuth(OnDemandOrder order, User user, CreditCardDTO ccAuth, bool isNewOrder = false)
        {
            ccSvc.InsertCreditCardAuth(order.custId, user, ccAuth, order.id, isNewOrder: isNewOrder);
        }
    }
}
