/*
 * Declares the operations for mobile option sets: looking one up globally, by id or by driver,
 * paging and sorting over all sets, creating, updating and deleting them, writing per-entry
 * overrides, and assigning a set to a list of drivers.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using static LordeVan.MiddleTier.NextstopServices.MobileOptionSetService;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IMobileOptionSetService
    {
        MobileOptionSet GetGlobalMobileOptionSet(bool bypassCache = false);
        MobileOptionSet GetMobileOptionSetByID(int id, bool bypassCache = false);
        MobileOptionSet GetMobileOptionSetByDriverId(int driverId, bool bypassCache = false);
        MobileOptionSet GetMobileOptionSetByDriverIdAndLastUpdate(int driverId, long? lastUpdate = null);
        void UpdateMobileOptionSetByDriverId(User user, int driverId, MobileOptionSet mobileOptionSet);

        /// <summary>
        /// Every filter, sort and paging argument is optional; the defaults are null search and
        /// sort values with page number and page size both zero.
        /// </summary>
        PaginatedMobileOptionSetLimited GetMobileOptionSets(MobileOptionEnums.MOS_SEARCH_COLUMNS? searchColumn = null, string searchCriteria = null,
            int pageNum = 0, int pageSize = 0, MobileOptionEnums.MOS_SORT_COLUMNS? sortColumn = null,
            SqlEnums.SORT_ORDER? sortDirection = null);
        void DelUpsertMobileOptionEntryOverrides(User user, MobileOptionEntryOverrides overrides);

        int CreateMobileOptionSet(User user, MobileOptionSet optionSet);
        /// <summary>
        /// skipRowVersionCheck defaults to false, so callers get the row version check unless they
        /// pass true.
        /// </summary>
        void UpdateMobileOptionSet(User user, MobileOptionSet optionSet, bool skipRowVersionCheck = false);
        int DeleteMobileOptionSet(int id);

        /// <summary>
        /// Takes one set id and a list of driver ids, and returns a MobileOptionSet rather than a
        /// count.
        /// </summary>
        MobileOptionSet AssignMobileOptionSetToDrivers(int mobileOptionSetId, List<int> driverIds);
        string GetMobileOptionEntryValue(User user, MobileOptionEntryName name);
        IDictionary<int, string> GetValidPermissionData();
    }
}
