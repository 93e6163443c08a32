/*
 * Profile option enums with implicit values from 0 in declaration order, except INTERNET_STATUS,
 * whose values are written out.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class ProfileEnums
    {
        //0=miles, 1=km
        public enum DISTANCE_UNIT
        {
            MILES,
            KILOMETERS
        }

        // 0=ignore, 1=warn, 2=enforce
        public enum ENFORCEMENT_LEVEL
        {
            IGNORE,
            WARN,
            ENFORCE
        }

        // 0=paypal, 1=mercury, 2=disabled
        public enum CREDIT_CARD_PROCESSING_METHOD
        {
            PAYPAL,
            MERCURY,
            DISABLED
        }

        // 0=increase only, 1=use parcel scans, 2=ignore changes
        public enum PIECES_WEIGHT_CALC_METHOD
        {
            INCREASE_ONLY,
            USE_PARCEL_SCANS,
            IGNORE_CHANGES
        }

        public enum REVENUE_ALLOCATION
        {
            CUSTOMER,
            DRIVER
        }

        public enum SURCHARGE_CONFLICT_RESOLUTION_TYPE
        {
            FIRST,
            HIGHEST,
            COMBINED        
        }

        /// <summary>
        /// ON = 0 makes ON the default for an unset INTERNET_STATUS; MAINTENANCE is 1 and OFF_HOURS
        /// is 2, the same as implicit numbering would give.
        /// </summary>
        public enum INTERNET_STATUS
        {
            ON = 0,
            MAINTENANCE = 1,
            OFF_HOURS = 2
        }
    }
}
