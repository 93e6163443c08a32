using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.HumanResourceEnums;
using static LordeVan.MiddleTier.Enums.TopLevelEnums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Human resource (table name tblWorker) contains all information pertaining to workers
    /// </summary>
    public class HumanResource: UserBase
    {
        #region Class Generated Properties

        #endregion

        #region Table Generated Properties

        /// <summary>
        /// Sets or returns the Worker ID. No properties specified.
        /// </summary>
        [Metadata(columnName = "WorkerID", tableName = "tblWorker")]
        [Required]
        [Range(0 /* imposed minimum */, int.MaxValue /* limit of column size */)]
        public int id { get; set; }

        /// <summary>
        /// Sets or returns the Class ID. 
        /// </summary>
        [Metadata(columnName = "ClassID", fkTableName = "tblWorkerClasses", fkColumnName="ClassID", enumType=typeof(EMPLOYEE_CLASS))]
        public EMPLOYEE_CLASS? classId { get; set; }

        /// <summary>
        /// Sets or returns the Last Name. Maximum Length: 50. No properties specified. Required.
        /// </summary>
        [Metadata(columnName = "LastName")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string lastName { get; set; }

        /// <summary>
        /// Sets or returns the First Name. Maximum Length: 50. No properties specified. Required.
        /// </summary>
        [Metadata(columnName = "FirstName")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string firstName { get; set; }

        /// <summary>
        /// Sets or returns the Nickname. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "Nickname")]
        [StringLength(50)]
        public string nickname { get; set; }

        /// <summary>
        /// Sets or returns the Phone. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "Phone")]
        [StringLength(50)]
        public string phone { get; set; }

        /// <summary>
        /// Sets or returns the Pager Phone. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "PagerPhone")]
        [StringLength(50)]
        public string pagerPhone { get; set; }

        /// <summary>
        /// Sets or returns the Mobile Phone. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "MobilePhone")]
        [StringLength(50)]
        public string mobilePhone { get; set; }

        /// <summary>
        /// Sets or returns the SSN. No properties specified.
        /// </summary>
        [Metadata(columnName = "SSN")]
        [Range(0 /* imposed minimum */, 999999999 /* imposed maximum */)]
        public int? ssn { get; set; }

        /// <summary>
        /// Sets or returns the Status.  No properties specified.
        /// </summary>
        [Metadata(columnName = "Status", enumType = typeof(LordeVan.MiddleTier.Enums.DriverEnums.STATUS))]
        
        public LordeVan.MiddleTier.Enums.DriverEnums.STATUS? status { get; set; }

        /// <summary>
        /// Sets or returns the Pay Style.  No properties specified.
        /// </summary>
        [Metadata(columnName = "PayStyle", enumType = typeof(PAY_STYLE))]
        
        public LordeVan.MiddleTier.Enums.HumanResourceEnums.PAY_STYLE? payStyle { get; set; }

        /// <summary>
        /// Sets or returns the Hourly Rate. 
        /// </summary>
        [Metadata(columnName = "HourlyRate")]
        public decimal? hourlyRate { get; set; }

        /// <summary>
        /// Sets or returns the Commission Percent. 
        /// </summary>
        [Metadata(columnName = "CommissionPercent")]
        public decimal? commissionPercent { get; set; }

        /// <summary>
        /// Sets or returns the Reimbursement Percent. 
        /// </summary>
        [Metadata(columnName = "ReimPercent")]
        public decimal? reimbursementPercent { get; set; }

        /// <summary>
        /// Sets or returns the Reimbursement Per Mile. 
        /// </summary>
        [Metadata(columnName = "ReimPerMile")]
        public decimal? reimbursementPerMile { get; set; }

        /// <summary>
        /// Sets or returns the License Class. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "LicenseClass")]
        [StringLength(50)]
        public string licenseClass { get; set; }

        /// <summary>
        /// Sets or returns the License Number. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "LicenseNumber")]
        [StringLength(50)]
        public string licenseNumber { get; set; }

        /// <summary>
        /// Sets or returns the License Expiration. 
        /// </summary>
        [Metadata(columnName = "LicenseExpires")]
        public DateTime? licenseExpiration { get; set; }

        /// <summary>
        /// Sets or returns the Insurance Company. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "InsCompany")]
        [StringLength(50)]
        public string insuranceCompany { get; set; }

        /// <summary>
        /// Sets or returns the Insurance Agent. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "InsAgent")]
        [StringLength(50)]
        public string insuranceAgent { get; set; }

        /// <summary>
        /// Sets or returns the Insurance Phone. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "InsPhone")]
        [StringLength(50)]
        public string insurancePhone { get; set; }

        /// <summary>
        /// Sets or returns the Insurance Expiration. 
        /// </summary>
        [Metadata(columnName = "InsExpires")]
        public DateTime? insuranceExpiration { get; set; }

        /// <summary>
        /// Sets or returns the Vehicle Make. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "VehMake")]
        [StringLength(50)]
        public string vehicleMake { get; set; }

        /// <summary>
        /// Sets or returns the VIN. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "VIN")]
        [StringLength(50)]
        public string vin { get; set; }

        /// <summary>
        /// Sets or returns the Birthdate. 
        /// </summary>
        [Metadata(columnName = "Birthdate")]
        public DateTime? birthDate { get; set; }

        /// <summary>
        /// Sets or returns the DMV Date. 
        /// </summary>
        [Metadata(columnName = "DMVDate")]
        public DateTime? dmvDate { get; set; }

        /// <summary>
        /// Sets or returns the Hire Date. 
        /// </summary>
        [Metadata(columnName = "HireDate")]
        public DateTime? hireDate { get; set; }

        /// <summary>
        /// Sets or returns the Created By. Maximum Length: 50. No properties specified.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>
        /// Sets or returns the Created When. 
        /// </summary>
        public DateTime? createdWhen { get; set; }

        /// <summary>
        /// Sets or returns the Updated By. Maximum Length: 50. No properties specified.
        /// </summary>
        [StringLength(50)]
        public string updatedBy { get; set; }

        /// <summary>
        /// Sets or returns the Updated When. 
        /// </summary>
        public DateTime? updatedWhen { get; set; }

        /// <summary>
        /// Sets or returns the Dba. Maximum Length: 50. No properties specified. Required.
        /// </summary>
        [Metadata(columnName = "Dba")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(50)]
        public string doingBusinessAs { get; set; }

        /// <summary>
        /// Sets or returns the Tax ID. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "TaxID")]
        [StringLength(50)]
        public string taxId { get; set; }

        /// <summary>
        /// Sets or returns the Termination Date. 
        /// </summary>
        [Metadata(columnName = "TerminationDate")]
        public DateTime? terminationDate { get; set; }

        /// <summary>
        /// Sets or returns the Termination Reason. Maximum Length: 500. No properties specified.
        /// </summary>
        [Metadata(columnName = "TerminationReason")]
        [StringLength(500)]
        public string terminationReason { get; set; }

        /// <summary>
        /// Sets or returns the Insurance Policy. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "InsPolicy")]
        [StringLength(50)]
        public string insurancePolicy { get; set; }

        /// <summary>
        /// Sets or returns the License State. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "LicenseState")]
        [StringLength(50)]
        public string licenseState { get; set; }

        /// <summary>
        /// Sets or returns the User Data 1. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData1")]
        [StringLength(150)]
        public string userData1 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 2. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData2")]
        [StringLength(150)]
        public string userData2 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 3. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData3")]
        [StringLength(150)]
        public string userData3 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 4. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData4")]
        [StringLength(150)]
        public string userData4 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 5. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData5")]
        [StringLength(150)]
        public string userData5 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 6. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData6")]
        [StringLength(150)]
        public string userData6 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 7. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData7")]
        [StringLength(150)]
        public string userData7 { get; set; }

        /// <summary>
        /// Sets or returns the User Data 8. Maximum Length: 150. No properties specified.
        /// </summary>
        [Metadata(columnName = "UserData8")]
        [StringLength(150)]
        public string userData8 { get; set; }

        /// <summary>
        /// Sets or returns the Pay Chart. 
        /// </summary>
        [Metadata(columnName = "PayChart")]
        public int? payChartId { get; set; }

        /// <summary>
        /// Sets or returns the Eligible For Rehire. 
        /// </summary>
        [Metadata(columnName = "EligibleForRehire")]
        public bool? eligibleForRehire { get; set; }

        /// <summary>
        /// Sets or returns the First Day Worked. 
        /// </summary>
        [Metadata(columnName = "FirstDayWorked")]
        public DateTime? firstDayWorked { get; set; }

        /// <summary>
        /// Sets or returns the Last Day Worked. 
        /// </summary>
        [Metadata(columnName = "LastDayWorked")]
        public DateTime? lastDayWorked { get; set; }

        /// <summary>
        /// Sets or returns the Last Review. 
        /// </summary>
        [Metadata(columnName = "LastReview")]
        public DateTime? lastReview { get; set; }

        /// <summary>
        /// Sets or returns the Next Review. 
        /// </summary>
        [Metadata(columnName = "NextReview")]
        public DateTime? nextReview { get; set; }

        /// <summary>
        /// Sets or returns the Gender. 
        /// </summary>
        [Metadata(columnName = "empGender", enumType = typeof(GENDER))]
        public GENDER? gender { get; set; }

        /// <summary>
        /// Sets or returns the Nation Of Origin. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "empNationalOrigin")]
        [StringLength(50)]
        public string nationOfOrigin { get; set; }
        /// <summary>
        /// Sets or returns the Branch. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "Branch")]
        [StringLength(50)]
        public string branch { get; set; }

        /// <summary>
        /// Sets or returns the Department. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "Department")]
        [StringLength(50)]
        public string department { get; set; }

        /// <summary>
        /// Sets or returns the Job Title. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "JobTitle")]
        [StringLength(50)]
        public string jobTitle { get; set; }

        /// <summary>
        /// Sets or returns the Immigration Card. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "ImmigrationCard")]
        [StringLength(50)]
        public string immigrationCard { get; set; }

        /// <summary>
        /// Sets or returns the Immigration Card Expires. 
        /// </summary>
        [Metadata(columnName = "ImmigrationCardExpires")]
        public DateTime? immigrationCardExpiration { get; set; }

        /// <summary>
        /// Sets or returns the Identification Badge. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "IdentificationBadge")]
        [StringLength(50)]
        public string identificationBadge { get; set; }

        /// <summary>
        /// Sets or returns the DOT Physical Expires. 
        /// </summary>
        [Metadata(columnName = "DOTPhysicalExpires")]
        public DateTime? dotPhysicalExpiration { get; set; }

        /// <summary>
        /// Sets or returns the Commission Percent Route. 
        /// </summary>
        [Metadata(columnName = "CommissionPercentRoute")]
        public decimal? percentCommissionForRoutes { get; set; }

        /// <summary>
        /// Sets or returns the Mobile Phone 2. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "MobilePhone2")]
        [StringLength(50)]
        public string mobilePhone2 { get; set; }

        /// <summary>
        /// Sets or returns the Pager Phone 2. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "PagerPhone2")]
        [StringLength(50)]
        public string pagerPhone2 { get; set; }

        /// <summary>
        /// Sets or returns the Business Phone. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "BusinessPhone")]
        [StringLength(50)]
        public string businessPhone { get; set; }

        /// <summary>
        /// Sets or returns the Fax. Maximum Length: 50. No properties specified.
        /// </summary>
        [Metadata(columnName = "FaxPhone")]
        [StringLength(50)]
        public string fax { get; set; }

        /// <summary>
        /// Sets or returns the Email 1. 
        /// </summary>
        [Metadata(columnName = "Email1")]
        [Email]
        public string email1 { get; set; }

        /// <summary>
        /// Sets or returns the Email 2. 
        /// </summary>
        [Metadata(columnName = "Email2")]
        [Email]
        public string email2 { get; set; }

        /// <summary>
        /// Sets or returns the Photo. 
        /// </summary>
        [Metadata(isExcluded = true)]
        public byte[] photo { get; set; }

        /// <summary>
        /// Sets or returns the Item Pay Chart ID. 
        /// </summary>
        [Metadata(columnName = "ItemPayChart")]
        public int? itemPayChartId { get; set; }

        /// <summary>
        /// Sets or returns the Surchage Pay Chart ID. 
        /// </summary>
        [Metadata(columnName = "SurchargePayChart")]
        public int? surchargePayChartId { get; set; }

        /// <summary>
        /// Sets or returns the Agent ID.  No properties specified.
        /// </summary>
        [Metadata(columnName = "AgentID", fkTableName = "tblAgent", fkColumnName = "AgentId")]
        public int? agentId { get; set; }

        /// <summary>
        /// Sets or returns the password. Maximum Length: 500, minimum length: 5. No properties specified.
        /// </summary>
        [StringLength(500,
            MinimumLength = 5)]
        public string password { get; set; }

        /// <summary>
        /// Sets or returns the hashed password. Maximum Length: 200. No properties specified.
        /// </summary>
        [Metadata(isExcluded = true)]
        [StringLength(200)]
        public string hashedPassword { get; set; }

        /// <summary>
        /// Sets or returns the Is Approved. 
        /// </summary>
        [Metadata(columnName = "Approved")]
        public bool? isApproved { get; set; }

        /// <summary>
        /// Sets or returns the Can view work order price. 
        /// </summary>
        [Metadata(columnName = "ShowPrice")]
        public bool? canViewWorkOrderPrice { get; set; }

        /// <summary>
        /// Sets or returns the Can view driver split. 
        /// </summary>
        [Metadata(columnName = "ShowDriverSplit")]
        public bool? canViewDriverSplit { get; set; }

        /// <summary>
        /// Sets or returns the Can view order percentage. 
        /// </summary>
        [Metadata(columnName = "ShowPercentOrder")]
        public bool? canViewOrderPercentage { get; set; }

        /// <summary>
        /// Sets or returns the Can view addresses. 
        /// </summary>
        [Metadata(columnName = "ShowAddresses")]
        public bool? canViewAddresses { get; set; }

        /// <summary>
        /// Sets or returns the Can view names. 
        /// </summary>
        [Metadata(columnName = "ShowNames")]
        public bool? canViewNames { get; set; }

        /// <summary>
        /// Sets or returns the Can view Base Amount. 
        /// </summary>
        [Metadata(columnName = "ShowBaseAmount")]
        public bool? canViewBaseAmount { get; set; }

        /// <summary>
        /// Sets or returns the Business Unit ID.
        /// </summary>
        [Metadata(columnName = "BusinessUnitID", fkTableName = "tblBusinessUnits", fkColumnName = "BusinessUnitID")]
        [Required]
        public int businessUnitId { get; set; }

        /// <summary>
        /// Sets or returns the Can view totals. 
        /// </summary>
        [Metadata(columnName = "ShowTotals")]
        [Required]
        public bool canViewTotals { get; set; }

        /// <summary>
        /// Sets or returns the Can view items.
        /// </summary>
        [Metadata(columnName = "HideItems")]
        [Required]
        public bool canViewItems { get; set; }

        /// <summary>
        /// Sets or returns the Can view pieces. 
        /// </summary>
        [Metadata(columnName = "ShowPieces")]
        [Required]
        public bool canViewPieces { get; set; }

        /// <summary>
        /// Sets or returns the Can view weight. 
        /// </summary>
        [Metadata(columnName = "ShowWeight")]
        [Required]
        public bool canViewWeight { get; set; }

        /// <summary>
        /// Sets or returns the Can view order type. 
        /// </summary>
        [Metadata(columnName = "ShowOrderType")]
        [Required]
        public bool canViewOrderType { get; set; }

        /// <summary>
        /// Sets or returns the Can view group. 
        /// </summary>
        [Metadata(columnName = "ShowGroup")]
        [Required]
        public bool canViewGroup { get; set; }

        /// <summary>
        /// Sets or returns the Can view reference. 
        /// </summary>
        [Metadata(columnName = "ShowReference")]
        [Required]
        public bool canViewReference { get; set; }

        /// <summary>
        /// Sets or returns the Can view zip. 
        /// </summary>
        [Metadata(columnName = "ShowZip")]
        [Required]
        public bool canViewZip { get; set; }

        /// <summary>
        /// Sets or returns the Notes. Maximum Length: 2147483647. No properties specified.
        /// </summary>
        [Metadata(columnName = "Notes")]
        [StringLength(Int32.MaxValue)]
        public string notes { get; set; }

        /// <summary>
        /// Sets or returns the Settlement Email Message Format. 
        /// </summary>
        [Metadata(columnName = "SettlementEmailMessageFormat", fkTableName = "tblMessageFormats", fkColumnName = "MessageFormatID")]
        public int? settlementEmailMessageFormatId { get; set; }

        /// <summary>
        /// Sets or returns the Last Login Attempt. 
        /// </summary>
        [Metadata(columnName = "LastLoginAttempt")]
        public DateTime? lastLoginAttempt { get; set; }

        /// <summary>
        /// Sets or returns the License Expires Critical Date 
        /// </summary>
        [Metadata(columnName = "LicenseExpiresCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL licenseCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the Insurance Expires Critical Date 
        /// </summary>
        [Metadata(columnName = "InsExpiresCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL insuranceCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the Immigration Card Expires Critical Date 
        /// </summary>
        [Metadata(columnName = "ImmigrationCardExpiresCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL immigrationCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the Hire Date Critical Date 
        /// </summary>
        [Metadata(columnName = "HireDateCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL hireCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the DOT Physical Expires Critical Date 
        /// </summary>
        [Metadata(columnName = "DOTPhysicalExpiresCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL dotPhysicalCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the DMV Date Critical Date 
        /// </summary>
        [Metadata(columnName = "DMVDateCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))] 
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL dmvCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the Last Review Critical Date 
        /// </summary>
        [Metadata(columnName = "LastReviewCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL lastReviewCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the Next Review Critical Date 
        /// </summary>
        [Metadata(columnName = "NextReviewCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL nextReviewCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the Last Day Worked Critical Date 
        /// </summary>
        [Metadata(columnName = "LastDayWorkedCritDate", enumType = typeof(CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Required]
        public CRITICAL_DATE_ENFORCEMENT_LEVEL lastDayWorkedCriticalDateEnforcement { get; set; }

        /// <summary>
        /// Sets or returns the rowVersion (rowVersion). 
        /// </summary>
        public Byte[] rowVersion { get; set; }


        /// <summary>
        /// Sets or returns the Address
        /// </summary>
        [Metadata(isExcluded = true)]
        public Address address { get; set; } = new Address();

        /// <summary>
        /// Sets or returns the label GUIDs linked to the worker. Like the other isExcluded
        /// properties it has no columnName. It starts as an empty list, so a new instance can be
        /// appended to directly, though a caller may still set it to null.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<Guid> labelGuids { get; set; } = new List<Guid>();

        /// <summary>
        /// Sets or returns the IDs of custom HR dates for the worker. It starts empty and carries
        /// no column mapping.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<int> customHrDateIds { get; set; } = new List<int>();

        /// <summary>
        /// Sets or returns the IDs of settlement deductions for the worker. It starts empty and
        /// carries no column mapping.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<int> settlementDeductionsIds { get; set; } = new List<int>();

        /// <summary>
        /// First item in tuple the percentage, second is the recurring order id
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<Tuple<decimal, int>> recurringOrderIds { get; set; } = new List<Tuple<decimal, int>>();

        /// <summary>
        /// Sets or returns the IDs of routes assigned to the worker. Route IDs are held as strings,
        /// not ints.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<string> assignedRouteIds { get; set; } = new List<string>();

        /// <summary>
        /// The attachment ids assigned to worker
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<int> attachmentIds { get; set; } = new List<int>();

        /// <summary>
        /// The tasks ids assigned to worker
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<int> taskIds { get; set; } = new List<int>();

        /// <summary>
        /// Leaves every property at its default apart from address and the lists, which get
        /// initializers. So id and businessUnitId start at 0, the Required bool flags at false, and
        /// the critical date enforcement levels at the enum's zero value. [Required] only rejects
        /// null (and empty strings unless allowed), so these non-nullable defaults still pass
        /// validation, and an id of 0 also satisfies its Range.
        /// </summary>
        public HumanResource()
        {
                
        }
        #endregion
    }
}
