using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using static LordeVan.MiddleTier.Enums.PermissionEnums;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
  internal static partial class UserAccessChecks
  {
    /// <summary>
    /// Validates a user can read the Business Unit that a given Driver's Human Resources record is assigned to
    /// </summary>
    /// <param name="driverId">Driver Id</param>
    /// <param name="user">User to check access for</param>
    internal static void UserCanReadDriversBusinessUnit(int driverId, User user)
    {
      // The denial names the driver id, not the Business Unit. Finding the unit is left to
      // CanReadDriversBusinessUnit.
      if (!user.CanReadDriversBusinessUnit(driverId))
      {
        throw new PermissionDeniedException($"You do not have access to the Business Unit that driver {driverId}'s Human Resource record is assigned to.");
      }
    }

    /// <summary>
    /// Validates that a user has access to the on-demand dispatch board
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanAccessOnDemandDispatchBoard(User curUser)
    {
      // Only the on-demand board is consulted here. UserCanAccessDispatchDrivers also accepts the
      // route board.
      if (!curUser.CanAccessOnDemandDispatchBoard())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to access on-demand order dispatch board");
      }
    }

    /// <summary>
    /// Checks that user can access fleet
    /// </summary>
    /// <param name="fleetIds">Fleet Ids</param>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanAccessFleets(List<int> fleetIds, User curUser) {
      // Every fleet is checked before anything is thrown, so one message lists all refused fleets,
      // not just the first. Example: fleetIds [3, 7, 9] with 7 and 9 refused gives "fleet(s) 7,9".
      // A repeated id is checked and reported once for each time it appears.
      var fleetsNotAllowed = new List<int>();

      // A null list is skipped by the null-conditional call. Null and empty lists both pass
      // without checking anything.
      fleetIds?.ForEach(fleet =>
      {
        if (!curUser.FleetIsAllowed(fleet)) {
          fleetsNotAllowed.Add(fleet);
        }
      });

      // Throws only when at least one fleet was refused. On success the method simply returns.
      if (fleetsNotAllowed.Count > 0) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have requisite permissions for fleet(s) {String.Join(",", fleetsNotAllowed)}");
      }
    }

    /// <summary>
    /// Either dispatch board grants access to dispatch drivers. A user with only the route board,
    /// or only the on-demand board, passes. Only a user with neither is refused.
    /// </summary>
    internal static void UserCanAccessDispatchDrivers(User user) {
      if(!user.CanAccessOnDemandDispatchBoard() && !user.CanAccessRouteDispatchBoard()) {
        throw new PermissionDeniedException($"USER {user.GetIdAsString()} does not have permission to access drivers on the dispatch board");
      }
    }

    #region XD User Permissions

    /// <summary>
    /// Checks that user can create XD users
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanCreateXdUsers(User curUser)
    {
      // Only the canCreate flag is consulted, and no XD user id is taken.
      if (!curUser.GetXdUserPermissions().canCreate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} XD users");
      }
    }

    /// <summary>
    /// Checks that user can read XD user
    /// </summary>
    /// <param name="xdUserId"></param>
    /// <param name="curUser"></param>
    internal static void UserCanReadXdUser(string xdUserId, User curUser) {
      // The type-level read right is checked first. A user lacking it gets the broader "XD users"
      // message, even if access to this particular user would also be refused.
      UserCanReadXdUsers(curUser);

      // Reached only after the type-level read check has passed. This narrows the check to the one
      // XD user named by xdUserId.
      if (!curUser.CanAccessXdUser(xdUserId)) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} XD user {xdUserId}");
      }
    }

    /// <summary>
    /// Checks that user can read XD users
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanReadXdUsers(User curUser) {
      // Type-level read right with no specific user. UserCanReadXdUser runs this first and then
      // adds a per-user check.
      if (!curUser.GetXdUserPermissions().canRead) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} XD users");
      }
    }

    /// <summary>
    /// Checks that user can update XD user
    /// </summary>
    /// <param name="xdUserId"></param>
    /// <param name="curUser"></param>
    internal static void UserCanUpdateXdUser(string xdUserId, User curUser) {
      // Same two-step order as the read and delete checks, written out inline: type-level update
      // right first, then access to this XD user. Keep the order so the broader message wins when
      // both fail.
      if (!curUser.GetXdUserPermissions().canUpdate) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} XD users");
      }

      if (!curUser.CanAccessXdUser(xdUserId)) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} XD user {xdUserId}");
      }
    }

    /// <summary>
    /// Checks that user can delete XD user
    /// </summary>
    /// <param name="xdUserId"></param>
    /// <param name="curUser"></param>
    internal static void UserCanDeleteXdUser(string xdUserId, User curUser) {
      // The type-level delete right is checked before access to the specific user. When both are
      // missing, the broader message is the one reported.
      UserCanDeleteXdUsers(curUser);

      if (!curUser.CanAccessXdUser(xdUserId)) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} XD user {xdUserId}");
      }
    }

    /// <summary>
    /// Checks that user can delete XD users
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanDeleteXdUsers(User curUser) {
      // Type-level delete right only. UserCanDeleteXdUser runs this before its per-user check.
      if (!curUser.GetXdUserPermissions().canDelete) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} XD users");
      }
    }

    #endregion

    #region  Agent Permissions

    /// <summary>
    /// Checks that user can create an agent
    /// </summary>
    /// <param name="curUser"></param>
    internal static void CanCreateAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canCreate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} agents");
      }
    }

    /// <summary>
    /// Checks that user can read an agent
    /// </summary>
    /// <param name="curUser"></param>
    internal static void CanReadAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canRead)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} agents");
      }
    }

    /// <summary>
    /// Checks that user can update an agent
    /// </summary>
    /// <param name="curUser"></param>
    internal static void CanUpdateAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canUpdate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} agents");
      }
    }

    /// <summary>
    /// Checks that user can delete an agent
    /// </summary>
    /// <param name="curUser"></param>
    internal static void CanDeleteAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canDelete)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} agents");
      }
    }

    #endregion

    #region Order Permissions

    /// <summary>
    /// Validates that a user can edit an order based on its status
    /// </summary>
    /// <param name="order">Order object currently in the DB</param>
    /// <param name="curUser">User to check access for</param>
    internal static void UserCanEditOrdersBasedOnStatus(OnDemandOrder order, User curUser)
    {
      // If order currently dispatched, validate user can edit dispatched orders
      if (order.isDispatched && !curUser.CanEditDispatchedOrders())
      {
        // The three status checks are independent and run in this order: dispatched, invoiced,
        // settled. An order in all three states needs all three permissions. The first missing
        // permission decides the message, so reordering changes what the user sees.
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} {"dispatched"} orders");
      }

      // If order currently invoiced, validate user can edit invoiced orders
      if (order.status == ORDER_STATUS.INVOICED && !curUser.CanEditInvoicedOrders())
      {
        // Only the exact INVOICED status is gated. Orders in any other status pass this step
        // whatever the user's rights.
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} {"invoiced"} orders");
      }

      // If order currently settled, validate user can edit settled orders
      if (order.settlementStatus == SETTLEMENT_STATUS.SETTLED && !curUser.CanEditSettledOrders())
      {
        // Settlement is a separate field from status, so one order can trip both the invoiced and
        // the settled check.
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} {"settled"} orders");
      }
    }

    /// <summary>
    /// Validates that a user can edit order distance
    /// </summary>
    /// <param name="curUser">User to check access for</param>
    internal static void UserCanEditOrderDistance(User curUser)
    {
      if (!curUser.CanEditOrderDistance())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} order distance");
      }
    }

    /// <summary>
    /// Validates that a user can edit order item quantities.
    /// </summary>
    /// <param name="curUser">User to check access for</param>
    internal static void UserCanEditOrderItemQuantities(User curUser)
    {
      if (!curUser.CanEditOrderItemQuantities())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} order item quantities");
      }
    }

    /// <summary>
    /// Validates that a user can cancel orders
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanCancelOrders(User curUser) {
      if (!curUser.CanCancelOrders()) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to cancel orders");
      }
    }

    /// <summary>
    /// Validates that a user can unlock order rates
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanUnlockOrderRates(User curUser) {
      if (!curUser.CanUnlockOrderRates()) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to unlock order rates");
      }
    }

    /// <summary>
    /// Validates that a user can unlock driver pay on orders
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanUnlockOrderDriverPay(User curUser) {
      if (!curUser.CanUnlockOrderDriverPay()) {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to unlock driver pay");
      }
    }

    /// <summary>
    /// Validates that a user can edit order comments based on the order's status
    /// </summary>
    /// <param name="order">Existing order in database</param>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanEditOrderCommentsBasedOnStatus(OnDemandOrder order, User curUser)
    {
      // Unlike UserCanEditOrdersBasedOnStatus, dispatched orders are not gated here; only INVOICED
      // status and SETTLED settlement are. Invoiced is checked first, so an invoiced and settled
      // order reports the invoiced message when both rights are missing.
      if (order.status == ORDER_STATUS.INVOICED && !curUser.CanEditInvoicedOrderComments())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} comments on {"invoiced"} orders");
      }
      if (order.settlementStatus == SETTLEMENT_STATUS.SETTLED && !curUser.CanEditSettledOrderComments())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} comments on {"settled"} orders");
      }
    }

    /// <summary>
    /// Validates that a user can edit order status based on the order's status
    /// </summary>
    /// <param name="order">Existing order in database</param>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanEditOrderStatusBasedOnStatus(OnDemandOrder order, User curUser)
    {
      // Same invoiced-then-settled order as the comment check, using the status-specific rights.
      // Dispatch state is not considered.
      if (order.status == ORDER_STATUS.INVOICED && !curUser.CanEditInvoicedOrderStatus())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} order status on {"invoiced"} orders");
      }
      if (order.settlementStatus == SETTLEMENT_STATUS.SETTLED && !curUser.CanEditSettledOrderStatus())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} order status on {"settled"} orders");
      }
    }

    /// <summary>
    /// Validates that a user can update driver pay on an invoiced order
    /// </summary>
    /// <param name="order">Existing order in database</param>
    /// <param name="curUser">User to check access for</param>
    internal static void UserCanEditDriverPayOnInvoicedOrders(OnDemandOrder order, User curUser)
    {
      // Any order whose status is not INVOICED passes without consulting the user. Settlement
      // status is not looked at here.
      if (order.status == ORDER_STATUS.INVOICED && !curUser.CanEditInvoicedOrderDriverPay())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} driver pay on invoiced orders");
      }
    }
    #endregion
    #region Order Rate Permissions

    /// <summary>
    /// Validates that a user can edit order rates
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanEditOrderRates(User curUser)
    {
      // Only the rate update flag is consulted. The order's status plays no part in this check.
      if (!curUser.GetOrderRatePermissions().canUpdate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.UPDATE.GetDescription()} order rates");
      }
    }

    /// <summary>
    /// Validates that a user can read order rates
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanReadOrderRates(User curUser)
    {
      // Read and update of order rates are separate flags on one permission set. Neither check
      // implies the other here.
      if (!curUser.GetOrderRatePermissions().canRead)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.READ.GetDescription()} order rates");
      }
    }

    /// <summary>
    /// Validates that a user can overridde order surcharges
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanOverrideOrderSurcharge(User curUser)
    {
      if (!curUser.CanOverrideOrderSurcharge())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to override order surcharges");
      }
    }

    /// <summary>
    /// Validates that a user can override driver pay on an order
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanOverrideDriverPay(User curUser)
    {
      if (!curUser.CanOverrideDriverPay())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to override driver pay");
      }
    }
    #endregion
    #region Order Parcel Permissions

    /// <summary>
    /// Validates that a user can view an order's parcels
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanViewOrderParcels(User curUser)
    {
      if (!curUser.GetOrderParcelPermissions().canRead)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permissions to {PERMISSION_ACTION.READ.GetDescription()} order parcels");
      }
    }
    #endregion

    #region X Route Permissions

    /// <summary>
    /// Checks that a user can access X Route
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanAccessXRoute(User curUser)
    {
      if (!curUser.CanAccessXRoute())
      {
        // Unlike the other denials in this class, this message names the license instead of the
        // user id.
        throw new PermissionDeniedException($"Manipulating X Route message formats is not supported without the purchase of an X Route license.");
      }
    }

    #endregion

    #region Agent Permissions

    /// <summary>
    /// Checks that a user can create an agent
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanCreateAgent(User curUser) 
    {
      if (!curUser.GetAgentPermissions().canCreate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} agents");
      }
    }

    /// <summary>
    /// Checks that a user can read an agent
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanReadAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canRead)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} agents");
      }
    }

    /// <summary>
    /// Checks that a user can update an agent
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanUpdateAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canUpdate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} agents");
      }
    }

    /// <summary>
    /// Checks that a user can delete an agent
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanDeleteAgent(User curUser)
    {
      if (!curUser.GetAgentPermissions().canDelete)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} agents");
      }
    }

    #endregion

    #region XStream Permissions

    /// <summary>
    /// Checks that a user can access Visual Dispatch
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanAccessVisualDispatch(User curUser)
    {
      // Visual dispatch and XStream are checked by separate calls. Passing one says nothing about
      // the other.
      if (!curUser.CanAccessVisualDispatch())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to access visual dispatch");
      }
    }

    /// <summary>
    /// Checks that a user can access XStream
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanAccessXStream(User curUser)
    {
      if (!curUser.CanAccessXStream())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to access XStream");
      }
    }

    #endregion

    #region Route Planning

    /// <summary>
    /// Checks that a user can access Route Planning
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanAccessRoutePlanning(User curUser)
    {
      if (!curUser.CanAccessRoutePlanning())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to access Route Planning");
      }
    }

    #endregion

    #region Route Pay Permissions

    /// <summary>
    /// Checks that a user can create a Route Pay configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanCreateRoutePay(User curUser)
    {
      if (!curUser.GetRoutePayPermissions().canCreate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} Route Pay");
      }
    }

    /// <summary>
    /// Checks that a user can read a Route Pay configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanReadRoutePay(User curUser)
    {
      if (!curUser.GetRoutePayPermissions().canRead)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} Route Pay");
      }
    }

    /// <summary>
    /// Checks that a user can update a Route Pay configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanUpdateRoutePay(User curUser)
    {
      if (!curUser.GetRoutePayPermissions().canUpdate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} Route Pay");
      }
    }

    /// <summary>
    /// Checks that a user can delete a Route Pay configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanDeleteRoutePay(User curUser)
    {
      if (!curUser.GetRoutePayPermissions().canDelete)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} Route Pay");
      }
    }

    #endregion

    #region Mail Manager Permissions

    /// <summary>
    /// Checks that user can use Mail Manager
    /// </summary>
    /// <param name="curUser"></param>
    internal static void UserCanAccessMailManager(User curUser)
    {
      if (!curUser.CanAccessMailManager())
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to access Mail Manager");
      }
    }

    #endregion
    #region Database Backup Settings Permissions

    /// <summary>
    /// Checks that a user can create a Database Backup Settings configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanCreateDatabaseBackupSettings(User curUser)
    {
      // Each Database Backup Settings check reads a single flag from the same permission set.
      // Create, read, update and delete are granted independently.
      if (!curUser.GetDatabaseBackupPermissions().canCreate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} Database Backup Settings");
      }
    }

    /// <summary>
    /// Checks that a user can read a Database Backup Settings configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanReadDatabaseBackupSettings(User curUser)
    {
      if (!curUser.GetDatabaseBackupPermissions().canRead)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} Database Backup Settings");
      }
    }

    /// <summary>
    /// Checks that a user can update a Database Backup Settings configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanUpdateDatabaseBackupSettings(User curUser)
    {
      if (!curUser.GetDatabaseBackupPermissions().canUpdate)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} Database Backup Settings");
      }
    }

    /// <summary>
    /// Checks that a user can delete a Database Backup Settings configuration
    /// </summary>
    /// <param name="curUser">User to check for</param>
    internal static void UserCanDeleteDatabaseBackupSettings(User curUser)
    {
      if (!curUser.GetDatabaseBackupPermissions().canDelete)
      {
        throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} Database Backup Settings");
      }
    }

    #endregion
  }
}
