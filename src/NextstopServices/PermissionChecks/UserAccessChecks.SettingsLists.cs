/*
 * Guards for settings-list records and for a few tracking and human-resource views: each method
 * takes the current User and either returns normally or throws PermissionDeniedException, so a
 * caller learns of a denial only through that exception. Most guards fetch a per-area permission
 * object from the user and test one flag: canCreate, canRead, canUpdate or canDelete. The
 * shipment-detail, track-order and human-resource read guards first let a user with
 * HasElevatedPrivileges through and consult permissions only when that is false. The per-worker
 * human-resource guard runs the general human-resource read check before a worker-specific one.
 */
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    internal static partial class UserAccessChecks
    {
        /// <summary>
        /// Denies status-code deletion when the status-code permission object reports canDelete as
        /// false. The message is built from the user's GetIdAsString and the text that
        /// GetDescription yields for the DELETE action, so the wording follows that enum value.
        /// </summary>
        internal static void UserCanDeleteStatusCodes(User curUser)
        {
            // Only the delete flag is read here; the create, read and update flags on the same
            // object have no effect on this guard.
            if (curUser.GetStatusCodePermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} status codes");
        }

        /// <summary>
        /// The four GL account guards share one shape. Each call fetches the GL account permission
        /// object again, tests a single action flag and throws with a message naming that action.
        /// </summary>
        internal static void UserCanCreateGlAccounts(User curUser)
        {
            // A user with canCreate false is stopped here even if every other GL account flag is
            // true, because each flag is checked on its own.
            if (curUser.GetGlAccountPermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} GL accounts");
        }

        /// <summary>
        /// Read access to GL accounts is separate from write access, so a user can pass this guard
        /// and still fail the create, update or delete guards.
        /// </summary>
        internal static void UserCanReadGlAccounts(User curUser)
        {
            if (curUser.GetGlAccountPermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} GL accounts");
        }

        /// <summary>
        /// The update guard tests only canUpdate; callers that also need the current record must
        /// run the read guard themselves.
        /// </summary>
        internal static void UserCanUpdateGlAccounts(User curUser)
        {
            if (curUser.GetGlAccountPermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} GL accounts");
        }

        /// <summary>
        /// Deleting GL accounts depends only on canDelete of the same permission object used by the
        /// other GL account guards.
        /// </summary>
        internal static void UserCanDeleteGlAccounts(User curUser)
        {
            if (curUser.GetGlAccountPermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} GL accounts");
        }

        /// <summary>
        /// Deduction item guards follow the same pattern, using the deduction item permission
        /// object and naming "Deduction Items" in the message.
        /// </summary>
        internal static void UserCanCreateDeductionItems(User curUser)
        {
            if (curUser.GetDeductionItemPermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} Deduction Items");
        }

        /// <summary>
        /// A false canRead on the deduction item permissions raises the exception before any data
        /// is touched; a true value lets the method return with no side effect.
        /// </summary>
        internal static void UserCanReadDeductionItems(User curUser)
        {
            if (curUser.GetDeductionItemPermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} Deduction Items");
        }

        internal static void UserCanUpdateDeductionItems(User curUser)
        {
            if (curUser.GetDeductionItemPermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} Deduction Items");
        }

        internal static void UserCanDeleteDeductionItems(User curUser)
        {
            if (curUser.GetDeductionItemPermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} Deduction Items");
        }

        /// <summary>
        /// Holiday guards map each CRUD action to the matching flag of the holiday permission
        /// object; the message changes only in its action text and the word "Holidays".
        /// </summary>
        internal static void UserCanCreateHolidays(User curUser)
        {
            if (curUser.GetHolidayPermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} Holidays");
        }

        internal static void UserCanReadHolidays(User curUser)
        {
            if (curUser.GetHolidayPermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} Holidays");
        }

        internal static void UserCanUpdateHolidays(User curUser)
        {
            if (curUser.GetHolidayPermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} Holidays");
        }

        /// <summary>
        /// As with the other delete guards, only canDelete decides the outcome; the three other
        /// holiday flags are never read.
        /// </summary>
        internal static void UserCanDeleteHolidays(User curUser)
        {
            if (curUser.GetHolidayPermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} Holidays");
        }

        /// <summary>
        /// Address point guards read the XdAddressPoint permission object, but their messages say
        /// "addresses", so log searches should use that word rather than the type name.
        /// </summary>
        internal static void UserCanCreateXdAddressPoints(User curUser)
        {
            if (curUser.GetXdAddressPointPermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} addresses");
        }

        internal static void UserCanReadXdAddressPoints(User curUser)
        {
            if (curUser.GetXdAddressPointPermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} addresses");
        }

        internal static void UserCanUpdateXdAddressPoints(User curUser)
        {
            if (curUser.GetXdAddressPointPermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} addresses");
        }

        internal static void UserCanDeleteXdAddressPoints(User curUser)
        {
            if (curUser.GetXdAddressPointPermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} addresses");
        }

        /// <summary>
        /// Unlike the flag guards above, this one first checks HasElevatedPrivileges and lets such
        /// users through whatever their detail-tracking setting is.
        /// </summary>
        internal static void UserCanReadShipmentDetail(User curUser)
        {
            // Because && short-circuits, CanViewDetailTracking is called only for users without
            // elevated privileges. A user who is not elevated and for whom CanViewDetailTracking
            // returns false gets the exception, while an elevated user never reaches that call.
            if (!curUser.HasElevatedPrivileges && !curUser.CanViewDetailTracking())
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} detail tracking");
        }

        /// <summary>
        /// Same two-step rule as the detail-tracking guard: elevated privileges win, otherwise
        /// CanViewTrackOrder decides. The message reports a READ action on "track order".
        /// </summary>
        internal static void UserCanViewTrackOrder(User curUser)
        {
            if (!curUser.HasElevatedPrivileges && !curUser.CanViewTrackOrder())
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} track order");
        }

        /// <summary>
        /// Service type guards use the service type permission object, one flag per action, and
        /// throw with "service types" in the message.
        /// </summary>
        internal static void UserCanCreateServiceTypes(User curUser)
        {
            if (curUser.GetServiceTypePermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} service types");
        }

        internal static void UserCanReadServiceTypes(User curUser)
        {
            if (curUser.GetServiceTypePermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} service types");
        }

        internal static void UserCanUpdateServiceTypes(User curUser)
        {
            if (curUser.GetServiceTypePermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} service types");
        }

        internal static void UserCanDeleteServiceTypes(User curUser)
        {
            if (curUser.GetServiceTypePermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} service types");
        }

        /// <summary>
        /// Billing cycle guards follow the same one-flag-per-action pattern on the billing cycle
        /// permission object.
        /// </summary>
        internal static void UserCanCreateBillingCycles(User curUser)
        {
            if (curUser.GetBillingCyclePermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} billing cycles");
        }

        internal static void UserCanReadBillingCycles(User curUser)
        {
            if (curUser.GetBillingCyclePermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} billing cycles");
        }

        internal static void UserCanUpdateBillingCycles(User curUser)
        {
            if (curUser.GetBillingCyclePermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} billing cycles");
        }

        internal static void UserCanDeleteBillingCycles(User curUser)
        {
            if (curUser.GetBillingCyclePermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} billing cycles");
        }

        /// <summary>
        /// Manual address validation is governed by a dedicated override permission object rather
        /// than the address point permissions, and this guard allows the override whenever that
        /// object's canRead is true.
        /// </summary>
        internal static void UserCanOverrideAddressValidation(User curUser)
        {
            // Only canRead is consulted; its other flags do not matter here. The message is worded
            // differently from the other guards and does not include an action description from
            // PermissionEnums.
            if (curUser.GetXdAddressValidationOverridePermission().canRead == false)
                throw new PermissionDeniedException(
                    $"The user {curUser.GetIdAsString()} does not have permission to manually validate addresses");
        }

        /// <summary>
        /// Web push information guards test the push info permission object; each guard throws with
        /// "web push information" and the matching action text.
        /// </summary>
        internal static void UserCanCreatePushInfo(User curUser)
        {
            if (curUser.GetPushInfoPermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} web push information");
        }

        internal static void UserCanReadPushInfo(User curUser)
        {
            if (curUser.GetPushInfoPermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} web push information");
        }

        internal static void UserCanUpdatePushInfo(User curUser)
        {
            if (curUser.GetPushInfoPermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} web push information");
        }

        /// <summary>
        /// Deleting push information needs canDelete alone; canRead false does not block it here.
        /// </summary>
        internal static void UserCanDeletePushInfo(User curUser)
        {
            if (curUser.GetPushInfoPermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} web push information");
        }

        /// <summary>
        /// User field guards wrap the throw in braces, which changes nothing in behaviour compared
        /// with the unbraced guards above.
        /// </summary>
        internal static void UserCanReadUserFields(User curUser)
        {
            // A false canRead on the user field permission object is the only path to the
            // exception; a true value returns silently.
            if (curUser.GetUserFieldPermissions().canRead == false)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} user fields");
            }
        }

        internal static void UserCanCreateUserFields(User curUser)
        {
            if (curUser.GetUserFieldPermissions().canCreate == false)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} user fields");
            }
        }

        internal static void UserCanUpdateUserFields(User curUser)
        {
            if (curUser.GetUserFieldPermissions().canUpdate == false)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} user fields");
            }
        }

        /// <summary>
        /// The delete check for user fields mirrors the other delete guards and reads only
        /// canDelete.
        /// </summary>
        internal static void UserCanDeleteUserFields(User curUser)
        {
            if (curUser.GetUserFieldPermissions().canDelete == false)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} user fields");
            }
        }

        /// <summary>
        /// Credit card type guards list read before create, but order has no effect since each
        /// method is independent and reads a fresh permission object.
        /// </summary>
        internal static void UserCanReadCreditCardTypes(User curUser)
        {
            if (curUser.GetCreditCardTypePermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} credit card types");
        }

        internal static void UserCanCreateCreditCardTypes(User curUser)
        {
            if (curUser.GetCreditCardTypePermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} credit card types");
        }

        internal static void UserCanUpdateCreditCardTypes(User curUser)
        {
            if (curUser.GetCreditCardTypePermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} credit card types");
        }

        internal static void UserCanDeleteCreditCardTypes(User curUser)
        {
            if (curUser.GetCreditCardTypePermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} credit card types");
        }

        /// <summary>
        /// Note type guards apply the same single-flag test to the note type permission object.
        /// </summary>
        internal static void UserCanCreateNoteTypes(User curUser)
        {
            if (curUser.GetNoteTypePermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} note types");
        }

        internal static void UserCanReadNoteTypes(User curUser)
        {
            if (curUser.GetNoteTypePermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} note types");
        }

        internal static void UserCanUpdateNoteTypes(User curUser)
        {
            if (curUser.GetNoteTypePermissions().canUpdate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} note types");
        }

        internal static void UserCanDeleteNoteTypes(User curUser)
        {
            if (curUser.GetNoteTypePermissions().canDelete == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} note types");
        }

        /// <summary>
        /// Creating human resources, unlike reading them, has no elevated-privilege bypass in this
        /// method: only canCreate of the human resource permission object decides.
        /// </summary>
        internal static void UserCanCreateHumanResources(User curUser)
        {
            if (curUser.GetHumanResourcePermissions().canCreate == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} human resources");
        }

        /// <summary>
        /// Checks read access to one worker in two layers: the general human-resource read
        /// permission first, then the permission for the given workerId. Example: for a user who is
        /// not elevated, with general canRead true and GetHumanResourcePermissions(17).canRead
        /// false, the call throws with "human resource 17" in the message.
        /// </summary>
        internal static void UserCanReadHumanResource(User curUser, int workerId)
        {
            // Elevated users return before either layer runs, so no per-worker lookup happens for
            // them.
            if(curUser.HasElevatedPrivileges) return;
            // Running the general check first means a user without general read access gets the
            // message without a worker id, and the per-worker lookup is skipped. Its own
            // elevated-privilege test is already known to be false at this point.
            UserCanReadHumanResources(curUser);
            // The workerId overload of GetHumanResourcePermissions supplies the worker-specific
            // flags; a true canRead here lets the method return.
            if (curUser.GetHumanResourcePermissions(workerId).canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} human resource {workerId}");
        }

        /// <summary>
        /// General human-resource read guard, also called by the per-worker guard above. It lets
        /// elevated users through and otherwise requires canRead on the human resource permission
        /// object.
        /// </summary>
        internal static void UserCanReadHumanResources(User curUser)
        {
            // This early return lets an elevated user read human resources even when their canRead
            // flag is false.
            if(curUser.HasElevatedPrivileges) return;
            // Users without elevated privileges are checked against the parameterless permission
            // object; a false canRead throws before any worker-specific check in the caller can
            // run.
            if (curUser.GetHumanResourcePermissions().canRead == false)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} human resources");
        }
    }
}
