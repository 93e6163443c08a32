/*
 * Declares active-order create, read, edit and remove, keyed by decimal ids; Get and Remove each
 * take either one id or a list, and every call takes a User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IActiveOrderService
    {
        ActiveOrder Get(decimal id, User user);
        ActiveOrders Get(List<decimal> ids, User user);
        decimal Create(ActiveOrder activeOrder, User user);
        void Edit(ActiveOrder activeOrder, User user, bool skipRowVersionCheck = false);
        int Remove(decimal id, User user);
        int Remove(List<decimal> ids, User user);
    }
}
