/*
 * Declares shipment search, single shipment detail and parcel lookup by order id. The search also
 * hands back totalResults through an out parameter, next to the returned summaries.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IShipmentService
    {
        ShipmentSummaries GetShipmentSummaries(string searchCriteria, User user, ShipmentEnums.TRACKING_TYPE trackingType, out int totalResults,
            bool includePartialMatch = false, DateTime? beginDate = null, DateTime? endDate = null, int numRecentOrders = 0, int pageNum = 0, int pageSize = 0);
        ShipmentDetail GetShipmentDetail(User user, ShipmentEnums.SHIPMENT_TYPE shipmentType, string pkId);
        Parcels GetParcelsForShipmentDetail(decimal orderId, ShipmentEnums.SHIPMENT_TYPE shipmentType, User user);
    }
}
