/*
 * Declares on-demand order status reads for one order or many, plus update, delete and bulk
 * confirmation at a given time.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandOrderStatus
    {
        /// <summary>
        /// By default only runPrePostProcesses is true; the other three flags are false.
        /// </summary>
        void Update(OnDemandOrderStatus orderItem, User user, bool clearConfirmed = false, bool clearRejected = false, bool skipRowVersionCheck = false, bool runPrePostProcesses = true);

        OnDemandOrderStatus Select(decimal? orderId, User user);

        List<OnDemandOrderStatus> Select(List<decimal> orderIds, User user);

        int Delete(decimal? orderId, User user);

        bool ConfirmOrders(User user, List<decimal?> orderIDs, DateTime confirmedAt);
    }
}
