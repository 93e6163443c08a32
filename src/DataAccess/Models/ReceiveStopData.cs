/*
 * Carries the state of receiving one stop: its parcels, available status codes, scan counts,
 * parcel total, status, a created parcel id, allowed parcel types, facility name and attachments.
 * The constructor creates the parcels, status codes and status objects, but allowedParcelTypes and
 * attachments start null.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ReceiveStopData : SyradexBase
    {
        public ReceiveStopData()
        {
            parcels = new Parcels();
            availableStatusCodes = new StatusCodes();
            status = new ReceiveStopStatus();
        }

        public int stopId { get; set; }

        public Parcels parcels { get; set; }

        public StatusCodes availableStatusCodes { get; set; }

        public int totalScannedCount { get; set; }

        public int scannedByUserCount { get; set; }

        public int totalParcels { get; set; }

        public ReceiveStopStatus status { get; set; }

        public int createdParcelId { get; set; }

        public ParcelTypes allowedParcelTypes { get; set; }

        public string facilityName { get; set; }

        public SimpleAttachments attachments { get; set; }
    }
}
