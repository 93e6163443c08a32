/*
 * Declares the driver service contract: driver lookups, paged search, create, edit and remove,
 * label links, mobile-user queries, and test driver and worker setup and clean-up. Most members
 * take a User alongside their other arguments. Inside this namespace the bare name Driver would
 * resolve to the enclosing namespace, so the alias below binds it to the data-access Driver model
 * used by Get, Create and Edit.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Driver
{
    using Driver = LordeVan.MiddleTier.DataAccess.Models.Driver;

    public interface IDriverService
    {

        List<int> GetDriverIdsForLabel(Guid labelId);
        List<Guid> GetLabelGuidsForDriver(int driverId);
        HumanResource GetHumanResourceForDriver(int driverId, User user);
        DriverPayChart GetDriverPayChart(int driverId, int custId);

        /// <summary>
        /// Left to its defaults, a call sorts on ID ascending, searches column ALL with a null
        /// criteria string, and passes pageNum and pageSize of 0.
        /// </summary>
        PaginatedDrivers Get(
           User user,
           DriverEnums.DRIVER_SEARCH_SORT_COLUMNS sortColumn = DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.ID,
           SqlEnums.SORT_ORDER sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
           DriverEnums.DRIVER_SEARCH_SORT_COLUMNS searchColumn = DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.ALL,
           string searchCriteria = null,
           int pageNum = 0,
           int pageSize = 0);

        Driver Get(int id, User user);

        /// <summary>
        /// Unlike the paged search, this overload takes only a sort column and direction, with the
        /// same ID ascending defaults.
        /// </summary>
        Drivers Get(
            List<int> ids,
            User user,
            DriverEnums.DRIVER_SEARCH_SORT_COLUMNS sortColumn = DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.ID,
            SqlEnums.SORT_ORDER sortDirection = SqlEnums.SORT_ORDER.ASCENDING
            );

        int Create(Driver driverToCreate, User user);

        /// <summary>
        /// skipRowVersionCheck defaults to false, so a caller skips the row-version check only by
        /// passing true explicitly.
        /// </summary>
        void Edit(Driver driver, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);

        SimplifiedDrivers GetSimplifiedDriversByIds(int[] driverIds);

        string GetDriverName(User user, int driverId);

        List<int> GetDriverCustomerIds(User user, int driverId);

        byte[] GetDriverPhoto(User user, int driverId);

        void PutMobileDeviceVersionNumber(int driverID, string versionNumber, User user);

        AccessorialsByChartIdAndOrderTypeId GetAvailableAccessorialsByDriver(int driverId, User user, bool includeForbiddenCapabilities = false);

        Manifest GetDriverManifest(int driverId, string routeId, DateTime postDate, User user);

        void UpdateDriverEmail(User user, int driverId, string email, bool setSecondaryEmail = false);

        void UpsertLabelsForDriver(List<Guid> labelIds, int driverId);

        int DeleteLabelForDriver(Guid labelId, int driverId);
        int DeleteAllLabelsForDriver(int driverId);

        int CreateTestDriver(User user, bool remoteAccessAllowed, DriverEnums.STATUS status = DriverEnums.STATUS.ACTIVE, int? fleetId = null);

        /// <summary>
        /// Here fleetId has no default and comes before status, so callers who give names must also
        /// pass a fleet id, with null allowed.
        /// </summary>
        int CreateTestDriver(User user, bool remoteAccessAllowed, string firstName, string lastName, int? fleetId, DriverEnums.STATUS status = DriverEnums.STATUS.ACTIVE, bool? allowWebAccess = null, string password = null);

        int DeleteTestDriver(int driverId);
        int DeleteTestDrivers(User user);

        int CreateTestWorker(string firstName, string lastName, int businessUnitID, string createdBy, DriverEnums.STATUS status);

        int DeleteTestWorker(User user);

        int DeleteTestBusinessUnit(int BusinessUnitId);

        MobileUsers GetMobileUsersByIds(
            List<int> driverIds,
            User user);

        /// <summary>
        /// Unlike Get, the sort column, direction, search column and nullable status have no
        /// defaults, so each must be passed, with null allowed for status.
        /// </summary>
        PaginatedMobileUsers GetMobileUsersWithFleetConstraints(
            User user,
            DriverEnums.DRIVER_SEARCH_SORT_COLUMNS sortCol,
            SqlEnums.SORT_ORDER sortDir,
            DriverEnums.DRIVER_SEARCH_SORT_COLUMNS searchCol,
            DriverEnums.STATUS? status,
            string searchCriteria = null,
            int pageNum= 0,
            int pageSize = 0
            );
    }
}
