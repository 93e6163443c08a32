using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Barcodes and the work order id are strings. Order ids arrive as a sequence of nullable
    /// decimals, so the element type allows null entries. Stop ids are ints.
    /// includeParcelAssignmentItems defaults to false on both bulk lookups.
    /// </summary>
    public interface IParcelLookupService
    {
        /// <summary>
        /// Get parcel and parcel assignment information for the specified barcode
        /// </summary>
        /// <param name="barcode">the barcode scanned</param>
        /// <param name="user">requesting user</param>
        /// <returns>collection of parcels</returns>
        Parcels GetParcelsFromBarcode(string barcode, User user);

        /// <summary>
        /// Get parcel and parcel assignnment information for the parcels with a given master barcode (typically used to get all
        /// the parcels assigned to a driver)
        /// </summary>
        /// <param name="masterBarcode">the master being scanned</param>
        /// <param name="workOrderId">the work order id</param>
        /// <param name="user">requesting user</param>
        Parcels GetParcelsFromMasterBarcode(string masterBarcode, string workOrderId, User user);

        /// <summary>
        /// Get parcel and parcel assignment information for all parcels at the order level (ie parcels assigned to orders)
        /// </summary>
        /// <param name="orders">orders to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <param name="includeParcelAssignmentItems">should the parcel assignment items also be returned</param>
        /// <returns>collection of parcels (with assignments)</returns>
        Parcels GetParcelsFromOrders(IEnumerable<decimal?> orders, User user, bool includeParcelAssignmentItems = false);

        /// <summary>
        /// Get parcel and parcel assignment information for all parcels at the stop level (ie parcels assigned to trip stops)
        /// </summary>
        /// <param name="stops">stops to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <param name="includeParcelAssignmentItems">should the parcel assignment items also be returned</param>
        /// <returns>collection of parcels (with assignments)</returns>
        Parcels GetParcelsFromRouteStops(IEnumerable<int> stops, User user, bool includeParcelAssignmentItems = false);
    }
}
