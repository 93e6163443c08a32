/*
 * Declares one operation that prints a dispatch ticket for an order and a driver on behalf of a
 * User, and returns a bool.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DispatchTicketHeaders;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DispatchTickets;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IDispatchTicketService
    {
        /// <summary>
        /// orderId is a nullable decimal, while driverId is a plain int.
        /// </summary>
        bool PrintDispatchTicket(decimal? orderId, int driverId, User user);
    }
}
