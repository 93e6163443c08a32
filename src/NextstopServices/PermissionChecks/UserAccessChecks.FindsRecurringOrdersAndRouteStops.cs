/*
 * These are guard methods that callers run before an action. Each one asks the given User for a
 * permission and throws PermissionDeniedException when it is missing; when it is present, the
 * method simply returns. Some methods read a single boolean from the User. Others fetch a whole
 * create/read/update/delete result and test one flag of it. Failure messages begin with "USER" and
 * the user's id, and where a PERMISSION_ACTION is involved they use that enum value's description,
 * so the wording of these messages lives in the enum rather than here. The class keeps no state,
 * so the guards can be called in any order and as often as needed.
 */
using System.Collections.Generic;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.FindEnums;
using static LordeVan.MiddleTier.Enums.PermissionEnums;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
	internal static partial class UserAccessChecks
	{
		/// <summary>
		/// Passes all four requested rerate options to GetBulkReratePermissions at once. Only the
		/// canCreate flag of its result decides whether the wizard may run. The four out flags are
		/// read only on denial, to build the message. For example, if canCreate is false and only
		/// canRerateBase and canRerateLocked come back false, the message ends with "Base Rate,
		/// Locked Rates".
		/// </summary>
		internal static void UserCanRunBulkRerateWizard(User curUser, bool rerateBase, bool rerateItems, bool rerateSurcharges, bool rerateLocked)
		{
			// These four flags have no initial value because the out arguments below must assign
			// them before the method returns.
			bool canRerateBase;
			bool canRerateItems;
			bool canRerateSurcharges;
			bool canRerateLocked;

			// The early return means a permitted call does no further work and builds no list.
			if (curUser.GetBulkReratePermissions(
				rerateBase,
				rerateItems,
				rerateSurcharges,
				rerateLocked,
				out canRerateBase,
				out canRerateItems,
				out canRerateSurcharges,
				out canRerateLocked
			).canCreate) return;

			// Names are added in a fixed order (base, items, surcharges, locked), so the message
			// always lists them in that order. If canCreate was false but every out flag came back
			// true, the list stays empty and nothing follows the colon in the message.
			var missingPermissions = new List<string>();
			if (!canRerateBase) missingPermissions.Add("Base Rate");
			if (!canRerateItems) missingPermissions.Add("Items/Re-calculate Distance");
			if (!canRerateSurcharges) missingPermissions.Add("Surcharges");
			if (!canRerateLocked) missingPermissions.Add("Locked Rates");

			throw new PermissionDeniedException(
				$"USER {curUser.GetIdAsString()} does not have permission to run bulk order rerate wizard with the following options: {string.Join(", ", missingPermissions)}");
		}

		/// <summary>
		/// The FIND_OPTIONS value is passed straight to CanRunFindsForTable. The same value's
		/// GetDescription text names the table in the error, so each find table can be allowed or
		/// refused on its own.
		/// </summary>
		internal static void UserCanRunFindsForTable(User curUser, FIND_OPTIONS table)
		{
			if (!curUser.CanRunFindsForTable(table))
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to run {table.GetDescription()} finds");
		}

		/// <summary>
		/// The four advanced-find guards follow one pattern. Each one fetches the full
		/// advanced-find permission result and tests only the flag for its own action. Checking
		/// read access therefore does not also require create access.
		/// </summary>
		internal static void UserCanReadAdvancedFinds(User curUser)
		{
			var permissions = curUser.GetAdvancedFindPermissions();
			if (!permissions.canRead)
			{
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} advanced finds");
			}
		}

		/// <summary>
		/// Tests only canCreate from the advanced-find permission result; the message uses the
		/// CREATE action description.
		/// </summary>
		internal static void UserCanCreateAdvancedFinds(User curUser)
		{
			var permissions = curUser.GetAdvancedFindPermissions();
			if (!permissions.canCreate)
			{
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} advanced finds");
			}
		}

		/// <summary>
		/// Same pattern as the read and create guards, but it tests canUpdate.
		/// </summary>
		internal static void UserCanUpdateAdvancedFinds(User curUser)
		{
			var permissions = curUser.GetAdvancedFindPermissions();
			if (!permissions.canUpdate)
			{
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} advanced finds");
			}
		}

		/// <summary>
		/// Same pattern as the guards above, but it tests canDelete.
		/// </summary>
		internal static void UserCanDeleteAdvancedFinds(User curUser)
		{
			var permissions = curUser.GetAdvancedFindPermissions();
			if (!permissions.canDelete)
			{
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} advanced finds");
			}
		}

		/// <summary>
		/// Denial is decided only by CanSetInetUserTempPassword. The message words the action with
		/// the CREATE description.
		/// </summary>
		internal static void UserCanSetTempPasswordForInetUser(User curUser)
		{

			if (!curUser.CanSetInetUserTempPassword())
			{
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} temporary password for Internet Users");
			}
		}

		/// <summary>
		/// The message is built before the check is made, so GetIdAsString runs even when the user
		/// is allowed. A non-null customMsg replaces the whole message, user id included. Passing
		/// null gives the default text with the UPDATE description.
		/// </summary>
		internal static void UserCanChangePassword(User curUser, string customMsg = null)
		{
			var msg = customMsg ?? $"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} their password";

			if (!curUser.CanChangePassword())
			{
				throw new PermissionDeniedException(msg);
			}
		}

		/// <summary>
		/// The optional addressId is passed to GetAddressBookPermissions unchanged, null included,
		/// and only canRead of the result is tested. The other three address guards below pass the
		/// id the same way and differ only in which flag they test.
		/// </summary>
		internal static void UserCanReadInetAddresses(User curUser, int? addressId = null)
		{
			var hasPermission = curUser.GetAddressBookPermissions(addressId).canRead;
			if (!hasPermission)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} addresses");
		}

		/// <summary>
		/// Uses the same address-book lookup as the read guard, with the same addressId handling,
		/// but denies when canCreate is false.
		/// </summary>
		internal static void UserCanCreateInetAddresses(User curUser, int? addressId = null)
		{
			var hasPermission = curUser.GetAddressBookPermissions(addressId).canCreate;
			if (!hasPermission)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} addresses");
		}

		/// <summary>
		/// Uses the same lookup again and denies when canUpdate is false for the given addressId,
		/// or for null when none is supplied.
		/// </summary>
		internal static void UserCanUpdateInetAddresses(User curUser, int? addressId = null)
		{
			var hasPermission = curUser.GetAddressBookPermissions(addressId).canUpdate;
			if (!hasPermission)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} addresses");
		}

		/// <summary>
		/// Uses the same lookup again and denies when canDelete is false.
		/// </summary>
		internal static void UserCanDeleteInetAddresses(User curUser, int? addressId = null)
		{
			var hasPermission = curUser.GetAddressBookPermissions(addressId).canDelete;
			if (!hasPermission)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} addresses");
		}

		/// <summary>
		/// A single boolean decides this guard, with no action description. The error speaks of
		/// "query results" rather than finds.
		/// </summary>
		internal static void UserCanExportFindResults(User curUser)
		{
			if (!curUser.CanExportFindResults())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to export query results");
		}

		/// <summary>
		/// Emailing results is checked separately from exporting, so passing one of these guards
		/// says nothing about the other.
		/// </summary>
		internal static void UserCanEmailFindResults(User curUser)
		{
			if (!curUser.CanEmailFindResults())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to email query results");
		}

		/// <summary>
		/// Decided only by CanAccessFindSubscriptions, with no separate read or write distinction.
		/// </summary>
		internal static void UserCanAccessFindSubscriptions(User curUser)
		{
			if (!curUser.CanAccessFindSubscriptions())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to access query definition subscriptions");
		}

		/// <summary>
		/// The recurring-order guards each call GetRecurringOrderPermissions afresh and test one
		/// flag of the result.
		/// </summary>
		internal static void UserCanReadRecurringOrders(User curUser)
		{
			var canRead = curUser.GetRecurringOrderPermissions().canRead;
			if (!canRead)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} recurring orders");
		}

		/// <summary>
		/// Tests canCreate from a fresh call to GetRecurringOrderPermissions.
		/// </summary>
		internal static void UserCanCreateRecurringOrders(User curUser)
		{
			var canCreate = curUser.GetRecurringOrderPermissions().canCreate;
			if (!canCreate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} recurring orders");
		}

		/// <summary>
		/// Tests canUpdate from a fresh call to GetRecurringOrderPermissions.
		/// </summary>
		internal static void UserCanUpdateRecurringOrders(User curUser)
		{
			var canUpdate = curUser.GetRecurringOrderPermissions().canUpdate;
			if (!canUpdate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} recurring orders");
		}

		/// <summary>
		/// Tests canDelete from a fresh call to GetRecurringOrderPermissions.
		/// </summary>
		internal static void UserCanDeleteRecurringOrders(User curUser)
		{
			var canDelete = curUser.GetRecurringOrderPermissions().canDelete;
			if (!canDelete)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} recurring orders");
		}

		/// <summary>
		/// Editing rates is a separate boolean from the recurring-order update flag, so a caller
		/// that needs both must call both guards.
		/// </summary>
		internal static void UserCanEditRecurringOrderRates(User curUser)
		{
			if (!curUser.CanEditRecurringOrderRates())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit recurring order rates");
		}

		/// <summary>
		/// Item quantity edits are checked on their own boolean, independent of the rate and update
		/// checks.
		/// </summary>
		internal static void UserCanEditRecurringOrderItemQty(User curUser)
		{
			if (!curUser.CanEditRecurringOrderItemQty())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit recurring order item quantities");
		}

		/// <summary>
		/// Decided only by CanAccessAdjustStopTimesWizard.
		/// </summary>
		internal static void UserCanAccessAdjustStopTimesWizard(User curUser)
		{
			if (!curUser.CanAccessAdjustStopTimesWizard())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to access adjust stop times wizard");
		}

		/// <summary>
		/// The message-format guards each fetch GetMessageFormatPermissions and test one flag; this
		/// one tests canCreate.
		/// </summary>
		internal static void UserCanCreateMessageFormats(User curUser)
		{
			var canCreate = curUser.GetMessageFormatPermissions().canCreate;
			if (!canCreate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} message formats");
		}

		/// <summary>
		/// Tests canRead of the message-format permissions.
		/// </summary>
		internal static void UserCanReadMessageFormats(User curUser)
		{
			var canRead = curUser.GetMessageFormatPermissions().canRead;
			if (!canRead)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} message formats");
		}

		/// <summary>
		/// Tests canUpdate of the message-format permissions.
		/// </summary>
		internal static void UserCanUpdateMessageFormats(User curUser)
		{
			var canUpdate = curUser.GetMessageFormatPermissions().canUpdate;
			if (!canUpdate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} message formats");
		}

		/// <summary>
		/// Tests canDelete of the message-format permissions.
		/// </summary>
		internal static void UserCanDeleteMessageFormats(User curUser)
		{
			var canDelete = curUser.GetMessageFormatPermissions().canDelete;
			if (!canDelete)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} message formats");
		}

		/// <summary>
		/// Only posted stops are covered here. Invoiced stops have their own guard below.
		/// </summary>
		internal static void UserCanDeletePostedRouteStops(User curUser)
		{
			if (!curUser.CanDeletePostedRouteStops())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} posted route stops");
		}

		/// <summary>
		/// Denial is decided by CanEditInvoicedRouteStops, so any user allowed to edit invoiced
		/// route stops also passes this delete check. The message uses the DELETE description.
		/// </summary>
		internal static void UserCanDeleteInvoicedRouteStops(User curUser)
		{
			if (!curUser.CanEditInvoicedRouteStops())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} invoiced route stops");
		}

		/// <summary>
		/// Decided only by CanToggleActivityRouteStops.
		/// </summary>
		internal static void UserCanToggleActivityRouteStops(User curUser)
		{
			if (!curUser.CanToggleActivityRouteStops())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to change the activity for route stops");
		}

		/// <summary>
		/// Decided only by CanEditRouteStopUserFields.
		/// </summary>
		internal static void UserCanEditRouteStopUserFields(User curUser)
		{
			if (!curUser.CanEditRouteStopUserFields())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit the user fields for route stops");
		}

		/// <summary>
		/// Works like the other single-boolean guards even though its name lacks the "UserCan"
		/// prefix.
		/// </summary>
		internal static void CanEditRouteStopPiecesAndWeight(User curUser)
		{
			if (!curUser.CanEditRouteStopPiecesWeight())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit pieces and weight for route stops");
		}

		/// <summary>
		/// Decided only by CanEditRouteStopItemQuantities, which is separate from the
		/// pieces-and-weight flag above.
		/// </summary>
		internal static void CanEditRouteStopItemQuantities(User curUser)
		{
			if (!curUser.CanEditRouteStopItemQuantities())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit the item quantities for route stops");
		}

		/// <summary>
		/// The route-sort-rule guards each fetch GetRouteSortRulePermissions and test one flag;
		/// this one tests canCreate.
		/// </summary>
		internal static void UserCanCreateRouteSortRules(User curUser)
		{
			var canCreate = curUser.GetRouteSortRulePermissions().canCreate;
			if (!canCreate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} route sort rules");
		}

		/// <summary>
		/// Tests canRead of the route-sort-rule permissions.
		/// </summary>
		internal static void UserCanReadRouteSortRules(User curUser)
		{
			var canRead = curUser.GetRouteSortRulePermissions().canRead;
			if (!canRead)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} route sort rules");
		}

		/// <summary>
		/// Tests canUpdate of the route-sort-rule permissions.
		/// </summary>
		internal static void UserCanUpdateRouteSortRules(User curUser)
		{
			var canUpdate = curUser.GetRouteSortRulePermissions().canUpdate;
			if (!canUpdate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} route sort rules");
		}

		/// <summary>
		/// Tests canDelete of the route-sort-rule permissions.
		/// </summary>
		internal static void UserCanDeleteRouteSortRules(User curUser)
		{
			var canDelete = curUser.GetRouteSortRulePermissions().canDelete;
			if (!canDelete)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} route sort rules");
		}

		/// <summary>
		/// The vehicle guards each fetch GetVehiclePermissions and test one flag; this one tests
		/// canCreate.
		/// </summary>
		internal static void CanCreateVehicles(User curUser)
		{
			var canCreate = curUser.GetVehiclePermissions().canCreate;
			if (!canCreate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} vehicles");
		}

		/// <summary>
		/// Tests canRead of the vehicle permissions.
		/// </summary>
		internal static void CanReadVehicles(User curUser)
		{
			var canRead = curUser.GetVehiclePermissions().canRead;
			if (!canRead)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} vehicles");
		}

		/// <summary>
		/// Tests canUpdate of the vehicle permissions.
		/// </summary>
		internal static void CanUpdateVehicles(User curUser)
		{
			var canUpdate = curUser.GetVehiclePermissions().canUpdate;
			if (!canUpdate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} vehicles");
		}

		/// <summary>
		/// Tests canDelete of the vehicle permissions.
		/// </summary>
		internal static void CanDeleteVehicles(User curUser)
		{
			var canDelete = curUser.GetVehiclePermissions().canDelete;
			if (!canDelete)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} vehicles");
		}

		/// <summary>
		/// The zone guards each fetch GetZonePermissions and test one flag; this one tests
		/// canCreate.
		/// </summary>
		internal static void CanCreateZones(User curUser)
		{
			var canCreate = curUser.GetZonePermissions().canCreate;
			if (!canCreate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} zones");
		}

		/// <summary>
		/// Tests canRead of the zone permissions.
		/// </summary>
		internal static void CanReadZones(User curUser)
		{
			var canRead = curUser.GetZonePermissions().canRead;
			if (!canRead)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} zones");
		}

		/// <summary>
		/// Tests canUpdate of the zone permissions.
		/// </summary>
		internal static void CanUpdateZones(User curUser)
		{
			var canUpdate = curUser.GetZonePermissions().canUpdate;
			if (!canUpdate)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} zones");
		}

		/// <summary>
		/// Tests canDelete of the zone permissions.
		/// </summary>
		internal static void CanDeleteZones(User curUser)
		{
			var canDelete = curUser.GetZonePermissions().canDelete;
			if (!canDelete)
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to {PERMISSION_ACTION.DELETE.GetDescription()} zones");
		}

		/// <summary>
		/// Decided only by CanReadShippingLabels, with fixed message text.
		/// </summary>
		internal static void CanReadShippingLabels(User curUser)
		{
			if (!curUser.CanReadShippingLabels())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to read Shipping Labels");
		}

		/// <summary>
		/// Decided only by CanSearchContractStopsByAddress.
		/// </summary>
		internal static void CanSearchContractStopsByAddress(User curUser)
		{
			if (!curUser.CanSearchContractStopsByAddress())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to search Contract Stops by address");
		}

		/// <summary>
		/// One boolean covers both the enforcement level and the alert messages, as the error text
		/// states.
		/// </summary>
		internal static void UserCanEditContractAlertMessages(User curUser)
		{
			if (!curUser.CanEditContractAlertMessages())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit contract alert enforcement level or messages");
		}

		/// <summary>
		/// Decided only by CanEditContractStopsList.
		/// </summary>
		internal static void UserCanEditContractStopsList(User curUser)
		{
			if (!curUser.CanEditContractStopsList())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to edit contract stops lists");
		}

		/// <summary>
		/// Decided only by CanAccessContractStopAlerts. The message says "access" rather than
		/// "permission".
		/// </summary>
		internal static void UserCanAccessContractStopAlerts(User curUser)
		{
			if (!curUser.CanAccessContractStopAlerts())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have access to contract stop alerts");
		}

		/// <summary>
		/// The flight-manifest guards cover read, create and update only, each reading one flag
		/// from GetNextFlightManifestPermissions. This group names its parameter user rather than
		/// curUser.
		/// </summary>
		internal static void UserCanReadFlightManifests(User user)
		{
			var canRead = user.GetNextFlightManifestPermissions().canRead;
			if (!canRead)
				throw new PermissionDeniedException(
					$"USER {user.GetIdAsString()} does not have permission to {PERMISSION_ACTION.READ.GetDescription()} flight manifests");
		}

		/// <summary>
		/// Tests canCreate from GetNextFlightManifestPermissions.
		/// </summary>
		internal static void UserCanCreateFlightManifests(User user)
		{
			var canCreate = user.GetNextFlightManifestPermissions().canCreate;
			if (!canCreate)
				throw new PermissionDeniedException(
					$"USER {user.GetIdAsString()} does not have permission to {PERMISSION_ACTION.CREATE.GetDescription()} flight manifests");
		}

		/// <summary>
		/// Tests canUpdate from GetNextFlightManifestPermissions.
		/// </summary>
		internal static void UserCanUpdateFlightManifests(User user)
		{
			var canUpdate = user.GetNextFlightManifestPermissions().canUpdate;
			if (!canUpdate)
				throw new PermissionDeniedException(
					$"USER {user.GetIdAsString()} does not have permission to {PERMISSION_ACTION.UPDATE.GetDescription()} flight manifests");
		}

		/// <summary>
		/// This is the general settings check. The overload below checks one setting by id.
		/// </summary>
		internal static void UserCanAccessApplicationSettings(User curUser)
		{
			if (!curUser.CanAccessApplicationSettings())
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to access application settings");
		}

		/// <summary>
		/// Unlike every other guard here, this one takes the id before the user. The id goes both
		/// to CanAccessApplicationSetting and into the message, so a denial for setting 12 reads
		/// "access application setting 12".
		/// </summary>
		internal static void UserCanAccessApplicationSetting(int id, User curUser)
		{
			if (!curUser.CanAccessApplicationSetting(id))
				throw new PermissionDeniedException(
					$"USER {curUser.GetIdAsString()} does not have permission to access application setting {id}");
		}
	}
}
