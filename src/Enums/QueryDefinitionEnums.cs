/*
 * Query definition enums for the query kind, the searchable columns and the kind of caller, all
 * numbered implicitly from 0.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class QueryDefinitionEnums
    {
        public enum QUERY_TYPE
        {
            [Description("Basic Find")]
            BASIC,
            [Description("Advanced Find")]
            ADVANCED
        }

        /// <summary>
        /// This enum has no attributes; its values run from ALL 0 to INCLUDE_INVOICED_RECORDS 17.
        /// </summary>
        public enum QUERY_DEFINITION_SEARCH_COLUMN
        {
            ALL,
            ID,
            DEFINITION,
            MAX_ROWS,
            BASIC_TABLE,
            COLUMN,
            OPERATOR,
            VALUE,
            CONJUNCTION,
            SQL_TEXT,
            GRID_SETTINGS,
            QUERY_TYPE,
            SYRADEX_VERSION,
            LONG_DESCRIPTION,
            CUSTOM_REPORT_FORMAT_ID,
            GROUP_ID,
            SQL_TEXT_BASIC_FIND,
            INCLUDE_INVOICED_RECORDS
        }

        /// <summary>
        /// UNKNOWN is 0, so a CALLER field that is never set reads as UNKNOWN, the catch-all named
        /// in the trailing comment.
        /// </summary>
        public enum CALLER
        {
            [Description("Unknown")]
            UNKNOWN, //0 -- catch all [default], anyone not below
            [Description("API")]
            API, //1
            [Description("ND Find Service")]
            FIND, //2
            [Description("ND Widget")]
            WIDGET, //3
            [Description("XS Find Subcription")]
            SUBCRIPTION //4
        }
    }
}
