/*
 * Declares rating an OrderBase for a User. Every argument after the User is optional, with
 * deleteExistingItems false and the rest null.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IRateOrderService
    {
        RateReturnValue GetRateForOrder(OrderBase onDemandOrder, User user, AccessorialItemSimplifiedList accessorialItems = null,
                                bool deleteExistingItems = false, RateOrderFlags flags = null, OrderType orderType = null, decimal? parentOrderId = null);
    }
}
