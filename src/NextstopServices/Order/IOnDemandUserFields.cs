/*
 * Declares insert, select, update and delete for OnDemandUserFields keyed by a decimal order id.
 * Insert returns a decimal, and both Select overloads default showError to true.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandUserFields
    {
        void Update(OnDemandUserFields UserFields, User user, bool skipRowVersionCheck = false);
        decimal Insert(OnDemandUserFields UserFields, User user);
        OnDemandUserFields Select(decimal? orderId, User user, bool showError = true);
        List<OnDemandUserFields> Select(List<decimal> orderIds, User user, bool showError = true);
        int Delete(decimal? orderId, User user);
    }
}
