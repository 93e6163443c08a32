/*
 * Declares how import audit records are read as a paged search or by one int key, and how the
 * orders or stops an import brought in are unposted. Each member takes a User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.ImportAudits;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IImportAuditService
    {
        /// <summary>
        /// Here sortColumn defaults to ALL, not ID, and uses the same
        /// IMPORT_AUDIT_SEARCH_SORT_COLUMN enum as searchColumn.
        /// </summary>
        PaginatedImportAudits Get(User user,
                            int pageNum = 0,
                            int pageSize = 0,
                            ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN? sortColumn
                                                = ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN.ALL,
                            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                            ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN? searchColumn
                                                       = ImportAuditEnums.IMPORT_AUDIT_SEARCH_SORT_COLUMN.ALL,
                            string searchText = "");
        ImportAudit Get(int importPkid, User user);
        /// <summary>
        /// Takes the import key, a customer id and an auditType of TYPE_SELECTOR, and returns
        /// nothing. scannedParcelBypass defaults to false.
        /// </summary>
        void UnpostImportedOrdersOrStops(int importPkid, int custId, TopLevelEnums.TYPE_SELECTOR auditType, User user, bool scannedParcelBypass = false);
    }
}
