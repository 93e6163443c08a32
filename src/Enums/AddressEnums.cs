/*
 * Groups the address-related enumerations as nested types of one container class, so callers write
 * names such as AddressEnums.ADDRESS_TYPE.ORIGIN. Several members carry Description attributes
 * from System.ComponentModel, whose text can differ from the member name, for example "Zip Lat Lon
 * Validated". Where numbers are explicit they are what an int cast yields, so renumbering a member
 * changes every stored or compared integer.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    /// <summary>
    /// enum for containing
    /// address enums
    /// </summary>
    public class AddressEnums
    {
        /// <summary>
        /// search enums to build
        /// the search querytuple
        /// </summary>
        public enum ADDRESS_SEARCH_COLUMN
        {
            /// <summary>
            /// Zero is the default of any enum, so an unset column selector reads as ALL.
            /// </summary>
            ALL = 0,
            ID = 1,
            NAME = 2,
            ADDRESS = 3,
            CITY = 4,
            STATE = 5,
            ZIP = 6,
            PLUS4 = 7,
            VALIDATED = 8,
            USER_ID = 9,
            ORIGIN_COMMENTS = 10,
            DEST_COMMENTS = 11,
            LAT = 12,
            LON = 13,
            PHONE = 14,
            LOOKUP_BARCODE = 15,
            LOCATION_BARCODE = 16,
            ADDRESS_BOOK_GROUP = 17,
            NON_US_ADDRESS = 18,
            ADDRESS2 = 19,
            MODIFIABLE=20
        }

        /// <summary>
        /// No explicit numbers, so values follow declaration order from 0; ADDRESS_2 here is 4
        /// while ADDRESS2 in the column enum is 19, and inserting a member shifts every later
        /// value.
        /// </summary>
        public enum ADDRESS_SEARCH_TYPE
        {
            ALL,
            ID,
            NAME,
            ADDRESS,
            ADDRESS_2,
            CITY,
            STATE,
            ZIP,
            PLUS_4,
            PHONE,
            ORIGIN_COMMENTS,
            DESTINATION_COMMENTS,
            SPLIT_POINT,
            VALIDATED,
            LAST_USED,
            CREATED_BY,
            CREATED_WHEN,
            UPDATED_BY,
            UPDATED_WHEN,
            CUSTOMER_ID,
            LAT,
            LON,
            LOOKUP_BARCODE,
            COUNTRY,
            VALIDATED_BY,
            VALIDATED_WHEN,
            VALIDATION_METHOD
        }

        public enum ADDRESS_TYPE
        {
            [Description("Origin")]
            ORIGIN,
            [Description("Destination")]
            DESTINATION
        }

        /// <summary>
        /// ORIGIN is 1 here but 0 in ADDRESS_TYPE, so casting an ADDRESS_TYPE to this enum turns
        /// ORIGIN into NONE; convert by name instead.
        /// </summary>
        public enum ADDRESS_RESTRICTIONS
        {
            [Description("None")]
            NONE,
            [Description("Origin")]
            ORIGIN,
            [Description("Destination")]
            DESTINATION
        }

        public enum VALIDATION_TYPE
        {
            NONE,
            GOOGLE,
            CDYNE,
            UNKNOWN,
            NOT_SUPPORTED,
            MANUAL,
            VALIDATED
        }

        /// <summary>
        /// Values are 0, 5, 9, 12 and 15 with gaps, so an integer such as 1 cast to this type names
        /// no member.
        /// </summary>
        public enum ADDRESS_VALIDATION
        {
            [Description("Not Validated")]
            NOT_VALIDATED = 0,

            [Description("Zip Only Validated")]
            ZIP_ONLY_VALIDATED = 5,

            [Description("Zip Lat Lon Validated")]
            ZIP_LAT_LON_VALIDATED = 9,

            [Description("Force Validated")]
            FORCE_VALIDATED = 12,

            [Description("Other Validated")]
            OTHER_VALIDATED = 15
        }

        /// <summary>
        /// NONE, GOOGLE and CDYNE use 0, 2 and 5, the same numbers as in
        /// ALLOWED_VALIDATION_METHODS, so a cast between the two keeps those names.
        /// </summary>
        public enum ADDRESS_VALIDATION_METHOD
        {
            NONE = 0,
            GOOGLE = 2,
            CDYNE = 5
        }

        public enum ALLOWED_VALIDATION_METHODS
        {
            [Description("None")]
            NONE = 0,
            [Description("Melissa - Old")]
            MELISSA_OLD = 1,
            [Description("Google")]
            GOOGLE = 2,
            [Description("Melissa - Advanced")]
            MELISSA_ADVANCED = 3,
            [Description("Verified")]
            VERIFIED = 4,
            [Description("CDyne")]
            CDYNE = 5,
            /// <summary>
            /// ERROR is the only member here without a Description.
            /// </summary>
            ERROR = 6
        }

        public enum DEFAULT_ADDRESS_SEARCH
        {
            [Description("Google Places")]
            GOOGLE_PLACES = 0,
            [Description("Address Book")]
            ADDRESS_BOOK = 1
        }

        public enum LABEL_SEARCH_COLUMN
        {
            LABEL_ID = 0,
            ADDRESS_POINT_ID = 1
        }

        /// <summary>
        /// No member uses 1, and NONE is 7 rather than 0, so the default value MAPQUEST is not the
        /// "no mapping" option.
        /// </summary>
        public enum MAPPING_OPTIONS { MAPQUEST = 0, GOOGLE = 2, GOOGLE_SATELITE = 3, GOOGLE_EARTH = 4, MICROSOFT_MAPPOINT = 5, MICROSOFT_BING_MAPS = 6, NONE = 7 }

        public enum COUNTRY_CODE
        {
            [Description("US")]
            US = 0,
            [Description("CA")]
            CA = 1,
            [Description("Other")]
            OTHER = 2
        }

        public enum CDYNE_PRECISION
        {
            EXACT, APPROX
        }
    }
}
