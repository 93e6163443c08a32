using LordeVan.MiddleTier.Utilities;
using System.Runtime.Serialization;

namespace LordeVan.MiddleTier.Enums
{
    public static class ParcelEnums
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named member. The same holds for
        /// PARCEL_ASSIGNMENT_TYPE and PARCEL_REFRIGERATION_TYPE.
        /// </summary>
        public enum DATA_ENFORCEMENT_OPTIONS
        {
            DISABLED = 1,
            OPTIONAL,
            REQUIRED
        }

        /// <summary>
        /// A data contract serializes members by name, so renaming one changes the serialized form.
        /// A value with no EnumMember cannot be serialized.
        /// </summary>
        [DataContract]
        public enum MANUAL_SCAN
        {
            [EnumMember]
            NO = 0, //manual scan disabled
            [EnumMember]
            YES = 1, //allow manual scan (no manual input)
            [EnumMember]
            CON = 2,  //allow manual scan OR manual input
            [EnumMember]
            CON2 = 3
        }

        public enum PARCEL_ASSIGNMENT_CREATION_TYPE
        {
            ASN,              // 0 - ASN Imported assignment
            FIELDSCAN,        // 1 - Scanned in the field
            XDISPATCH,        // 2 - Cross dispatched assignment
            PAIRED,           // 3 - Assigned to a route stop
            REQUIREDCOUNT,   // 4 - a required parcel count (for counted orders)
            BASIC_PARCEL_CREATION, // 5 - a parcel created with no other creation type
            CLIENT_INITIATED, // 6 - created by a client (internet user or dispatcher)
            DRIVER_INITIATED  // 7 - created by a driver
        }

        public enum PARCEL_ASSIGNMENT_TYPE
        {
            ROUTE_STOP = 1,
            PICKUP,
            DELIVERY,
            RECEIVED
        }

        public enum PARCEL_REFRIGERATION_TYPE
        {
            FROZEN = 1,
            REFRIGERATED,
            ROOM_TEMPERATURE
        }
    }
}
