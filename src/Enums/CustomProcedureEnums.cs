/*
 * Numbers the custom-procedure search columns from ALL at 0 through OUTPUT_FILE_SPEC_TYPE at 8, so
 * an uninitialized value equals ALL.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class CustomProcedureEnums
    {
        public enum CUSTOM_PROCEDURE_SEARCH_COLUMN
        {
            ALL = 0,
            ID = 1,
            DESCRIPTION = 2,
            SQL = 3,
            TYPE = 4,
            CUSTOM_REPORT_FORMAT_ID = 5,
            SERVER_SYRADEX_VERSION = 6,
            OUTPUT_FILE_SPECIFIER = 7,
            OUTPUT_FILE_SPEC_TYPE = 8
        }
    }
}
