using System;
using System.Linq;
using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Sql;
using LordeVan.MiddleTier.Enums;
using ExpressMapper;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using static LordeVan.MiddleTier.Enums.ParcelEnums;
using static LordeVan.MiddleTier.Enums.RequiredDriverInputEnums;
using static LordeVan.MiddleTier.Enums.WorkOrderEnums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Track.Driver.DriverPay;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.NextstopServices.Sql;
using LordeVan.MiddleTier.NextstopServices.DriverPay;
using SyradexUtilities.Redis;
using LordeVan.MiddleTier.DataAccess;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    /// <summary>
    /// Work orders are identified by string ids throughout this contract. Several methods expose
    /// skipRowVersionCheck, which defaults to false, to bypass the row version conflict check.
    /// </summary>
    public interface IWorkOrderService
    {
        /// <summary>
        /// Returns all open and completed orders for the driver that are relevant for the day
        /// NOTE: This only works for drivers
        /// This only returns data that is updated offline. Any data that is updated only in Cortex will NOT be returned. The data updated offline includes: completing/failing work orders from the driver app.
        /// </summary>
        /// <param name="driverId">Driver ID</param>
        /// <param name="completedLookBackMinutes">Number of minutes to lookback to included completed work orders</param>
        /// <param name="maxDaysOverdue">Maximum number of days past due date to include orders that are still in progress. (e.g., 2 => return any work orders that are in progress that have a due date NO MORE than 2 days in the past).</param>
        /// <param name="lookForwardMinutes">Number of minutes to lookforward to included future work orders</param>
        /// <returns>Collection of work orders with additional information used by driver app</returns>
        WorkOrders GetWorkOrdersForDriver(int driverId, int completedLookBackMinutes, int maxDaysOverdue, 
            User user, int lookForwardMinutes = 0);

        /// <summary>
        /// Extends GetWorkOrdersForDriver with optional additionalDate and currentDate. Here
        /// lookForwardMinutes is nullable and defaults to null, whereas the other method defaults
        /// it to 0. excludeAvailableCodes defaults to false.
        /// </summary>
        WorkOrders GetWorkOrdersWithAdditionalDateForDriver(int driverId, int completedLookBackMinutes, 
            int maxDaysOverdue, DateTime? additionalDate, DateTime? currentDate, User user, 
            bool excludeAvailableCodes = false, int? lookForwardMinutes = null);

        /// <summary>
        /// Updates work order details
        /// </summary>
        /// <param name="wo">Work order details for update</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <exception cref="ConflictException">Row version on server does not match record</exception>
        void UpdateWorkOrder(WorkOrder wo, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Retrieves work order details
        /// </summary>
        /// <param name="workOrderId">Id of work order to retrieve</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        WorkOrder GetWorkOrder(string workOrderId, User user, bool includeAttachments = false);

        /// <summary>
        /// Updates master barcode and status of the work order based on whether the barcode is last or not.
        /// </summary>
        void ScanMasterBarcode(string workOrderId, string masterBarcode, DateTime timestamp, User user);

        /// <summary>
        /// Clears master barcode that has been scanned
        /// </summary>
        void UnscanMasterBarcode(string workOrderId, string masterBarcode, User user);

        /// <summary>
        /// Updates required driver input for driver app work order
        /// </summary>
        void UpdateRequiredDriverInput(string workOrderId, REQUIRED_DRIVER_INPUT_TYPE type,
            RequiredDriverInputs rdiUpdates, User user);

        /// <summary>
        /// Takes the same lookback, overdue, date and look-forward parameters as
        /// GetWorkOrdersWithAdditionalDateForDriver, plus the sync requests, and returns a
        /// WorkOrderSync.
        /// </summary>
        WorkOrderSync SyncDriverWorkOrders(WorkOrderSyncRequests requests, User user, int completedLookBackMinutes, int maxDaysOverdue, 
            DateTime? additionalDate, DateTime? currentDate, int? lookForwardMinutes = null);
        /// <summary>
        /// Facility variant keyed by facilityId. It takes RouteStopSyncRequests and a single
        /// lookback window, with no overdue or look-forward setting.
        /// </summary>
        WorkOrderSync SyncReceiveStopsForFacility(RouteStopSyncRequests requests, int facilityId, DateTime? additionalDate, DateTime? currentDate,
            int lookbackMinutes, User user);

        /// <summary>
        /// Returns last driver location until work order is completed
        /// </summary>
        DriverGPSLocation GetLastDriverLocationForWorkOrder(User user, string workOrderId);
        /// <summary>
        /// One scannedWhen timestamp applies to the whole batch. masterBarcode is optional and
        /// defaults to null.
        /// </summary>
        void BatchScanParcels(string workOrderId, DateTime scannedWhen,  User user, string masterBarcode = null);
    }
}
