namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Column names of the settlement stored procedures' results (SettlementService)
    /// </summary>
    internal static class ColumnNames
    {
        /// <summary>
        /// Each value must equal the column name the settlement procedures return. Renaming a
        /// constant is harmless, but changing its string breaks every lookup that uses it.
        /// </summary>
        public const string Amount = "Amount";
        public const string BaseAmount = "BaseAmount";
        public const string BatchID = "BatchID";
        public const string BeginDate = "BeginDate";
        public const string CustomerBillingGroup = "CustomerBillingGroup";
        public const string DeductionDate = "DeductionDate";
        public const string DeductionID = "DeductionID";
        public const string Description = "Description";
        public const string DisplayID = "DisplayID";
        public const string DriverCommission = "DriverCommission";
        public const string DriverID = "DriverID";
        public const string DriverPercent = "DriverPercent";
        public const string DriverSplit = "DriverSplit";
        public const string DueTimeTo = "DueTimeTo";
        public const string EndDate = "EndDate";
        public const string FirstName = "FirstName";
        public const string IsAgent = "IsAgent";
        public const string IsPercent = "IsPercent";
        public const string ItemPayAmount = "ItemPayAmount";
        public const string LastName = "LastName";
        public const string Maximum = "Maximum";
        public const string Minimum = "Minimum";
        public const string NumOfStops = "NumOfStops";
        public const string OrderTypeSplit = "OrderTypeSplit";
        public const string ParentID = "ParentID";
        public const string Pieces = "Pieces";
        /// <summary>
        /// Values are listed alphabetically by constant name; keep that order when adding columns
        /// so duplicates are easy to spot.
        /// </summary>
        public const string PKID = "PKID";
        public const string Price = "Price";
        public const string Reference1 = "Reference1";
        public const string RouteFlag = "RouteFlag";
        public const string SalesTotal = "SalesTotal";
        public const string ScheduleID = "ScheduleID";
        public const string SettlementGross = "SettlementGross";
        public const string SettlementID = "SettlementID";
        public const string SettlementNumber = "SettlementNumber";
        public const string StartDate = "StartDate";
        public const string SurchargeSettlement = "SurchargeSettlement";
        public const string Weight = "Weight";
        public const string WorkerID = "WorkerID";
    }
}
