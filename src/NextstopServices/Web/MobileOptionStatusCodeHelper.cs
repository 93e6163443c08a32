/*
 * Decides whether a user may set stop-level or parcel-level status codes. Non-drivers always pass.
 * For a driver, the answer comes from a named entry in the driver's mobile option set, and that
 * entry must read "true". The public checks return true when allowed and otherwise throw
 * PermissionDeniedException, so the shown code never returns false. The parcel-level check asks
 * about the option only when the parcel's exceptionId is being set or changed.
 */
using System;
using System.Linq;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Order;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    public static class MobileOptionStatusCodeHelper
    {
        private static IdbUtility syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        private static readonly ILog _log = LogManager.GetLogger(typeof(MobileOptionStatusCodeHelper));

        #region Custom Status Constants

        /// <summary>
        /// Compared with each entry's name in the driver's mobile option set.
        /// </summary>
        private const string PARCEL_LEVEL_STATUS_CODE = "allowParcelLevelStatusCodes";

        private const string STOP_LEVEL_STATUS_CODE = "allowStopLevelStatusCodes";

        public const string DRIVER_STATUS_CODE_PERMISSIONS_ERR_MSG = "Update/Insert failed; the logged in driver doesn't have permission to add or update status codes.";

        #endregion

        /// <summary>
        /// Returns true or throws PermissionDeniedException through IsStatusAllowed.
        /// </summary>
        public static bool AllowStopLevelStatusCodes(User user)
        {
            var result = IsStatusAllowed(user, STOP_LEVEL_STATUS_CODE);
            return result;
        }

        public static bool AllowParcelLevelStatusCodes(User user, ParcelAssignment parcelAssignment)
        {
            var result = true;
            OnDemandService svc = null;
            ParcelAssignment parcel = null;

            if (user.IsDriver)
            {
                // A positive id means the parcel already exists, so the stored copy is fetched to
                // compare its exceptionId with the incoming one.
                if (parcelAssignment.id > 0)
                {
                    svc = new OnDemandService();
                    parcel = svc.RetrieveParcelAssignment(parcelAssignment.id, user.ElevatePrivilege());

                    // Only a change needs permission: for example, stored "A" and incoming "A"
                    // returns true without looking up the option.
                    if (parcel.exceptionId != parcelAssignment.exceptionId)
                        result = IsStatusAllowed(user, PARCEL_LEVEL_STATUS_CODE);
                }
                else
                {
                    // For a new parcel, permission is needed only when an exceptionId is supplied.
                    if (!string.IsNullOrEmpty(parcelAssignment.exceptionId))
                        result = IsStatusAllowed(user, PARCEL_LEVEL_STATUS_CODE);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true for non-drivers. For drivers it either returns true or throws, depending on
        /// the named option entry.
        /// </summary>
        private static bool IsStatusAllowed(User user, string name)
        {
            int driverId = -1;
            MobileOptionSet mobileOptionSet = null;
            MobileOptionEntry mobileOption = null;
            IMobileOptionSetService mobileOptionSetService = new MobileOptionSetService();

            if (user.IsDriver)
            {
                // Any failure while looking up the driver or the option set is only logged at
                // debug level. It leaves mobileOption null, which leads to the denial below.
                try
                {
                    driverId = user.GetDriverUserID();
                    mobileOptionSet = mobileOptionSetService.GetMobileOptionSetByDriverId(driverId, false);
                    mobileOption = mobileOptionSet.mobileOptionEntries.Where(x => x.name == name).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                }
            }
            else
            {
                return true;
            }

            // A missing entry, or any value other than "true" in any letter case, throws. For
            // example, "TRUE" passes and "false" is denied.
            if (mobileOption?.actualVal.ToLower() == "true")
                return true;
            else
                throw new PermissionDeniedException(DRIVER_STATUS_CODE_PERMISSIONS_ERR_MSG);
        }
    }
}
