/*
 * Holds one mobile user's identity, fleet and option-set settings and a driver status, plus a list
 * type that groups such users. Only the status setter has logic: it rejects values outside the
 * STATUS enum by throwing DataValidationException. The error message lists the accepted values and
 * is built once, when the type is first used.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class MobileUsers : List<MobileUser>
    {
        public MobileUsers()
        {
        }

        /// <summary>
        /// Copies the given users into the new list. As with List&lt;T&gt;, a null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public MobileUsers(IEnumerable<MobileUser> mobileUsers)
            : base(mobileUsers)
        {
        }
    }

    public class MobileUser : SyradexBase
    {
        /// <summary>
        /// Built in a static initializer, so the accepted-value list is computed once per process.
        /// The {0} placeholder is filled later with the rejected value.
        /// </summary>
        public static readonly String INVALID_STATUS_MESSAGE_FMT = "The provided value: '{0}' is not a valid status."
                                                                   + "  Accepted values are: " +
                                                                   EnumUtility.GetDelimitedList<
                                                                       LordeVan.MiddleTier.Enums.DriverEnums.
                                                                       STATUS>(", ", false) + ", or it can be omitted.";

        public MobileUser()
        {
        }

        public Int32 resourceID { get; set; }

        public Int32 mobileUserID { get; set; }

        public String firstName { get; set; }

        public String lastName { get; set; }

        public Int32? fleetID { get; set; }

        public Int32? mobileOptionSetID { get; set; }

        public String mobileOptionSetName { get; set; }

        public Boolean allowWebAccess { get; set; }

        private LordeVan.MiddleTier.Enums.DriverEnums.STATUS? _status;
        public LordeVan.MiddleTier.Enums.DriverEnums.STATUS? status
        {
            get
            {
                return _status;
            }
            set
            {
                // A null status is allowed and clears the value. A non-null value must be a
                // defined STATUS member; a raw cast such as (STATUS)99 passes only if 99 is a
                // member.
                if (value != null && !Enum.IsDefined(typeof (LordeVan.MiddleTier.Enums.DriverEnums.STATUS), value))
                {
                    throw new DataValidationException(
                        String.Format(INVALID_STATUS_MESSAGE_FMT, value));
                }

                _status = value;
            }
        }
    }
}
