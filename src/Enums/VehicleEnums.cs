/*
 * Declares vehicle search columns, vehicle classes and owners, with display text in Description
 * attributes. Search columns carry explicit numbers, while the class and owner enums number
 * implicitly in declaration order.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class VehicleEnums
    {
        public enum VEHICLE_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL is 0 and the columns run without gaps from 1 to 30; a new column should take 31.
            /// </summary>
            ALL = 0,
            ID = 1,
            DESCRIPTION = 2,
            VEHICLE_CLASS = 3,
            MIN_WEIGHT = 4,
            MAX_WEIGHT = 5,
            CAPACITY = 6,
            PARKING = 7,
            RELATIVE_SPEED = 8,
            HAZMAT_CLASS = 9,
            LICENSE_PLATE = 10,
            REGISTRATION = 11,
            REGISTRATION_EXPIRATION = 12,
            INSURANCE_COMPANY = 13,
            INSURANCE_AGENT = 14,
            INSURANCE_PHONE = 15,
            INSURANCE_EXPIRATION = 16,
            CREATED_BY = 17,
            CREATED_WHEN = 18,
            UPDATED_BY = 19,
            UPDATED_WHEN = 20,
            VIN = 21,
            INSURANCE_POLICY = 22,
            LICENSE_STATE = 23,
            USER_DATA1 = 24,
            USER_DATA2 = 25,
            USER_DATA3 = 26,
            USER_DATA4 = 27,
            VEHICLE_OWNER = 28,
            LICENSE_CRITICAL_DATE_ENFORCEMENT = 29,
            INSURANCE_CRITICAL_DATE_ENFORCEMENT = 30,
        }

        /// <summary>
        /// Implicit values follow the alphabetical declaration order, BICYCLE 0 to VAN 6; inserting
        /// a class in the middle shifts every later value.
        /// </summary>
        public enum VEHICLE_CLASS
        {
            [Description("Bicycle")]
            BICYCLE,
            [Description("Bobtail")]
            BOBTAIL,
            [Description("Car")]
            CAR,
            [Description("Motorcycle")]
            MOTORCYCLE,
            [Description("Pickup")]
            PICKUP,
            [Description("Scooter")]
            SCOOTER,
            [Description("Van")]
            VAN
        }

        /// <summary>
        /// COMPANY is 0 and so is the default owner.
        /// </summary>
        public enum VEHICLE_OWNER
        {
            [Description("Company")]
            COMPANY,
            [Description("Driver")]
            DRIVER
        }
    }
}
