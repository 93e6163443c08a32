using LordeVan.MiddleTier.Utilities;
using System.ComponentModel;

/// <summary>
/// Groups the enums used for contract stops: search columns, label search columns and alert
/// enforcement.
/// </summary>
public class ContractStopEnums
{
    /// <summary>
    /// The search column
    /// </summary>
    public enum CONTRACT_STOP_SEARCH_COLUMN
    {
        /// <summary>
        /// Values are implicit: ALL is 0 and each later member is one more. Inserting or reordering
        /// members changes the number of every member after it. ALL alone carries no SearchSort
        /// attribute.
        /// </summary>
        ALL,
        [SearchSort(propertyName = "id")]
        ID,
        [SearchSort(propertyName = "contractId")]
        CONTRACT_ID,
        [SearchSort(propertyName = "custId")]
        CUST_ID,
        [SearchSort(propertyName = "billingGroup")]
        BILLING_GROUP,
        [SearchSort(propertyName = "routeId")]
        ROUTE_ID,
        [SearchSort(propertyName = "groupId")]
        GROUP_ID,
        [SearchSort(propertyName = "sequence")]
        SEQUENCE,
        [SearchSort(propertyName = "isActive")]
        IS_ACTIVE,
        [SearchSort(propertyName = "overrideCommission")]
        OVERRIDE_COMMISSION,
        /// <summary>
        /// Excluded members carry isExcluded instead of a propertyName. The same holds for the
        /// address, coordinate and location-scan members below.
        /// </summary>
        [SearchSort(isExcluded = true)]
        NAME,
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
        VALIDATED,
        [SearchSort(isExcluded = true)]
        PHONE,
        [SearchSort(isExcluded = true)]
        ATTN,
        [SearchSort(propertyName = "longRemarks")]
        LONG_REMARKS,
        [SearchSort(propertyName = "shortRemarks")]
        SHORT_REMARKS,
        [SearchSort(propertyName = "stopType")]
        STOP_TYPE,
        [SearchSort(propertyName = "pieces")]
        PIECES,
        [SearchSort(propertyName = "weight")]
        WEIGHT,
        [SearchSort(propertyName = "parcelType")]
        PARCEL_TYPE,
        [SearchSort(propertyName = "reference1")]
        REFERENCE1,
        [SearchSort(propertyName = "reference2")]
        REFERENCE2,
        [SearchSort(propertyName = "ratePerOccurrence")]
        RATE_PER_OCCURRENCE,
        [SearchSort(propertyName = "settlementPerOccurrence")]
        SETTLEMENT_PER_OCCURRENCE,
        [SearchSort(propertyName = "vehicleType")]
        VEHICLE_TYPE,
        [SearchSort(propertyName = "notes")]
        NOTES,
        [SearchSort(propertyName = "stopTimeMin")]
        STOP_TIME_MIN,
        [SearchSort(propertyName ="stopTimeMax")]
        STOP_TIME_MAX,
        [SearchSort(propertyName="stopTimePreferred")]
        STOP_TIME_PREFERRED,
        [SearchSort(propertyName ="createdBy")]
        CREATED_BY,
        [SearchSort(propertyName ="createdWhen")]
        CREATED_WHEN,
        [SearchSort(propertyName = "updatedBy")]
        UPDATED_BY,
        [SearchSort(propertyName = "updatedWhen")]
        UPDATED_WHEN,
        [SearchSort(propertyName ="childOf")]
        CHILD_OF,
        [SearchSort(propertyName ="description")]
        DESCRIPTION,
        [SearchSort(propertyName ="rateMultiplier")]
        RATE_MULTIPLIER,
        [SearchSort(propertyName ="depot")]
        DEPOT,
        [SearchSort(isExcluded=true)]
        LAT,
        [SearchSort(isExcluded=true)]
        LON,
        [SearchSort(propertyName ="routeSurchargeAdjustment")]
        ROUTE_SURCHARGE_ADJUSTMENT,
        [SearchSort(propertyName ="parentStopId")]
        PARENT_STOP_ID,
        [SearchSort(propertyName ="postActive")]
        POST_ACTIVE,
        [SearchSort(propertyName ="userField1")]
        USER_FIELD1,
        [SearchSort(propertyName ="userField2")]
        USER_FIELD2,
        [SearchSort(propertyName ="userField3")]
        USER_FIELD3,
        [SearchSort(propertyName ="userField4")]
        USER_FIELD4,
        [SearchSort(propertyName ="userField5")]
        USER_FIELD5,
        [SearchSort(propertyName ="userField6")]
        USER_FIELD6,
        [SearchSort(propertyName ="emailPod")]
        EMAIL_POD,
        [SearchSort(propertyName ="eta")]
        ETA,
        [SearchSort(propertyName ="minOffset")]
        MIN_OFFSET,
        [SearchSort(propertyName ="maxOffset")]
        MAX_OFFSET,
        [SearchSort(propertyName ="preferredOffset")]
        PREFERRED_OFFSET,
        /// <summary>
        /// Member names and property names differ here: LOAD_STOP maps to "isLoadStop". Renaming a
        /// member does not change its mapped property; the attribute does.
        /// </summary>
        [SearchSort(propertyName ="isLoadStop")]
        LOAD_STOP,
        [SearchSort(propertyName ="isGlobalLoadStop")]
        GLOBAL_LOAD_STOP,
        [SearchSort(propertyName ="xMobileSecondaryLookup")]
        X_MOBILE_SECONDARY_LOOKUP,
        [SearchSort(propertyName ="customerRouteId")]
        CUSTOMER_ROUTE_ID,
        [SearchSort(propertyName="customerStopId")]
        CUSTOMER_STOP_ID,
        [SearchSort(propertyName="customerAccountId")]
        CUSTOMER_ACCOUNT_ID,
        [SearchSort(propertyName ="isParent")]
        IS_PARENT,
        [SearchSort(propertyName ="parentStop")]
        PARENT_STOP,
        /// <summary>
        /// RETURN_STOP maps to "isReturnStop" and GLOBAL_RETURN_STOP to "isGlobalReturnStop", not
        /// to names built from the members.
        /// </summary>
        [SearchSort(propertyName ="isReturnStop")]
        RETURN_STOP,
        [SearchSort(propertyName ="isGlobalReturnStop")]
        GLOBAL_RETURN_STOP,
        [SearchSort(isExcluded = true)]
        ADDRESS2,
        [SearchSort(propertyName="immediateScanEvent")]
        IMMEDIATE_SCAN_EVENT,
        [SearchSort(propertyName = "defaultBol")]
        DEFAULT_BOL,
        [SearchSort(propertyName = "defaultBolIncludeDate")]
        DEFAULT_BOL_INCLUDE_DATE,
        [SearchSort(propertyName = "overrideMinMaxReady")]
        OVERRIDE_MIN_MAX_READY,
        [SearchSort(isExcluded = true)]
        FORCE_LOCATION_SCAN
    }
    /// <summary>
    /// List of valid search columns for labels
    /// </summary>
    public enum LABEL_SEARCH_COLUMN
    {
        /// <summary>
        /// Unlike CONTRACT_STOP_SEARCH_COLUMN, this enum has no ALL member and no SearchSort
        /// attributes, so CONTRACT_STOP_ID is 0.
        /// </summary>
        CONTRACT_STOP_ID,
        LABEL_ID
    }

    /// <summary>
    /// The Description text is the display form, with "Inet User" spaced unlike its member name.
    /// </summary>
    public enum CONTRACT_ALERT_ENFORCEMENT
    {
        [Description("Global")]
        GLOBAL,
        [Description("Inet User")]
        INET_USER
    }
    
}
