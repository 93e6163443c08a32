/*
 * Gate checks that either return quietly or throw PermissionDeniedException, one for each resource
 * kind and action (create, read, update, delete). Most methods ask the User for a permission set
 * for their resource and test one boolean flag on it. Callers run them before doing the work and
 * rely on the exception to stop it. Only the human resource checks return early for users with
 * HasElevatedPrivileges, and their per-worker forms run the collection-wide check before the
 * worker-specific one. Manifest checks choose between order and flight manifest permissions by
 * manifest type, and list checks repeat the single-item check for each id.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Exceptions;
using System.Collections.Generic;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    static internal partial class UserAccessChecks
    {
        /// <summary>
        /// Elevated users pass at once. Otherwise the collection-wide update check runs first, so a
        /// user without general update rights is refused with the "human resources" message before
        /// the permission set for workerId is fetched. Both checks must pass for the method to
        /// return.
        /// </summary>
        internal static void UserCanUpdateHumanResource(User curUser, int workerId)
        {
            if (curUser.HasElevatedPrivileges)
                return;

            UserCanUpdateHumanResources(curUser);
            // Passing workerId asks for the permission set for that one worker, while the
            // collection check passes null. The two flags are tested separately, so holding
            // general update rights does not by itself let a user through here.
            if (!curUser.GetHumanResourcePermissions(workerId).canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} human resource {workerId}");
        }

        /// <summary>
        /// Collection-level update gate, also the first step of UserCanUpdateHumanResource. On
        /// refusal the message reads "USER &lt;id&gt; does not have permission to &lt;UPDATE
        /// description&gt; human resources". The action text comes from the GetDescription
        /// extension on the enum value.
        /// </summary>
        internal static void UserCanUpdateHumanResources(User curUser)
        {
            if (curUser.HasElevatedPrivileges)
                return;

            // Passes null where the per-worker variant passes workerId, so the outcome here cannot
            // vary by worker.
            if (!curUser.GetHumanResourcePermissions(null).canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} human resources");
        }

        /// <summary>
        /// Same two-stage order as the update check: elevated bypass, then general delete rights,
        /// then delete rights for workerId. The first failing stage decides which message the
        /// exception carries.
        /// </summary>
        internal static void UserCanDeleteHumanResource(User curUser, int workerId)
        {
            if (curUser.HasElevatedPrivileges)
                return;

            UserCanDeleteHumanResources(curUser);
            if (!curUser.GetHumanResourcePermissions(workerId).canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} human resource {workerId}");
        }

        /// <summary>
        /// Collection-level delete gate, reused as the first stage of UserCanDeleteHumanResource.
        /// </summary>
        internal static void UserCanDeleteHumanResources(User curUser)
        {
            if (curUser.HasElevatedPrivileges)
                return;

            if (!curUser.GetHumanResourcePermissions(null).canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} human resources");
        }

        /// <summary>
        /// From here to the end of the file no check consults HasElevatedPrivileges. The single
        /// flag on the returned permission set decides the outcome.
        /// </summary>
        internal static void UserCanCreateParcelTypes(User curUser)
        {
            // GetParcelTypePermissions takes no argument, so these checks grant or refuse parcel
            // types as a whole rather than a single record.
            if (!curUser.GetParcelTypePermissions().canCreate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} parcel types");
        }

        /// <summary>
        /// Read gate for parcel types; same flag-then-throw shape as the create check above.
        /// </summary>
        internal static void UserCanReadParcelTypes(User curUser)
        {
            if (!curUser.GetParcelTypePermissions().canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} parcel types");
        }

        internal static void UserCanUpdateParcelTypes(User curUser)
        {
            if (!curUser.GetParcelTypePermissions().canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} parcel types");
        }

        internal static void UserCanDeleteParcelTypes(User curUser)
        {
            if (!curUser.GetParcelTypePermissions().canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} parcel types");
        }

        /// <summary>
        /// Image checks follow the same one-flag pattern. Each method calls GetImagePermissions
        /// itself, so checking several actions means several calls.
        /// </summary>
        internal static void UserCanDeleteImages(User curUser)
        {
            if (!curUser.GetImagePermissions().canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} images");
        }

        internal static void UserCanUpdateImages(User curUser)
        {
            if (!curUser.GetImagePermissions().canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} images");
        }

        internal static void UserCanCreateImages(User curUser)
        {
            if (!curUser.GetImagePermissions().canCreate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} images");
        }

        internal static void UserCanReadImages(User curUser)
        {
            if (!curUser.GetImagePermissions().canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} images");
        }

        /// <summary>
        /// ON_DEMAND manifests are governed by order permissions, every other manifest type by
        /// flight manifest permissions. For example, ON_DEMAND leads to UserCanUpdateOrders and a
        /// test of canUpdate on the order set, while any other value goes to
        /// UserCanUpdateFlightManifests. A new manifest type therefore falls into the flight
        /// manifest branch.
        /// </summary>
        internal static void UserCanUpdateFlightOrManifests(User curUser, NextFlightEnums.MANIFEST_TYPE manifestType)
        {
            if (manifestType == NextFlightEnums.MANIFEST_TYPE.ON_DEMAND)
            {
                UserCanUpdateOrders(curUser);
            }
            else
            {
                UserCanUpdateFlightManifests(curUser);
            }
        }

        /// <summary>
        /// Same routing for creation: ON_DEMAND tests canCreate on orders, and all other types go
        /// to UserCanCreateFlightManifests.
        /// </summary>
        internal static void UserCanCreateFlightOrManifest(User curUser, NextFlightEnums.MANIFEST_TYPE manifestType)
        {
            if (manifestType == NextFlightEnums.MANIFEST_TYPE.ON_DEMAND)
            {
                UserCanCreateOrders(curUser);
            }
            else
            {
                UserCanCreateFlightManifests(curUser);
            }
        }

        /// <summary>
        /// The order checks are the targets of the ON_DEMAND branches above. Changing them also
        /// changes who may create or update on-demand manifests.
        /// </summary>
        internal static void UserCanCreateOrders(User curUser)
        {
            if (!curUser.GetOrderPermissions().canCreate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} orders");
        }

        internal static void UserCanReadOrders(User curUser)
        {
            if (!curUser.GetOrderPermissions().canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} orders");
        }

        internal static void UserCanUpdateOrders(User curUser)
        {
            if (!curUser.GetOrderPermissions().canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} orders");
        }

        internal static void UserCanDeleteOrders(User curUser)
        {
            if (!curUser.GetOrderPermissions().canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} orders");
        }

        /// <summary>
        /// Parcel item checks test one flag on a permission set that takes no argument, like the
        /// parcel type checks.
        /// </summary>
        internal static void UserCanCreateParcelItems(User curUser)
        {
            if (!curUser.GetParcelItemPermissions().canCreate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} parcel items");
        }

        internal static void UserCanReadParcelItems(User curUser)
        {
            if (!curUser.GetParcelItemPermissions().canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} parcel items");
        }

        internal static void UserCanUpdateParcelItems(User curUser)
        {
            if (!curUser.GetParcelItemPermissions().canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} parcel items");
        }

        internal static void UserCanDeleteParcelItems(User curUser)
        {
            if (!curUser.GetParcelItemPermissions().canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} parcel items");
        }

        /// <summary>
        /// Create passes the whole ParcelAssignmentItem to GetParcelAssignmentItemPermissions,
        /// while read, update and delete pass only an id. Here item.id appears only in the message.
        /// </summary>
        internal static void UserCanCreateParcelAssignmentItem(ParcelAssignmentItem item, User curUser)
        {
            if (!curUser.GetParcelAssignmentItemPermissions(item).canCreate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} parcel assignment item {item.id}");
        }

        /// <summary>
        /// Single-item read check; the two list methods below are built on this one and on the
        /// delete check.
        /// </summary>
        internal static void UserCanReadParcelAssignmentItem(int itemId, User curUser)
        {
            if (!curUser.GetParcelAssignmentItemPermissions(itemId).canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} parcel assignment item {itemId}");
        }

        /// <summary>
        /// Runs UserCanReadParcelAssignmentItem for each id in list order. The first refused id
        /// throws and leaves the rest unchecked. An empty list passes with no lookup, and a null
        /// list throws NullReferenceException from the foreach. Example: for ids [4, 9] where only
        /// 9 is unreadable, 4 passes and the exception names item 9.
        /// </summary>
        internal static void UserCanReadParcelAssignmentItems(List<int> itemIds, User curUser)
        {
            foreach (var itemId in itemIds)
                UserCanReadParcelAssignmentItem(itemId, curUser);
        }

        /// <summary>
        /// Asks for the permission set of the parent parcel assignment rather than of single items.
        /// One check covers reading all items under parcelAssignmentId.
        /// </summary>
        internal static void UserCanReadParcelAssignmentItemsForAssignment(int parcelAssignmentId, User curUser)
        {
            if (!curUser.GetParcelAssignmentItemPermissionsByAssignment(parcelAssignmentId).canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} parcel assignment items for parcel assignment {parcelAssignmentId}");
        }

        /// <summary>
        /// Update needs two grants: canUpdate on the item itself, looked up by item.id, and
        /// canUpdate on its parent assignment, looked up by item.parcelAssignmentId. The item check
        /// runs first, so a user refused on both sees the item message. A user allowed on the item
        /// but not on the assignment is still refused by the second check.
        /// </summary>
        internal static void UserCanUpdateParcelAssignmentItem(ParcelAssignmentItem item, User curUser)
        {
            if (!curUser.GetParcelAssignmentItemPermissions(item.id).canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} parcel assignment item {item.id}");
            if (!curUser.GetParcelAssignmentItemPermissionsByAssignment(item.parcelAssignmentId).canUpdate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} parcel assignment items for parcel assignment {item.parcelAssignmentId}");
        }

        /// <summary>
        /// Delete tests only the item's own permission set; unlike update, the parent assignment is
        /// not consulted.
        /// </summary>
        internal static void UserCanDeleteParcelAssignmentItem(int itemId, User curUser)
        {
            if (!curUser.GetParcelAssignmentItemPermissions(itemId).canDelete)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} parcel assignment item {itemId}");
        }

        /// <summary>
        /// Same per-id loop as the read list check. It stops at the first refused id, and an empty
        /// list passes.
        /// </summary>
        internal static void UserCanDeleteParcelAssignmentItems(List<int> itemIds, User curUser)
        {
            foreach (var itemId in itemIds)
                UserCanDeleteParcelAssignmentItem(itemId, curUser);
        }

        /// <summary>
        /// Depot checks wrap the throw in braces but behave like the unbraced checks: one flag, one
        /// exception, no elevated bypass.
        /// </summary>
        internal static void UserCanReadDepots(User curUser)
        {
            if (!curUser.GetDepotPermissions().canRead)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} depots");
            }
        }

        internal static void UserCanCreateDepots(User curUser)
        {
            if (!curUser.GetDepotPermissions().canCreate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} depots");
            }
        }

        internal static void UserCanUpdateDepots(User curUser)
        {
            if (!curUser.GetDepotPermissions().canUpdate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} depots");
            }
        }

        internal static void UserCanDeleteDepots(User curUser)
        {
            if (!curUser.GetDepotPermissions().canDelete)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} depots");
            }
        }

        /// <summary>
        /// Customer type checks follow the depot shape. Each action maps to the flag of the same
        /// name on GetCustomerTypePermissions.
        /// </summary>
        internal static void UserCanReadCustomerTypes(User curUser)
        {
            if (!curUser.GetCustomerTypePermissions().canRead)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} customer types");
            }
        }

        internal static void UserCanCreateCustomerTypes(User curUser)
        {
            if (!curUser.GetCustomerTypePermissions().canCreate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} customer types");
            }
        }

        internal static void UserCanUpdateCustomerTypes(User curUser)
        {
            if (!curUser.GetCustomerTypePermissions().canUpdate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} customer types");
            }
        }

        internal static void UserCanDeleteCustomerTypes(User curUser)
        {
            if (!curUser.GetCustomerTypePermissions().canDelete)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} customer types");
            }
        }

        /// <summary>
        /// Sales tax read gate; the create, update and delete variants below differ only in the
        /// flag tested and the action named in the message.
        /// </summary>
        internal static void UserCanReadSalesTaxes(User curUser)
        {
            if (!curUser.GetSalesTaxPermissions().canRead)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} sales taxes");
            }
        }
        internal static void UserCanCreateSalesTaxes(User curUser)
        {
            if (!curUser.GetSalesTaxPermissions().canCreate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} sales taxes");
            }
        }
        internal static void UserCanUpdateSalesTaxes(User curUser)
        {
            if (!curUser.GetSalesTaxPermissions().canUpdate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} sales taxes");
            }
        }
        internal static void UserCanDeleteSalesTaxes(User curUser)
        {
            if (!curUser.GetSalesTaxPermissions().canDelete)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} sales taxes");
            }
        }


        /// <summary>
        /// Customer source checks test the flag matching their action on
        /// GetCustomerSourcePermissions and throw with the action's description.
        /// </summary>
        internal static void UserCanReadCustomerSources(User curUser)
        {
            if (!curUser.GetCustomerSourcePermissions().canRead)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} customer source");
            }
        }

        internal static void UserCanCreateCustomerSources(User curUser)
        {
            if (!curUser.GetCustomerSourcePermissions().canCreate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} customer source");
            }
        }

        internal static void UserCanUpdateCustomerSources(User curUser)
        {
            if (!curUser.GetCustomerSourcePermissions().canUpdate)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} customer source");
            }
        }

        internal static void UserCanDeleteCustomerSources(User curUser)
        {
            if (!curUser.GetCustomerSourcePermissions().canDelete)
            {
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} customer source");
            }
        }

        /// <summary>
        /// Read and create gates for Inet users, each testing one flag on GetInetUsersPermissions
        /// with no elevated bypass.
        /// </summary>
        internal static void UserCanReadInetUsers(User curUser)
        {
            if (!curUser.GetInetUsersPermissions().canRead)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} Inet users");
        }

        internal static void UserCanCreateInetUsers(User curUser)
        {
            if (!curUser.GetInetUsersPermissions().canCreate)
                throw new PermissionDeniedException($"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} Inet users");
        }
    }
}
