/*
 * Declares get, create, edit and remove for RecurringOrder records by decimal id, with list
 * overloads. It also links labels to recurring orders by Guid label id and int orderRecurringId.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IRecurringOrderService
    {
        RecurringOrders Get(User user);
        RecurringOrder Get(decimal id, User user);
        RecurringOrders Get(List<decimal> ids, User user);
        decimal Create(RecurringOrder orderRecurring, User user);
        void Edit(RecurringOrder orderRecurring, User user, bool skipRowVersionCheck = false);
        int Remove(decimal id, User user);
        int Remove(List<decimal> ids, User user);
        /// <summary>
        /// Unlike the other members, takes a nullable id and no User.
        /// </summary>
        bool DoesRecurringOrderExist(decimal? orderId);
        /// <summary>
        /// The label members use an int recurring id, while Get, Create and Remove use decimal ids.
        /// </summary>
        List<int> GetOrderRecurringsIdsForLabel(Guid labelId);
        List<Guid> GetLabelGuidsForOrderRecurring(int orderRecurringId);
        void InsertLabelForOrderRecurring(Guid labelId, int orderRecurringId);
        int DeleteLabelForOrderRecurring(Guid labelId, int orderRecurringId);
        int DeleteAllLabelsForOrderRecurring(int orderRecurringId);
    }
}
