/*
 * Runs permission and data checks before accessorial items on an order are edited, added, upserted
 * or deleted, and reports each failure by throwing an exception carrying one of the message
 * templates below. The simple edit and add checks pass straight to UserAccessChecks or the user's
 * own permission flags. Upsert and delete add extra rules that apply only to drivers. The upsert
 * check looks up the accessorial and the driver's capability for it with a stored procedure, while
 * the delete check compares the item's creator with the driver. All calls share one driver
 * service, one on-demand service and one database helper, built once by the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    public static class AccessorialPermissions
    {
        /// <summary>
        /// Runs once, before the class is first used, so every call shares these service and
        /// database instances. The connection string is read only at that moment; if building any
        /// of them throws, the type fails to initialise.
        /// </summary>
        static AccessorialPermissions() 
        {
            driverSvc = new DriverService();
            onDemandSvc = new OnDemandService();
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        private static IDriverService driverSvc;
        private static IOnDemandService onDemandSvc;
        private static IdbUtility db;

        /// <summary>
        /// Stored procedure that returns the accessorial's row, including the DriverCapability and
        /// XMobileItem columns read below, for a given driver and accessorial.
        /// </summary>
        private const string SP_GET_NSM_ACCESSORIAL = "spWS_GetNsmAccessorialWithDriverCapability";

        /// <summary>
        /// Public message templates, so callers can match or reuse the text; the {0} and {1} slots
        /// are filled by string.Format at the throw sites.
        /// </summary>
        public const string CANNOT_EDIT_ACCESSORIALS = "The user {0} does not have permission to edit accessorials";
        public const string CANNOT_EDIT_PCS_WT = "The user {0} does not have permission to edit pieces/weight";
        public const string CANNOT_ADD_ACCESSORIALS = "The user {0} does not have permission to add accessorials";
        public const string ACCESSORIAL_NOT_FOUND = "No data found for accessorial Id '{0}'";
        public const string NO_DRIVER_CAPABILITY = "The driver '{0}' is not permitted to interact with accessorial '{1}'";
        public const string NOT_NSM_ACCESSORIAL = "The accessorial Id '{0}' is not an NSM item";
        public const string NO_NULL_ACCESSORIAL_ID = "The accessorial ID cannot be null";
        public const string NON_MODIFIABLE_ACCESSORIAL_ID = "Upserts are not permitted for accessorial Id {0}";
        public const string QUANTITY_ENFORCEMENT_FOR_CHECKBOX = "Accessorial Id '{0}' is of type 'Checkbox', so the quantity must be 0 or 1. Received quantity: '{1}'";
        public const string NO_CREATE_NO_DELETE_ERR = "Drivers are not permitted to delete accessorials they did not create [CreatedBy: '{0}']";

        public static void ValidateEditAccessorials(User user)
        {
            UserAccessChecks.UserCanEditAccessorials(user);
        }

        public static void ValidateEditPcsWt(User user)
        {
            // The message names the user through the same created-by/updated-by string used for
            // record ownership elsewhere in this class.
            ValidationUtility.ValidateUserPermission(user.CanUpdatePiecesWeight(), string.Format(CANNOT_EDIT_PCS_WT, user.GetCreatedByUpdatedByString()));
        }

        public static void ValidateAddAccessorials(User user)
        {
            UserAccessChecks.UserCanAddAccessorials(user);
        }

        /// <summary>
        /// A non-null quantity is only checked against the checkbox rule; a null quantity skips
        /// that rule.
        /// </summary>
        public static void ValidateUpsertAllowed(User user, int? nullableAccessorialId, int? quantity)
        {
            // Non-driver users pass with no checks at all, including a null accessorial ID.
            if (!user.IsDriver) return;

            if (!nullableAccessorialId.HasValue) throw new NoNullAllowedException(NO_NULL_ACCESSORIAL_ID);
            int accessorialId = nullableAccessorialId.Value;

            // IDs 0 and -1 are refused for drivers before any database call is made.
            if (accessorialId == 0 || accessorialId == -1)
            { 
                throw new PermissionDeniedException(string.Format(NON_MODIFIABLE_ACCESSORIAL_ID, accessorialId)); 
            }

            List<SqlParameter> sqlParameters = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@DriverId", SqlDbType.Int, user.GetDriverUserID()),
                SqlParameterHelper.createSqlParameter("@AccessorialId", SqlDbType.Int, accessorialId)
            };

            // The using block disposes the returned DataSet whether the checks pass or throw.
            using (DataSet accessorialData = db.FetchSP(SP_GET_NSM_ACCESSORIAL, sqlParameters))
            {
                // The null-conditional covers a null DataSet, so both a missing DataSet and an
                // empty result become the not-found error on the next line.
                DataRow firstAccessorialRow = accessorialData?.GetFirstRow();
                if (firstAccessorialRow == null) throw new EntityDoesNotExistException(String.Format(ACCESSORIAL_NOT_FOUND, accessorialId));
                DriverEnums.DRIVER_CAPABILITY? driverCapability = EnumUtility.GetByName<DriverEnums.DRIVER_CAPABILITY>(firstAccessorialRow["DriverCapability"].ToString(), ignoreCase: true);
                // Only the FORBIDDEN capability is blocked here; any other value lets the driver
                // go on to the item checks.
                if (driverCapability == DriverEnums.DRIVER_CAPABILITY.FORBIDDEN)
                    throw new PermissionDeniedException(string.Format(NO_DRIVER_CAPABILITY, user.GetDriverUserID(), accessorialId));
                // An XMobileItem value of 0 means the accessorial is refused as a non-NSM item,
                // whatever the driver's capability.
                if ((byte)firstAccessorialRow["XMobileItem"] == 0) 
                    throw new DataValidationException(string.Format(NOT_NSM_ACCESSORIAL, accessorialId));
                // When XMobileItem is 1, the item is treated as a checkbox and a supplied quantity
                // must be 0 or 1. For example, quantity 3 throws, while a null quantity or 0
                // passes; XMobileItem values other than 0 or 1 skip this rule.
                if (quantity.HasValue && (byte)firstAccessorialRow["XMobileItem"] == 1 && quantity.Value != 0 && quantity.Value != 1)
                    throw new DataValidationException(string.Format(QUANTITY_ENFORCEMENT_FOR_CHECKBOX, accessorialId, quantity.Value));
            }
        }

        /// <summary>
        /// Order-update and accessorial-edit permissions are checked for every user; only drivers
        /// also face the ownership rule. A caller that already holds the item can pass it as
        /// existing to avoid a second fetch.
        /// </summary>
        public static void ValidateDeleteAllowed(User user, decimal orderId, int onDemandItemId, OrderItem existing = null)
        {
            UserAccessChecks.UserCanUpdateOrder(orderId, user);
            UserAccessChecks.UserCanEditAccessorials(user);
            if (user.IsDriver)
            {
                // With no item supplied, it is fetched; a supplied item must carry the same ID as
                // onDemandItemId, so a stale or mismatched object cannot be used to pass the
                // ownership check.
                if (existing == null) existing = onDemandSvc.RetrieveOnDemandItem(orderId, onDemandItemId, user);
                else ValidationUtility.ValidateEquality(onDemandItemId, existing.id, nameof(onDemandItemId), nameof(existing.id));
                string createdBy = existing?.createdBy;
                // The driver may delete only items whose createdBy exactly equals their own
                // created-by string. A null createdBy, for example from a null fetched item, fails
                // unless that string is also null.
                if (createdBy != user.GetCreatedByUpdatedByString()) throw new PermissionDeniedException(String.Format(NO_CREATE_NO_DELETE_ERR, createdBy));
            }
        }
    }
}
