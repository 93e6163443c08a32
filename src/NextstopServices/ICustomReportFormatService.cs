/*
 * Declares custom report format operations with the same paged, single-id and id-list reads and
 * create, edit and remove as the procedure service. It adds calls tied to a remote source: a
 * status list returned as AdvancedCustomReports, and a download keyed by a decimal version. CCRFEs
 * aliases CustomReportFormatEnums.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using CCRFEs = LordeVan.MiddleTier.Enums.CustomReportFormatEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ICustomReportFormatService
    {
        PaginatedCustomReportFormats Get(User user,
                                         int pageNum = 0,
                                         int pageSize = 0,
                                         CCRFEs.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN? sortColumn = CCRFEs.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID,
                                         SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                         CCRFEs.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN? searchColumn = CCRFEs.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ALL,
                                         string searchText = "");

        CustomReportFormat Get(int id, User user);

        CustomReportFormats Get(List<int> ids,
                                User user,
                                CCRFEs.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN? sortColumn = CCRFEs.CUSTOM_REPORT_FORMAT_SEARCH_COLUMN.ID,
                                SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        int Create(CustomReportFormat customReportFormat, User user);

        /// <summary>
        /// downloadFromRemote and skipRowVersionCheck both default to false.
        /// </summary>
        void Edit(CustomReportFormat customReportFormat, User user, bool skipRowVersionCheck = false, bool downloadFromRemote = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);

        AdvancedCustomReports GetRemoteStatusList(User user);

        /// <summary>
        /// The remote version is a decimal, not an int id, and the call returns an int.
        /// </summary>
        int DownloadFromRemoteAndUpdate(decimal remoteVersion, User user);

        /// <summary>
        /// procedureType is a nullable int defaulting to null and sqlText defaults to an empty
        /// string, so a caller can pass only the CustomReportFormat. Unlike the other members, it
        /// takes no User.
        /// </summary>
        int UpdateExistingOrInsertNew(CustomReportFormat crf, int? procedureType = null,
                                                              string sqlText = "");
    }
}
