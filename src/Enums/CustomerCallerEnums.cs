/*
 * Lists the columns of a customer caller search, numbered by position from ALL 0 through
 * CONTACT_TITLE 29. Each member except ALL carries a SearchSort attribute, written with its full
 * namespace because the file imports none. Sixteen members name a model property through
 * propertyName, and thirteen set isExcluded instead.
 */
namespace LordeVan.MiddleTier.Enums
{
    public static class CustomerCallerEnums
    {
        public enum CUSTOMER_CALLER_SEARCH_COLUMN
        {
            /// <summary>
            /// The only member with no SearchSort attribute at all.
            /// </summary>
            ALL,
            /// <summary>
            /// Value 1; marked excluded and given no property name, unlike the ID members of the
            /// zone and time window enums.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ID,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "custId")]
            CUST_ID,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "caller")]
            CALLER,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "createdBy")]
            CREATED_BY,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "updatedBy")]
            UPDATED_BY,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN,
            /// <summary>
            /// Property names do not always echo the member name: EMAIL_ADDRESS maps to "email" and
            /// GENERAL_COMMENTS to "comments".
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "email")]
            EMAIL_ADDRESS,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "billingGroup")]
            BILLING_GROUP,
            /// <summary>
            /// This member and the eleven after it, up to NON_US_ADDRESS at value 21, are all
            /// marked excluded and name no property.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ADDRESS,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ADDRESS2,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            CITY,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            STATE,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ZIP,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            PLUS4,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            VALIDATED,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            ORIGIN_COMMENTS,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            DEST_COMMENTS,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            LAT,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            LON,
            [LordeVan.MiddleTier.Utilities.SearchSort(isExcluded = true)]
            NON_US_ADDRESS,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "comments")]
            GENERAL_COMMENTS,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "phone")]
            PHONE,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "fax")]
            FAX,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "overrideEmail")]
            OVERRIDE_EMAIL_ADDRESS,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "overrideBillingGroup")]
            OVERRIDE_BILLING_GROUP,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "overrideAddress")]
            OVERRIDE_ADDRESS,
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "companyName")]
            COMPANY_NAME,
            /// <summary>
            /// The trailing comma after the last member is legal C# and adds no value; inserting
            /// any member above this one shifts its number from 29.
            /// </summary>
            [LordeVan.MiddleTier.Utilities.SearchSort(propertyName = "contactTitle")]
            CONTACT_TITLE,
        }
    }
}
