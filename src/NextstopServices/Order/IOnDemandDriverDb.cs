/*
 * Declares storage for the drivers attached to on-demand orders, with per-row and per-order reads,
 * writes and deletes. Order ids are nullable decimals, while driver ids and row pkids are ints.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandDriverDb
    {
        void Update(OnDemandDriver orderDriver, User user, bool isValidated = true, bool skipRowVersionCheck = false);
        int Insert(OnDemandDriver orderDriver, User user, bool isNewOrder = false);

        OnDemandDriver Select(int pkid, User user);
        OnDemandDriver Select(decimal? orderID, int driverID, User user, bool isRecurring = false);

        OnDemandDrivers SelectAllOnOrder(decimal? orderId, User user);

        int Delete(decimal? orderId, int driverID, User user);
        int Delete(int pkid, User user);

        int DeleteAllOnOrder(decimal? orderId, User user);

        List<int> GetRouteOnDemandDrivers(decimal? orderId, User user);
        /// <summary>
        /// Takes the whole requested driver set for one order in a single call, carrying both the
        /// skipRowVersionCheck flag from Update and the isNewOrder flag from Insert.
        /// </summary>
        void DelUpsertDriversOnOrder(decimal? orderId, OnDemandDrivers requestDrivers, User user, bool skipRowVersionCheck = false, bool isNewOrder = false);
    }
}
