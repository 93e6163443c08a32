using System.ComponentModel;

public class ImportAuditEnums
{
    public enum IMPORT_AUDIT_SEARCH_SORT_COLUMN
    {
        ALL,
        CUST_ID,
        TYPE,
        TOTAL_SUCCESSFUL,
        TOTAL_FAILED,
        PROCESS_DATE,
        FILE_NAME,
        IP_ADDRESS,
        ERROR_TEXT,
        IMPORT_ID,
        IS_COMPLETE,
        ALTERNATE_LOOKUP
    }
    /// <summary>
    /// Descriptions are the display strings and differ from member names in places: IMPORTPKID
    /// shows as "ImportPKID", ON_DEMAND as "On Demand".
    /// </summary>
    public enum IMPORT_TYPE
    {
        [Description("ASN")]
        ASN,
        [Description("ImportPKID")]
        IMPORTPKID,
        [Description("On Demand")]
        ON_DEMAND,
        [Description("ROWS")]
        ROWS,
        [Description("UNPOST")]
        UNPOST,
        [Description("CANCELED")]
        CANCELED
    }
}
