using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IAuditTrailService
    {
        /// <summary>
        /// Get the Audit Trail information for the specified table and row id.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="dataId">Provided values for the Audit Trails.</param>
        /// <param name="secondaryDataId">Provided values for the Audit Trails.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sortColumn">Column to sort on.</param>
        /// <param name="sortDirection">Sort direction.</param>
        /// <param name="userFilter">User to filter audit trails by.</param>
        /// <returns>Collection of Audit Trails</returns>
        AuditTrails Get(User user, string dataId, string secondaryDataId, AuditTrailEnums.AUDIT_TRAIL_TABLE_NAME tableName, TableAuditTrailEnums.AUDIT_TRAIL_SORT_COLUMN? sortColumn = TableAuditTrailEnums.AUDIT_TRAIL_SORT_COLUMN.TIME_STAMP,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, string userFilter = null);
    }
}
