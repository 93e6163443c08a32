/*
 * ManifestItem describes one stop on a driver manifest: its address, type, remark variants, time
 * and ETA, status from RouteStopEnums, coordinates, and links to customer, contract, route,
 * invoice and parent stops. Manifest is a List of these items and can be built empty, from any
 * sequence, or from an argument list. Most ids, times and coordinates are nullable. driverId, id,
 * isActive, sigFound, stopStatus and eta are value types, so when unset they read 0, false, the
 * enum's zero value or TimeSpan.Zero.
 */
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ManifestItem : SyradexBase
    {
        public ManifestItem()
        {
        }

        public int? sequence { get; set; }
        public SimplifiedAddress address { get; set; }
        public string type { get; set; }
        public string longRemarks { get; set; }
        public string shortRemarks { get; set; }
        public string time { get; set; }
        public decimal? stampId { get; set; }
        public int id { get; set; }
        public int? contractStopId { get; set; }
        public int driverId { get; set; }
        public int? custId { get; set; }
        public int? contractId { get; set; }
        public string routeId { get; set; }
        public decimal? invoiceNumber { get; set; }
        public string barcodeText { get; set; }
        public string osd { get; set; }
        public bool isActive { get; set; }
        public System.DateTime? completedTime { get; set; }
        public decimal? lat { get; set; }
        public decimal? lon { get; set; }
        public RouteStopEnums.ROUTE_STOP_STATUS stopStatus { get; set; }
        public System.TimeSpan eta { get; set; }
        public int? parentStopId { get; set; }
        public int? childOf { get; set; }
        public bool sigFound { get; set; }
        public string stopNotesInet { get; set; }
        public string longRemarksInet { get; set; }
        public string shortRemarksInet { get; set; }
    }

    public class Manifest : System.Collections.Generic.List<ManifestItem>
    {
        public Manifest()
        {
        }

        public Manifest(System.Collections.Generic.IEnumerable<ManifestItem> manifestItems)
            : base(manifestItems)
        {
        }

        /// <summary>
        /// AddRange throws ArgumentNullException if an explicit null array is passed.
        /// </summary>
        public Manifest(params ManifestItem[] manifestItems)
        {
            AddRange(manifestItems);
        }
    }
}
