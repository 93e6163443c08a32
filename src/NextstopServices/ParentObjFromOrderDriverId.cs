/*
 * Holds an OrderDriverId with its optional OrderId and DriverId, filled either through the
 * property setters or from a database DataRow.
 */
using LordeVan.MiddleTier.NextstopServices.streamline;
using LordeVan.middletier.notification;
using LordeVan.MiddleTier.NextstopServices.Helpers;
using LordeVan.Models.CarrierOnline;
using LordeVan.Utilities.Database;
using System.Data;

namespace LordeVan.MiddleTier.NextstopServices
{
    class ParentObjFromOrderDriverId
    {
        public ParentObjFromOrderDriverId() { }
        public ParentObjFromOrderDriverId(DataRow row)
        {
            // OrderDriverId is unwrapped with .Value, so the row must supply it, while OrderId and
            // DriverId use the IfExists readers and stay nullable.
            orderDriverId = row.GetFromDB<int>("OrderDriverId").Value;
            orderId = row.GetFromDBIfExists<decimal>("OrderId");
            driverId = row.GetFromDBIfExists<int>("DriverId");
        }
        public int orderDriverId { get; set; }
        public decimal? orderId { get; set; }
        public int? driverId { get; set; }
    }
}
