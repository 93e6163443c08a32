/*
 * Groups the human resource enums: worker class, a label search column pair, a pay style and the
 * large search column list for human resource records. Most members carry a Description text or a
 * SearchSort attribute, both attached as metadata that other code can read by reflection; nothing
 * here reads them. HUMAN_RESOURCE_SEARCH_COLUMN pins every value with an explicit number. The
 * smaller enums take implicit values counted from 0 in declaration order, so moving or inserting a
 * member in those changes the stored integers of the members after it.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class HumanResourceEnums
    {
        /// <summary>
        /// 0=driver, 1=employee driver, 2=non exempt staff, 3=exempt staff 
        /// </summary>
        public enum EMPLOYEE_CLASS
        {
            /// <summary>
            /// Implicit numbering gives CONTRACTOR_DRIVER 0, EMPLOYEE_DRIVER 1, NON_EXEMPT_STAFF 2,
            /// EXEMPT_STAFF 3 and THIRD_PARTY_CONTRACTOR 4, and each Description string is the
            /// readable form of its value.
            /// </summary>
            [Description ("Contractor Driver")]
            CONTRACTOR_DRIVER,
            [Description("Employee Driver")]
            EMPLOYEE_DRIVER,
            [Description("Non Exempt Staff")]
            NON_EXEMPT_STAFF,
            [Description("Exempt Staff")]
            EXEMPT_STAFF,
            /// <summary>
            /// THIRD_PARTY_CONTRACTOR is 4 only because it follows EXEMPT_STAFF; a member inserted
            /// above it would shift it to 5 and change the meaning of any stored 4.
            /// </summary>
            [Description("Third Party Contractor")]
            THIRD_PARTY_CONTRACTOR,
            /// <summary>
            /// AGENT_CONTRACTOR is pinned at 999, so values 5 to 998 stay unused and new members
            /// added before it take 5, 6 and so on without colliding; casting such an integer to
            /// this enum still compiles but matches no named member.
            /// </summary>
            [Description("Agent Contractor")]
            AGENT_CONTRACTOR = 999
        }

        /// <summary>
        /// WORKER_ID is 0 and LABEL_ID is 1; unlike the main search column enum there is no ALL
        /// entry and no SearchSort attribute.
        /// </summary>
        public enum LABEL_SEARCH_COLUMN
        {
            WORKER_ID,
            LABEL_ID
        }

        /// <summary>
        /// RouteEnums has its own PAY_STYLE, and the two are told apart only by the containing
        /// class, so write HumanResourceEnums.PAY_STYLE where both are in reach. Values run from
        /// HOURLY_PLUS_MILEAGE 0 to LOADED_PER_MILE 4.
        /// </summary>
        public enum PAY_STYLE
        {
            [Description("Hourly Plus Mileage")]
            HOURLY_PLUS_MILEAGE,
            [Description("Hourly Plus Mileage Plus Bonus")]
            HOURLY_PLUS_MILEAGE_PLUS_BONUS,
            [Description("Commission Plus Per Mile")]
            COMMISSION_PLUS_PER_MILE,
            [Description("Commision Plus Per Order")]
            COMMISSION_PLUS_PER_ORDER,
            [Description("Loaded Per Mile")]
            LOADED_PER_MILE
        }

        /// <summary>
        /// Each explicit number from 0 to 106 is used once and in order, so a value stays fixed
        /// even if members are moved; a new column should take the next free number, 107. Each
        /// member either names a camelCase propertyName in SearchSort or sets isExcluded = true,
        /// except ALL, which carries neither.
        /// </summary>
        public enum HUMAN_RESOURCE_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL has value 0, the enum default, so an uninitialised field of this type reads as
            /// ALL.
            /// </summary>
            ALL = 0,
            /// <summary>
            /// propertyName mostly mirrors the member name in camelCase, for example LAST_NAME to
            /// lastName and HOURLY_RATE to hourlyRate; the members that differ are marked where
            /// they occur.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "id")]
            ID = 1,
            /// <summary>
            /// CLASS_ID sets isExcluded = true and gives no propertyName; the same form recurs for
            /// the address fields, STATUS, PAY_STYLE, GENDER, LAT, LON, NON_US_ADDRESS and
            /// ADDRESS2, thirteen members in all.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded=true)]
            CLASS_ID = 2,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "lastName")]
            LAST_NAME = 3,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "firstName")]
            FIRST_NAME = 4,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "nickname")]
            NICKNAME = 5,
            /// <summary>
            /// ADDRESS, CITY, STATE, ZIP and PLUS4 form a run of five consecutive excluded members,
            /// values 6 through 10.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded=true)]
            ADDRESS = 6,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            CITY = 7,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            STATE = 8,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ZIP = 9,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            PLUS4 = 10,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "phone")]
            PHONE = 11,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "pagerPhone")]
            PAGER_PHONE = 12,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "mobilePhone")]
            MOBILE_PHONE = 13,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "ssn")]
            SSN = 14,
            /// <summary>
            /// STATUS at 15 and PAY_STYLE at 16 are also excluded, sitting between the included SSN
            /// and HOURLY_RATE.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded=true)]
            STATUS = 15,
            /// <summary>
            /// This PAY_STYLE is a member of the search column enum, reached as
            /// HUMAN_RESOURCE_SEARCH_COLUMN.PAY_STYLE, and is a different symbol from the nested
            /// PAY_STYLE type above.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            PAY_STYLE = 16,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "hourlyRate")]
            HOURLY_RATE = 17,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "commissionPercent")]
            COMMISSION_PERCENT = 18,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "reimbursementPercent")]
            REIMBURSEMENT_PERCENT = 19,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "reimbursementPerMile")]
            REIMBURSEMENT_PER_MILE = 20,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "licenseClass")]
            LICENSE_CLASS = 21,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "licenseNumber")]
            LICENSE_NUMBER = 22,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "licenseExpiration")]
            LICENSE_EXPIRATION = 23,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "insuranceCompany")]
            INSURANCE_COMPANY = 24,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "insuranceAgent")]
            INSURANCE_AGENT = 25,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "insurancePhone")]
            INSURANCE_PHONE = 26,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "insuranceExpiration")]
            INSURANCE_EXPIRATION = 27,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "vehicleMake")]
            VEHICLE_MAKE = 28,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "vin")]
            VIN = 29,
            /// <summary>
            /// BIRTHDATE runs its words together in the member name but maps to birthDate, so the
            /// property string cannot be rebuilt mechanically from the member name.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "birthDate")]
            BIRTHDATE = 30,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "dmvDate")]
            DMV_DATE = 31,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "hireDate")]
            HIRE_DATE = 32,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "createdBy")]
            CREATED_BY = 33,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN = 34,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "updatedBy")]
            UPDATED_BY = 35,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN = 36,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "doingBusinessAs")]
            DOING_BUSINESS_AS = 37,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "taxId")]
            TAX_ID = 38,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "terminationDate")]
            TERMINATION_DATE = 39,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "terminationReason")]
            TERMINATION_REASON = 40,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "insurancePolicy")]
            INSURANCE_POLICY = 41,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "licenseState")]
            LICENSE_STATE = 42,
            /// <summary>
            /// USER_DATA1 to USER_DATA8 occupy 43 through 50 and map to userData1 to userData8.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData1")]
            USER_DATA1 = 43,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData2")]
            USER_DATA2 = 44,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData3")]
            USER_DATA3 = 45,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData4")]
            USER_DATA4 = 46,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData5")]
            USER_DATA5 = 47,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData6")]
            USER_DATA6 = 48,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData7")]
            USER_DATA7 = 49,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "userData8")]
            USER_DATA8 = 50,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "payChartId")]
            PAY_CHART_ID = 51,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "eligibleForRehire")]
            ELIGIBLE_FOR_REHIRE = 52,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "firstDayWorked")]
            FIRST_DAY_WORKED = 53,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "lastDayWorked")]
            LAST_DAY_WORKED = 54,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "lastReview")]
            LAST_REVIEW = 55,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "nextReview")]
            NEXT_REVIEW = 56,
            /// <summary>
            /// GENDER, value 57, is excluded.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            GENDER = 57,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "nationOfOrigin")]
            NATION_OF_ORIGIN = 58,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "branch")]
            BRANCH = 59,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "department")]
            DEPARTMENT = 60,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "jobTitle")]
            JOB_TITLE = 61,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "immigrationCard")]
            IMMIGRATION_CARD = 62,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "immigrationCardExpiration")]
            IMMIGRATION_CARD_EXPIRATION = 63,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "identificationBadge")]
            IDENTIFICATION_BADGE = 64,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "dotPhysicalExpiration")]
            DOT_PHYSICAL_EXPIRATION = 65,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "percentCommissionForRoutes")]
            PERCENT_COMMISSION_FOR_ROUTES = 66,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "mobilePhone2")]
            MOBILE_PHONE2 = 67,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "pagerPhone2")]
            PAGER_PHONE2 = 68,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "businessPhone")]
            BUSINESS_PHONE = 69,
            /// <summary>
            /// FAX_PHONE maps to fax, not faxPhone; the string is the name the attribute carries,
            /// not one derived from the member.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "fax")]
            FAX_PHONE = 70,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "email1")]
            EMAIL1 = 71,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "email2")]
            EMAIL2 = 72,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "itemPayChartId")]
            ITEM_PAY_CHART_ID = 73,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "surchargePayChartId")]
            SURCHARGE_PAY_CHART_ID = 74,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "agentId")]
            AGENT_ID = 75,
            /// <summary>
            /// APPROVED maps to isApproved, so its property string adds a word the member name
            /// lacks.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "isApproved")]
            APPROVED = 76,
            /// <summary>
            /// The CAN_VIEW members from 77 to 82, and again from 87 to 94, each map to the
            /// matching canView camelCase name.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewWorkOrderPrice")]
            CAN_VIEW_WORK_ORDER_PRICE = 77,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewDriverSplit")]
            CAN_VIEW_DRIVER_SPLIT = 78,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewOrderPercentage")]
            CAN_VIEW_ORDER_PERCENTAGE = 79,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewAddresses")]
            CAN_VIEW_ADDRESSES = 80,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewNames")]
            CAN_VIEW_NAMES = 81,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewBaseAmount")]
            CAN_VIEW_BASE_AMOUNT = 82,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "businessUnitId")]
            BUSINESS_UNIT_ID = 83,
            /// <summary>
            /// LAT, LON and NON_US_ADDRESS, values 84 to 86, are excluded and split the two
            /// CAN_VIEW runs.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            LAT = 84,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            LON = 85,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            NON_US_ADDRESS = 86,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewTotals")]
            CAN_VIEW_TOTALS = 87,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewItems")]
            CAN_VIEW_ITEMS = 88,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewPieces")]
            CAN_VIEW_PIECES = 89,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewWeight")]
            CAN_VIEW_WEIGHT = 90,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewOrderType")]
            CAN_VIEW_ORDER_TYPE = 91,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewGroup")]
            CAN_VIEW_GROUP = 92,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewReference")]
            CAN_VIEW_REFERENCE = 93,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "canViewZip")]
            CAN_VIEW_ZIP = 94,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "notes")]
            NOTES = 95,
            /// <summary>
            /// ADDRESS2 at 96 is excluded like ADDRESS, though it sits far from the other address
            /// members because the numbers follow declaration order.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ADDRESS2 = 96,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "settlementEmailMessageFormatId")]
            SETTLEMENT_EMAIL_MESSAGE_FORMAT_ID = 97,
            /// <summary>
            /// The nine CRITICAL_DATE_ENFORCEMENT members, 98 to 106, each map to a camelCase name
            /// ending in CriticalDateEnforcement.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "licenseCriticalDateEnforcement")]
            LICENSE_CRITICAL_DATE_ENFORCEMENT = 98,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "insuranceCriticalDateEnforcement")]
            INSURANCE_CRITICAL_DATE_ENFORCEMENT = 99,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "immigrationCriticalDateEnforcement")]
            IMMIGRATION_CRITICAL_DATE_ENFORCEMENT = 100,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "hireCriticalDateEnforcement")]
            HIRE_CRITICAL_DATE_ENFORCEMENT = 101,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "dotPhysicalCriticalDateEnforcement")]
            DOT_PHYSICAL_CRITICAL_DATE_ENFORCEMENT = 102,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "dmvCriticalDateEnforcement")]
            DMV_CRITICAL_DATE_ENFORCEMENT = 103,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "lastReviewCriticalDateEnforcement")]
            LAST_REVIEW_CRITICAL_DATE_ENFORCEMENT = 104,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "nextReviewCriticalDateEnforcement")]
            NEXT_REVIEW_CRITICAL_DATE_ENFORCEMENT = 105,
            /// <summary>
            /// LAST_DAY_WORKED_CRITICAL_DATE_ENFORCEMENT is the highest value, 106; the trailing
            /// comma after it is legal C#, so a new member can be appended below without editing
            /// this line.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "lastDayWorkedCriticalDateEnforcement")]
            LAST_DAY_WORKED_CRITICAL_DATE_ENFORCEMENT = 106,
        }
    }
}
