/*
 * Decides whether a user may apply an edited route stop and which copy of the stop is kept, and
 * checks web-user rights before route status events are updated. UpdateRouteStopPermissionsChecks
 * compares the stored stop with the incoming one, one field group at a time. It throws on
 * forbidden changes, then returns either the incoming stop or the stored stop with only the
 * permitted fields copied onto it. Driver activity changes also go through
 * ValidateIsActiveModificationConstraints, which reads a mobile option and the linked contract
 * stop.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.Core;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using System;

namespace LordeVan.NextstopServices.Permissions
{
    public class RouteStopPermissions
    {
        #region Constants

        /// <summary>
        /// Message templates for the driver activity checks: {0} is the driver user ID, {1} the
        /// stop id and {2} the contract stop id.
        /// </summary>
        public const string ACTIVATION_MODIFICATIONS_NOT_ALLOWED_ERROR_MSG = "Mobile User {0} does not have permission to de/activate route stops";
        public const string RECEIVE_STOP_ACTIVATIONS_NOT_ALLOWED_ERROR_MSG = "Receive stops cannot be de/activated by mobile users. Mobile User ID: {0}; StopId: {1}";
        public const string GLOBAL_LOAD_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG = "Global Load stops cannot be de/activated by mobile users. Mobile User ID: {0}; StopId: {1}; ContractStopId: {2}";
        public const string LOAD_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG = "Load stops cannot be de/activated by mobile users. Mobile User ID: {0}; StopId: {1}; ContractStopId: {2}";
        public const string RETURN_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG = "Return stops cannot be de/activated by mobile users. Mobile User ID: {0}; StopId: {1}; ContractStopId: {2}";
        public const string GLOBAL_RETURN_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG = "Global return stops cannot be de/activated by mobile users. Mobile User ID: {0}; StopId: {1}; ContractStopId: {2}";
        public const string INET_USER_UNAUTHORIZED_FOR_CUSTOMER = "User {0} is not authorized to access route stops for customer {1}";
        public const string INET_USER_UNAUTHORIZED_FOR_ROUTE_STOP_MOD = "User {0} is not authorized to modify route stops.";
        public const string CANNOT_UPDATE_MIN_MAX_TIMES_SORTED_ROUTE_STOP_FMT = "Route Stop {0} was not updated. You are not allowed to change the stop time min/max for route stops sorted from an order.";

        #endregion Constants


        #region Skunk Works

        /// <summary>
        /// Database access handed to OrderRouteStop; the parameterless constructor opens it with
        /// the business-logic connection string, the other takes it from the caller.
        /// </summary>
        private IdbUtility syradex;
        /// <summary>
        /// Used only by UpdateRouteStatusEventsPermissionsCheck to load a stop and find its
        /// customer.
        /// </summary>
        private IOrderRouteStop tblOrderRouteStop;

        public RouteStopPermissions()
        {
            syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());

            initialize(syradex);
        }


        public RouteStopPermissions(IdbUtility syradex)
        {
            this.syradex = syradex;

            initialize(this.syradex);
        }


        private void initialize(IdbUtility syradex)
        {
            tblOrderRouteStop = new OrderRouteStop(syradex);
        }

        #endregion


        /// <summary>
        /// Returns the stop to save. That is routeStop when the user may edit other fields and is
        /// not a plain driver; otherwise it is orig with only the permitted fields copied over. The
        /// explicit exceptions are raised before any copying, so a refused update leaves orig
        /// untouched.
        /// </summary>
        public RouteStop UpdateRouteStopPermissionsChecks(User user, RouteStop orig, RouteStop routeStop)
        {
            RouteStop result;
            // A stop sorted to the route from an order (it has a stampId) keeps its time window;
            // changing stopTimeMin or stopTimeMax is refused for every user.
            if (orig.stopClass == RouteStopEnums.STOP_CLASS.ON_DEMAND_SORTED_TO_ROUTE
                && orig.stampId != null
                && ((routeStop.stopTimeMin != orig.stopTimeMin) || (routeStop.stopTimeMax != orig.stopTimeMax)))
            {
                throw new DataValidationException(string.Format(CANNOT_UPDATE_MIN_MAX_TIMES_SORTED_ROUTE_STOP_FMT, routeStop.id));
            }

            if (user.IsDriver)
            {
                // Drivers without manual pieces/weight rights are stopped here, and a driver's
                // change to isActive must also pass the mobile option and stop-type rules.
                if (!user.CanUpdatePiecesWeightManually() && PiecesOrWeightIsDirty(orig, routeStop))
                    throw new PermissionDeniedException("Update failed; the logged in driver doesn't have permission to edit pieces/weight");

                if (IsActiveIsDirty(orig, routeStop))
                {
                    ValidateIsActiveModificationConstraints(orig, user);
                }
            }

            // These checks apply to all users, and each one runs only when its group of fields
            // actually differs, so an unchanged group needs no right.
            if (routeStop.isActive != orig.isActive) UserAccessChecks.UserCanToggleActivityRouteStops(user);
            if ((routeStop.userField1 != orig.userField1) || (routeStop.userField2 != orig.userField2) || (routeStop.userField3 != orig.userField3) || (routeStop.userField4 != orig.userField4) || (routeStop.userField5 != orig.userField5) || (routeStop.userField6 != orig.userField6)) UserAccessChecks.UserCanEditRouteStopUserFields(user);
            if (PiecesOrWeightIsDirty(orig, routeStop)) UserAccessChecks.CanEditRouteStopPiecesAndWeight(user);
            if ((routeStop.miscItem1 != orig.miscItem1) || (routeStop.miscItem2 != orig.miscItem2) || (routeStop.miscCharge1 != orig.miscCharge1) || (routeStop.miscCharge2 != orig.miscCharge2) || (routeStop.routeSurchargeItem != orig.routeSurchargeItem) || (routeStop.piecesCharge != orig.piecesCharge) || (routeStop.weightCharge != orig.weightCharge) || (routeStop.rate != orig.rate) || (routeStop.routeSurchargePrice != orig.routeSurchargePrice)) UserAccessChecks.CanEditRouteStopItemQuantities(user);
            result = routeStop;
            // Users who may not edit other fields keep the stored stop, and only the user fields
            // and activity they are entitled to are copied in. Any other edits are dropped without
            // an error, while rowVersion always comes from the incoming stop.
            if (!user.CanEditOtherRouteStopFields())
            {
                if (user.CanEditRouteStopUserFields())
                {
                    orig.userField1 = routeStop.userField1;
                    orig.userField2 = routeStop.userField2;
                    orig.userField3 = routeStop.userField3;
                    orig.userField4 = routeStop.userField4;
                    orig.userField5 = routeStop.userField5;
                    orig.userField6 = routeStop.userField6;
                }
                if (user.CanToggleActivityRouteStops())
                {
                    orig.isActive = routeStop.isActive;
                }
                orig.rowVersion = routeStop.rowVersion;
                result = orig;
            }
            // Non-elevated drivers get the stored stop back with their completion data, pieces,
            // weight and activity copied in. This runs after the block above, so a driver covered
            // by both keeps both sets of fields. isActive is copied here without a further check
            // because a driver's activity change was validated earlier.
            if (user.IsDriver && !user.HasElevatedPrivileges)
            {
                orig.pieces = routeStop.pieces;
                orig.weight = routeStop.weight;
                orig.bol = routeStop.bol;
                orig.pod = routeStop.pod;
                orig.podComments = routeStop.podComments;
                orig.completedTime = routeStop.completedTime;
                orig.completionType = routeStop.completionType;
                orig.arrivalTime = routeStop.arrivalTime;
                orig.parcelShortageAcknowledged = routeStop.parcelShortageAcknowledged;
                orig.isActive = routeStop.isActive;
                orig.requiredDriverInput = routeStop.requiredDriverInput;
                orig.rowVersion = routeStop.rowVersion;
                result = orig;
            }
            return result;
        }

        /// <summary>
        /// Only web users are checked; other users return without any lookup. The stop is loaded to
        /// find its customer, and the user then needs read access to that customer and the
        /// modifyRouteStops flag on their own record.
        /// </summary>
        public void UpdateRouteStatusEventsPermissionsCheck(User user, int routeStopId)
        {
            if (user.IsInetUser)
            {
                RouteStop routeStop = this.tblOrderRouteStop.Select(routeStopId, user, false, false, false, false, false, false);
                this.IsInetUserAuthorizedForCustomer(user, routeStop.custId);
                this.IsInetUserAuthorizedToModifyRouteStops(user);
            }
        }

        private void IsInetUserAuthorizedForCustomer(User user, int custID)
        {
            if (user.IsInetUser && !user.CustomerIsAllowed(custID).canRead)
            {
                string inetUserID = user.GetInetUserID();
                throw new PermissionDeniedException(string.Format("User {0} is not authorized to access route stops for customer {1}", inetUserID, custID));
            }
        }

        private void IsInetUserAuthorizedToModifyRouteStops(User user)
        {
            string inetUserID = user.GetInetUserID();
            // Loads the web user's stored record, whose modifyRouteStops flag decides the outcome.
            InetUser user2 = new InetUserService().Get(inetUserID, user);
            if (!user2.modifyRouteStops)
            {
                throw new PermissionDeniedException(string.Format("User {0} is not authorized to modify route stops.", inetUserID));
            }
        }

        private static bool PiecesOrWeightIsDirty(RouteStop origRouteStop, RouteStop updatedRouteStop)
        {
            // Compares by value, so a weight changed from 10 to 12 counts as dirty even when
            // pieces is unchanged.
            return !origRouteStop.pieces.Equals(updatedRouteStop.pieces) || !origRouteStop.weight.Equals(updatedRouteStop.weight);
        }

        private static bool IsActiveIsDirty(RouteStop origRouteStop, RouteStop updatedRouteStop)
        {
            return !origRouteStop.isActive.Equals(updatedRouteStop.isActive);
        }


        /// <summary>
        /// Runs only for drivers changing isActive. The option must be enabled, the stop must not
        /// be a START stop, and a linked contract stop must be neither a load nor a return stop.
        /// </summary>
        private static void ValidateIsActiveModificationConstraints(RouteStop orig, User user)
        {
            bool isEnabled = false;
            IMobileOptionSetService mobileOptionSetService = new MobileOptionSetService();
            string moEntryValue = mobileOptionSetService.GetMobileOptionEntryValue(
                user, MobileOptionSetService.MobileOptionEntryName.enableRouteStopDeactivation);
            // TryParse leaves isEnabled false for a missing or unparseable value, so activity
            // changes are refused unless the option reads true in any letter case.
            bool.TryParse(moEntryValue, out isEnabled);
            if (!isEnabled)
                throw new PermissionDeniedException(string.Format(
                    ACTIVATION_MODIFICATIONS_NOT_ALLOWED_ERROR_MSG, user.GetDriverUserID()));

            if (string.Equals("START", orig.stopTypeName, StringComparison.OrdinalIgnoreCase))
                throw new PermissionDeniedException(string.Format(
                    RECEIVE_STOP_ACTIVATIONS_NOT_ALLOWED_ERROR_MSG, user.GetDriverUserID(), orig.id));

            // Stops without a contract stop, or whose contract stop is not found, pass with no
            // further checks; the lookup runs with elevated privileges rather than the driver's
            // own.
            if (orig.contractStopId.HasValue)
            {
                IContractStopService contractStopService = new ContractStopService();
                ContractStop contractStop = contractStopService.Get(orig.contractStopId.Value, user.ElevatePrivilege());
                if (contractStop != null)
                {
                    // Every load stop and every return stop is refused, and the global flags only
                    // pick the message; for example, isLoadStop true with isGlobalLoadStop false
                    // gives the load-stop message.
                    if(contractStop.isLoadStop && !contractStop.isGlobalLoadStop)
                        throw new PermissionDeniedException(string.Format(
                            LOAD_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG, user.GetDriverUserID(), orig.id, orig.contractStopId));

                    if (contractStop.isLoadStop && contractStop.isGlobalLoadStop)
                        throw new PermissionDeniedException(string.Format(
                            GLOBAL_LOAD_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG, user.GetDriverUserID(), orig.id, orig.contractStopId));

                    if (contractStop.isReturnStop && !contractStop.isGlobalReturnStop)
                        throw new PermissionDeniedException(string.Format(
                            RETURN_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG, user.GetDriverUserID(), orig.id, orig.contractStopId));

                    if (contractStop.isReturnStop && contractStop.isGlobalReturnStop)
                        throw new PermissionDeniedException(string.Format(
                            GLOBAL_RETURN_STOP_ACTIVATION_MODS_NOT_ALLOWED_ERR_MSG, user.GetDriverUserID(), orig.id, orig.contractStopId));
                }
            }
        }
    }
}
