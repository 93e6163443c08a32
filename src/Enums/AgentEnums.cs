/*
 * Declares, in the global namespace, enums for agent and dispatch ticket header search columns,
 * plus agent status and dispatch paper bin values. Search-column members carry SearchSort
 * attributes, either a camel-case propertyName or isExcluded = true, while status and bin members
 * carry System.ComponentModel Description text. No member sets a number, so each takes its
 * zero-based position, and inserting or reordering members shifts every later value.
 */
using LordeVan.MiddleTier.Utilities;
using System.ComponentModel;

public static class AgentEnums
{
    public enum AGENT_SEARCH_COLUMN
    {
        /// <summary>
        /// ALL is the only member without a SearchSort attribute and holds value 0.
        /// </summary>
        ALL,
        [SearchSort(propertyName = "id")]
        ID,
        [SearchSort(propertyName = "classId")]
        CLASS_ID,
        [SearchSort(propertyName = "lastName")]
        LAST_NAME,
        [SearchSort(propertyName = "firstName")]
        FIRST_NAME,
        [SearchSort(propertyName = "businessName")]
        BUSINESS_NAME,
        /// <summary>
        /// Address, city, state, zip, plus4, the phone columns and EMAIL1 are marked excluded, yet
        /// EMAIL2 has a property name.
        /// </summary>
        [SearchSort(isExcluded = true)]
        ADDRESS,
        [SearchSort(isExcluded = true)]
        CITY,
        [SearchSort(isExcluded = true)]
        STATE,
        [SearchSort(isExcluded = true)]
        ZIP,
        [SearchSort(isExcluded = true)]
        PLUS4,
        [SearchSort(isExcluded = true)]
        PHONE,
        [SearchSort(isExcluded = true)]
        PAGER_PHONE,
        [SearchSort(isExcluded = true)]
        MOBILE_PHONE,
        [SearchSort(isExcluded = true)]
        FAX_PHONE,
        [SearchSort(isExcluded = true)]
        EMAIL1,
        [SearchSort(propertyName = "email2")]
        EMAIL2,
        [SearchSort(propertyName = "taxId")]
        TAX_ID,
        [SearchSort(isExcluded = true)]
        STATUS,
        [SearchSort(propertyName = "insCompany")]
        INS_COMPANY,
        [SearchSort(propertyName = "insPolicy")]
        INS_POLICY,
        [SearchSort(propertyName = "insAgent")]
        INS_AGENT,
        [SearchSort(propertyName = "insPhone")]
        INS_PHONE,
        [SearchSort(propertyName = "insExpires")]
        INS_EXPIRES,
        [SearchSort(propertyName = "terminationDate")]
        TERMINATION_DATE,
        [SearchSort(propertyName = "terminationReason")]
        TERMINATION_REASON,
        [SearchSort(propertyName = "eligibleForRehire")]
        ELIGIBLE_FOR_REHIRE,
        [SearchSort(propertyName = "contractBeginDate")]
        CONTRACT_BEGIN_DATE,
        [SearchSort(propertyName = "contractEndDate")]
        CONTRACT_END_DATE,
        [SearchSort(propertyName = "lastContractReview")]
        LAST_CONTRACT_REVIEW,
        [SearchSort(propertyName = "nextContractReview")]
        NEXT_CONTRACT_REVIEW,
        [SearchSort(isExcluded = true)]
        NON_US_ADDRESS,
        /// <summary>
        /// As the last member, ADDRESS2 = 32: ALL is 0 and each of the 32 members after it adds
        /// one.
        /// </summary>
        [SearchSort(isExcluded = true)]
        ADDRESS2
    }

    public enum AGENT_STATUS
    {
        /// <summary>
        /// Description gives the display text for each status; ACTIVE = 0, INACTIVE = 1, TERMINATED
        /// = 2.
        /// </summary>
        [Description("Active")]
        ACTIVE,
        [Description("Inactive")]
        INACTIVE,
        [Description("Terminated")]
        TERMINATED
    }
}

public static class DispatchTicketHeaderEnums
{
    public enum DISPATCH_TICKET_HEADER_SEARCH_COLUMN
    {
        /// <summary>
        /// As in the agent columns, ALL is 0 and unannotated; every other column here maps to a
        /// property and none is excluded.
        /// </summary>
        ALL,
        [SearchSort(propertyName = "id")]
        ID,
        [SearchSort(propertyName = "description")]
        DESCRIPTION,
        [SearchSort(propertyName = "fontName")]
        FONT_NAME,
        [SearchSort(propertyName = "fontSize")]
        FONT_SIZE,
        [SearchSort(propertyName = "fontBold")]
        FONT_BOLD,
        [SearchSort(propertyName = "fontItalic")]
        FONT_ITALIC,
        [SearchSort(propertyName = "lpi")]
        LPI,
        [SearchSort(propertyName = "pageLength")]
        PAGE_LENGTH,
        [SearchSort(propertyName = "pageWidth")]
        PAGE_WIDTH,
        [SearchSort(propertyName = "printer")]
        PRINTER,
        [SearchSort(propertyName = "createdBy")]
        CREATED_BY,
        [SearchSort(propertyName = "createdWhen")]
        CREATED_WHEN,
        [SearchSort(propertyName = "updatedBy")]
        UPDATED_BY,
        [SearchSort(propertyName = "updatedWhen")]
        UPDATED_WHEN,
        /// <summary>
        /// PRINTER_BIN is last at 15, so it sits after the audit columns rather than beside
        /// PRINTER.
        /// </summary>
        [SearchSort(propertyName = "printerBin")]
        PRINTER_BIN
    }
    public enum DISPATCH_PAPER_BIN
    {
        /// <summary>
        /// Values run from UPPER = 0 to LARGE_CAPACITY = 10 in declaration order; Description holds
        /// the display label.
        /// </summary>
        [Description("Upper")]
        UPPER,
        [Description("Lower")]
        LOWER,
        [Description("Middle")]
        MIDDLE,
        [Description("Manual")]
        MANUAL,
        [Description("Envelope")]
        ENVELOPE,
        [Description("Env Manual")]
        ENV_MANUAL,
        [Description("Auto")]
        AUTO,
        [Description("Tractor")]
        TRACTOR,
        [Description("Small Format")]
        SMALL_FORMAT,
        [Description("Large Format")]
        LARGE_FORMAT,
        [Description("Large Capacity")]
        LARGE_CAPACITY
    }
}
