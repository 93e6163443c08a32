/*
 * Guards for business operations. Each method takes the acting user, asks the User model for a
 * permission object or a yes/no answer, and throws PermissionDeniedException with a readable
 * message when the needed flag is false. Most checks first replace a null user with an anonymous
 * one and let a user with HasElevatedPrivileges pass without the flag. The driver list, order
 * type, fleet, business unit, status code and driver tracking checks rely on the permission getter
 * alone. Callers run a check before the guarded work and let the exception stop it; the decimal-id
 * order read overload can instead return false.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using System;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks {
	internal static partial class UserAccessChecks {
		/// <summary>
		/// Substitutes User.CreateAnonymousUser() for a null user so later calls such as
		/// HasElevatedPrivileges and GetIdAsString have an object to run on; a non-null user is
		/// returned unchanged. Checks that call it treat a missing user exactly like the anonymous
		/// user.
		/// </summary>
		private static User UserOrDefault(User user) {
			return user ?? User.CreateAnonymousUser();
		}

		/// <summary>
		/// Generic CRUD check for an integer-keyed record. Elevated users return at once without
		/// calling permissionCheck; otherwise permissionCheck(id, curUser) supplies the flags and
		/// the action picks one. formatString receives the user id string as {0}, the id as {1} and
		/// the action description as {2}. Example: action UPDATE, id 42 and canUpdate false throws
		/// with 42 in the {1} slot.
		/// </summary>
		private static void ValidateUserAccessWithIntId(int id, User curUser, string formatString, PermissionEnums.PERMISSION_ACTION action, Func<int, User, UserAccessPermissions> permissionCheck) {
			curUser = UserOrDefault(curUser);
			if (!curUser.HasElevatedPrivileges) {
				UserAccessPermissions permissions = permissionCheck(id, curUser);
				bool hasAccess;
				switch (action) {
					case PermissionEnums.PERMISSION_ACTION.CREATE:
						hasAccess = permissions.canCreate;
						break;
					case PermissionEnums.PERMISSION_ACTION.READ:
						hasAccess = permissions.canRead;
						break;
					case PermissionEnums.PERMISSION_ACTION.UPDATE:
						hasAccess = permissions.canUpdate;
						break;
					case PermissionEnums.PERMISSION_ACTION.DELETE:
						hasAccess = permissions.canDelete;
						break;
					default:
						// Only the four CRUD values are mapped, so for a non-elevated user any
						// other action value ends in ArgumentOutOfRangeException rather than a
						// permission error.
						throw new ArgumentOutOfRangeException(nameof(action), action, null);
				}

				if (!hasAccess) {
					throw new PermissionDeniedException(string.Format(formatString, curUser.GetIdAsString(), id, action.GetDescription()));
				}
			}
		}

		/// <summary>
		/// The || short-circuits, so CanDeleteImportedOrders() is not called for elevated users.
		/// The message speaks of cancelling orders.
		/// </summary>
		internal static void UserCanDeleteImportedOrders(User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CanDeleteImportedOrders())) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to cancel orders", curUser.GetIdAsString()));
			}
		}

		/// <summary>
		/// The object-based order checks call OnDemandOrderIsAllowed(order), read one flag from the
		/// result, and put order.id in the message.
		/// </summary>
		internal static void UserCanReadOrder(OnDemandOrder order, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.OnDemandOrderIsAllowed(order).canRead)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to read order {1}.", curUser.GetIdAsString(), order.id));
			}
		}

		internal static void UserCanCreateOrder(OnDemandOrder order, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.OnDemandOrderIsAllowed(order).canCreate)) {
				throw new PermissionDeniedException(String.Format("User {0} does not have permission to create orders.", curUser.GetIdAsString()));
			}
		}

		internal static void UserCanUpdateOrder(OnDemandOrder order, User curUser) {
			curUser = UserOrDefault(curUser);
			// Permissions are fetched before the elevated check so their reason text is at hand
			// for the exception; the lookup therefore runs for elevated users too.
			UserAccessPermissions permissions = curUser.OnDemandOrderIsAllowed(order);

			if (!(curUser.HasElevatedPrivileges || permissions.canUpdate)) {
				string message = $"USER {curUser.GetIdAsString()} does not have permission to modify order {order.id}.";
				// A reason supplied by the permission object is appended after a space. A null
				// reason adds nothing, while an empty string adds only a trailing space.
				throw new PermissionDeniedException(message + (permissions.message == null ? string.Empty : " " + permissions.message));
			}
		}

		internal static void UserCanDeleteOrder(OnDemandOrder order, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.OnDemandOrderIsAllowed(order).canDelete)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to delete order {1}.", curUser.GetIdAsString(), order.id));
			}
		}

		/// <summary>
		/// Unlike the other checks, this one can report instead of throw. With throwException
		/// false, a denied user gets false; true means elevated or allowed. isRecurring chooses
		/// between RecurringOrderIsAllowed and OnDemandOrderIsAllowed, and the &amp;&amp;
		/// short-circuits so only one lookup runs. Example: a non-elevated user, isRecurring true,
		/// recurring canRead false and throwException false returns false.
		/// </summary>
		internal static bool UserCanReadOrder(decimal? orderId, User curUser, bool throwException = true, bool isRecurring = false)
		{
			curUser = UserOrDefault(curUser);
			if (!curUser.HasElevatedPrivileges) {
				if (!((!isRecurring && curUser.OnDemandOrderIsAllowed(orderId).canRead)||
					(isRecurring && curUser.RecurringOrderIsAllowed(orderId).canRead))) {
					if (throwException)
					{
						throw new PermissionDeniedException(string.Format("USER {0} does not have permission to read order {1}.", curUser.GetIdAsString(), orderId));
					}
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Elevated users return before any lookup. Otherwise isRecurring selects the recurring or
		/// on-demand permission lookup for orderId.
		/// </summary>
		internal static void UserCanUpdateOrder(decimal? orderId, User curUser, bool isRecurring = false) {
			curUser = UserOrDefault(curUser);
			if (curUser.HasElevatedPrivileges) {
				return;
			}

			UserAccessPermissions permissions;
			if (!isRecurring) {
				permissions = curUser.OnDemandOrderIsAllowed(orderId);
			}
			else {
				permissions = curUser.RecurringOrderIsAllowed(orderId);
			}

			if (!permissions.canUpdate) {
				// A non-empty reason from the permission object replaces the standard text
				// entirely, where the object overload appends it instead.
				string message = !permissions.message.IsNullOrEmpty()
					? permissions.message
					: String.Format("USER {0} does not have permission to modify order {1}.", curUser.GetIdAsString(), orderId);

				throw new PermissionDeniedException(message);
			}
		}

		/// <summary>
		/// Only the on-demand lookup is used; this overload takes no isRecurring flag.
		/// </summary>
		internal static void UserCanDeleteOrder(decimal? orderId, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.OnDemandOrderIsAllowed(orderId).canDelete)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to delete order {1}.", curUser.GetIdAsString(), orderId));
			}
		}

		internal static void UserCanCancelOrder(OnDemandOrder order, User curUser) {
			curUser = UserOrDefault(curUser);
			// Item1 says whether the order may be cancelled and Item2 carries an optional reason.
			// The tuple is computed before the elevated check, so the lookup runs for every
			// caller.
			Tuple<bool, string> orderIsCancellable = curUser.OnDemandOrderIsCancelable(order);
			if (!(curUser.HasElevatedPrivileges || orderIsCancellable.Item1)) {
				// A non-empty Item2 becomes the whole message; otherwise the default text, worded
				// as a modify failure, is used.
				string message = !orderIsCancellable.Item2.IsNullOrEmpty()
					? orderIsCancellable.Item2
					: String.Format("USER {0} does not have permission to modify order {1}.", curUser.GetIdAsString(), order.id);

				throw new PermissionDeniedException(message);
			}
		}

		/// <summary>
		/// Accessorial checks use one permission set from GetAccessorialPermissions() that is not
		/// tied to any record; elevated users skip the lookup.
		/// </summary>
		internal static void UserCanEditAccessorials(User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetAccessorialPermissions().canUpdate)) {
				throw new PermissionDeniedException($"The user {curUser.GetIdAsString()} does not have permission to edit accessorials");
			}
		}

		internal static void UserCanViewAccessorials(User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetAccessorialPermissions().canRead)) {
				throw new PermissionDeniedException($"The user {curUser.GetIdAsString()} does not have permission to view accessorials");
			}
		}

		internal static void UserCanAddAccessorials(User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetAccessorialPermissions().canCreate)) {
				throw new PermissionDeniedException($"The user {curUser.GetIdAsString()} does not have permission to create accessorials");
			}
		}

		/// <summary>
		/// Route stop checks come in two shapes, one taking the stop object and one an integer
		/// pkid, each passed to GetRouteStopPermissions. The action word in the message comes from
		/// the enum description.
		/// </summary>
		internal static void UserCanUpdateRouteStop(RouteStop stop, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetRouteStopPermissions(stop).canUpdate)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {1} route stop {2}", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription(), stop.id));
			}
		}

		internal static void UserCanCreateRouteStop(RouteStop stop, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetRouteStopPermissions(stop).canCreate)) {
				// The create message names no stop, since the stop may not have an id worth
				// showing yet.
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {1} route stops", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()));
			}
		}

		/// <summary>
		/// Same rule as the object overload, but the lookup and the message use the raw pkid.
		/// </summary>
		internal static void UserCanUpdateRouteStop(int pkid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetRouteStopPermissions(pkid).canUpdate)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {1} route stop {2}", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription(), pkid));
			}
		}

		internal static void UserCanDeleteRouteStop(int pkid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetRouteStopPermissions(pkid).canDelete)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {1} route stop {2}", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription(), pkid));
			}
		}

		internal static void UserCanReadRouteStop(int pkid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.GetRouteStopPermissions(pkid).canRead)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {1} route stop {2}", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription(), pkid));
			}
		}

		/// <summary>
		/// Customer checks test one flag of CustomerIsAllowed(custid). The format puts the id in
		/// slot {1} and a literal action word in slot {2}. Example: read on customer 7 yields "does
		/// not have permission to read customer 7".
		/// </summary>
		internal static void UserCanCreateCustomer(int custid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CustomerIsAllowed(custid).canCreate)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {2} customer {1}", curUser.GetIdAsString(), custid, "create"));
			}
		}

		internal static void UserCanReadCustomer(int custid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CustomerIsAllowed(custid).canRead)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {2} customer {1}", curUser.GetIdAsString(), custid, "read"));
			}
		}

		internal static void UserCanUpdateCustomer(int custid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CustomerIsAllowed(custid).canUpdate)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {2} customer {1}", curUser.GetIdAsString(), custid, "update"));
			}
		}

		internal static void UserCanDeleteCustomer(int custid, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CustomerIsAllowed(custid).canDelete)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {2} customer {1}", curUser.GetIdAsString(), custid, "delete"));
			}
		}

		/// <summary>
		/// Two gates run in order. The general driver read permission is checked first with no
		/// elevated bypass, so an elevated user without it is still refused. Access to this
		/// particular driver is checked second, and elevated users skip that gate.
		/// </summary>
		internal static void UserCanReadDriver(int driverId, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!curUser.GetDriverPermissions().canRead)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} drivers", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));

			if (!(curUser.HasElevatedPrivileges || curUser.DriverIsAllowed(driverId).canRead)) {
				throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {2} driver {1}", curUser.GetIdAsString(), driverId, PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));
			}
		}

		/// <summary>
		/// Only the tracking permission for this driver decides, with custId passed through
		/// unchanged, null included. HasElevatedPrivileges is not consulted.
		/// </summary>
		internal static void UserCanReadDriverTracking(int driverId, User curUser, int? custId = null)
		{
			curUser = UserOrDefault(curUser);
			if (!curUser.GetDriverTrackingPermissions(driverId, custId).canRead)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to access driver tracking", curUser.GetIdAsString()));
		}

		/// <summary>
		/// The first gate is waived when the user is a driver, so a driver without general driver
		/// update rights still reaches the per-driver check; everyone else needs canUpdate on the
		/// driver permissions. The second gate then requires elevation or
		/// DriverIsAllowed(driverId).canUpdate.
		/// </summary>
		internal static void UserCanUpdateDriver(int driverId, User curUser) {
		    curUser = UserOrDefault(curUser);
		    if (!curUser.IsDriver && !curUser.GetDriverPermissions().canUpdate)
		        throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} drivers", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));

		    if (!(curUser.HasElevatedPrivileges || curUser.DriverIsAllowed(driverId).canUpdate)) {
		        throw new PermissionDeniedException(String.Format("USER {0} does not have permission to {2} driver {1}", curUser.GetIdAsString(), driverId, PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));
		    }
		}

		/// <summary>
		/// The driver list checks look only at GetDriverPermissions(); the elevated flag plays no
		/// part.
		/// </summary>
		internal static void UserCanReadDrivers(User curUser) {
		    curUser = UserOrDefault(curUser);
		    if (!curUser.GetDriverPermissions().canRead)
		        throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} drivers", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));
		}

		internal static void UserCanUpdateDriver(User curUser) {
		    curUser = UserOrDefault(curUser);
		    if (!curUser.GetDriverPermissions().canUpdate)
		        throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} drivers", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));
		}

		/// <summary>
		/// The create and delete driver checks use curUser as passed, without going through
		/// UserOrDefault.
		/// </summary>
		internal static void UserCanCreateDrivers(User curUser) {
			if (!curUser.GetDriverPermissions().canCreate)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} drivers", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()));
		}

		internal static void UserCanDeleteDrivers(User curUser) {
			if (!curUser.GetDriverPermissions().canDelete)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} drivers", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()));
		}

		/// <summary>
		/// The photo and manifest checks leave the per-driver decision to the User model, and
		/// elevated users pass without that call.
		/// </summary>
		internal static void UserCanViewDriverPhoto(int driverId, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CanViewDriverPhoto(driverId))) {
				throw new PermissionDeniedException($"The user {curUser.GetIdAsString()} does not have permission to view the photo for driver {driverId}");
			}
		}

		internal static void UserCanViewDriverManifest(int driverId, User curUser) {
			curUser = UserOrDefault(curUser);
			if (!(curUser.HasElevatedPrivileges || curUser.CanViewDriverManifest(driverId))) {
				// The manifest message does not include the driver id.
				throw new PermissionDeniedException($"The user {curUser.GetIdAsString()} does not have permission to view manifests");
			}
		}

		/// <summary>
		/// The order type, fleet, business unit and status code checks share one pattern. Each
		/// fetches the type-level permission set, tests one CRUD flag, and throws with the action
		/// description in the message. curUser is used as passed, and elevation is not checked.
		/// </summary>
		internal static void UserCanCreateOrderTypes(User curUser) {
			if (!curUser.GetOrderTypePermissions().canCreate)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} order types", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()));
		}

		internal static void UserCanReadOrderTypes(User curUser) {
			if (!curUser.GetOrderTypePermissions().canRead)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} order types", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));
		}

		internal static void UserCanUpdateOrderTypes(User curUser) {
			if (!curUser.GetOrderTypePermissions().canUpdate)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} order types", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));
		}

		internal static void UserCanDeleteOrderTypes(User curUser) {
			if (!curUser.GetOrderTypePermissions().canDelete)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} order types", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()));
		}

		/// <summary>
		/// The fleet checks follow the same pattern, using GetFleetPermissions().
		/// </summary>
		internal static void UserCanCreateFleets(User curUser) {
			if (!curUser.GetFleetPermissions().canCreate)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} fleets", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()));
		}

		internal static void UserCanReadFleets(User curUser) {
			if (!curUser.GetFleetPermissions().canRead)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} fleets", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));
		}

		internal static void UserCanUpdateFleets(User curUser) {
			if (!curUser.GetFleetPermissions().canUpdate)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} fleets", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));
		}

		internal static void UserCanDeleteFleets(User curUser) {
			if (!curUser.GetFleetPermissions().canDelete)
				throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} fleets", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()));
		}

        /// <summary>
        /// The business unit checks follow the same pattern, using GetBusinessUnitPermissions().
        /// </summary>
        internal static void UserCanCreateBusinessUnits(User curUser) {
            if (!curUser.GetBusinessUnitPermissions().canCreate)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} business units", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()));
        }

        internal static void UserCanReadBusinessUnits(User curUser) {
            if (!curUser.GetBusinessUnitPermissions().canRead)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} business units", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));
        }

        internal static void UserCanUpdateBusinessUnits(User curUser) {
            if (!curUser.GetBusinessUnitPermissions().canUpdate)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} business units", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));
        }

        internal static void UserCanDeleteBusinessUnits(User curUser) {
            if (!curUser.GetBusinessUnitPermissions().canDelete)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} business units", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()));
        }
        
        /// <summary>
        /// The status code checks follow the same pattern, using GetStatusCodePermissions().
        /// </summary>
        internal static void UserCanCreateStatusCodes(User curUser)
        {
            if (!curUser.GetStatusCodePermissions().canCreate)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} status codes", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()));
        }

        internal static void UserCanReadStatusCodes(User curUser)
        {
            if (!curUser.GetStatusCodePermissions().canRead)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} status codes", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.READ.GetDescription()));
        }

        internal static void UserCanUpdateStatusCodes(User curUser)
        {
            if (!curUser.GetStatusCodePermissions().canUpdate)
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} status codes", curUser.GetIdAsString(), PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()));
        }
    }
}
