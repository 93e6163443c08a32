/*
 * Declares storage for status codes assigned to on-demand orders, looked up by row, by one order
 * or by many.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandOrderStatusCode
    {
        void Update(AssignedStatusCode orderStatusCode, User user, bool skipRowVersionCheck = false);

        int Insert(AssignedStatusCode orderStatusCode, User user);

        AssignedStatusCode Select(int pkid, User user);

        AssignedStatusCodes Select(decimal? orderId, User user);

        AssignedStatusCodes Select(IEnumerable<decimal?> OrderIDs, User user);

        /// <summary>
        /// For many orders, an IEnumerable of nullable ids returns one combined collection, while a
        /// List of decimals returns a dictionary keyed by order id.
        /// </summary>
        Dictionary<decimal, AssignedStatusCodes> Select(List<decimal> orderIds, User user);

        int Delete(decimal? orderID, int pkid, User user);

        int Delete_all_onOrder(decimal? orderId, User user);

        void DelUpsert(decimal? orderId, AssignedStatusCodes requestStatusCodes, User user, bool skipRowVersionCheck = false);

    }
}
