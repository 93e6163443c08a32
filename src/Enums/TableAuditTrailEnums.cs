/*
 * Numbers the audit-trail columns for searching and for sorting, both with ALL as 0.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class TableAuditTrailEnums
    {
        public enum AUDIT_TRAIL_SEARCH_COLUMN
        {
            ALL = 0,
            ID = 1,
            FIELD_NAME = 2,
            OLD_VALUE = 3,
            NEW_VALUE = 4,
            USER_ID = 5,
            TIME_STAMP = 6
        }

        /// <summary>
        /// The sort numbering differs from the search numbering: FIELD_NAME is 2 in the search enum
        /// but 4 here, so values cannot be cast between the two enums.
        /// </summary>
        public enum AUDIT_TRAIL_SORT_COLUMN
        {
            ALL = 0,
            ID = 1,
            DATA_ID = 2,
            DATA_TYPE = 3,
            FIELD_NAME = 4,
            OLD_VALUE = 5,
            NEW_VALUE = 6,
            USER_ID = 7,
            TIME_STAMP = 8
        }
    }
}
