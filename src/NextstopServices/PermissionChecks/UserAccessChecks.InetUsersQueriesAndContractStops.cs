/*
 * Guards that run before an operation and decide whether the given user may create, read, update,
 * delete or move a kind of record: Inet users, query groups, query definitions, the maximum rows
 * value, labels, custom procedures, contract stops and their rates, remarks and schedules, and
 * custom report formats. Each method asks the User for that area's permission result, tests a
 * single flag, and either returns with nothing or throws PermissionDeniedException with a message
 * naming the user id, the action and the area. Callers get no return value, so finishing without
 * an exception is the only sign of success. The class is static and stateless, so guards can be
 * called in any order and any number of times.
 */
using System.Collections.Generic;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    internal static partial class UserAccessChecks
    {
        //INTERNET USERS
        internal static void UserCanUpdateInetUsers(User curUser)
        {
            // Only the area-level canUpdate flag is consulted here, with no Inet user id. The
            // single-user update guard below calls this first and then adds a per-user check. The
            // action word in the message comes from the enum's GetDescription rather than a
            // literal, so it matches the wording of the other guards.
            if (!curUser.GetInetUsersPermissions().canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} Inet users");
        }

        /// <summary>
        /// Unlike the update guard, this takes no Inet user id and checks only the area-level
        /// canDelete flag, so the answer is the same for every Inet user.
        /// </summary>
        internal static void UserCanDeleteInetUsers(User curUser)
        {
            if (!curUser.GetInetUsersPermissions().canDelete)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} Inet users");
        }

        /// <summary>
        /// The single id is wrapped in a one-element list so that single and bulk reads go through
        /// the same two-stage check and produce the same messages.
        /// </summary>
        internal static void UserCanReadInetUser(string inetUserId, User curUser)
        {
            UserCanReadInetUsers(new List<string> { inetUserId }, curUser);
        }

        /// <summary>
        /// Runs in two stages: the area-level read check first, then a per-id read check for each
        /// id in list order. For example, with ids ["a", "b", "c"] where "b" is not allowed, "a"
        /// passes, the exception names "b", and "c" is never checked.
        /// </summary>
        internal static void UserCanReadInetUsers(List<string> ids, User curUser)
        {
            // This runs before the loop, so a user without area-level read rights fails with the
            // general message even when the list is empty. An empty list that passes this line
            // means the method returns without any per-id lookups.
            UserCanReadInetUsers(curUser);
            // Duplicate ids are checked again on each occurrence. A null list gets past the area
            // check and then fails here, because foreach on null throws NullReferenceException
            // rather than PermissionDeniedException.
            foreach (var id in ids)
            {
                // InetUserIsAllowed gives the current user's rights over one specific Inet user,
                // and only its canRead flag matters here.
                if (!curUser.InetUserIsAllowed(id).canRead)
                    throw new PermissionDeniedException(
                        $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} Inet user {id}");
            }
        }

        /// <summary>
        /// Both the area-level and the per-user update flags must be true. The failure message
        /// tells which one failed: it names the specific Inet user only when the area-level check
        /// passed.
        /// </summary>
        internal static void UserCanUpdateInetUser(string inetUserId, User curUser)
        {
            // Calling the area-level guard first means a user with no general update right never
            // reaches the per-user lookup.
            UserCanUpdateInetUsers(curUser);

            if (!curUser.InetUserIsAllowed(inetUserId).canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} Inet user {inetUserId}");
        }

        //QUERY GROUPS
        internal static void UserCanCreateQueryGroups(User curUser)
        {
            // Create uses the getter without an id, so the answer does not depend on any
            // particular query group. Read, update and delete below pass an id instead.
            if (!curUser.GetQueryGroupPermissions().canCreate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} query groups");
        }

        /// <summary>
        /// The nullable id is passed unchanged to GetQueryGroupPermissions, which decides what a
        /// null id means. In the message, a null id is interpolated as empty text after "query
        /// group".
        /// </summary>
        internal static void UserCanReadQueryGroup(User curUser, int? queryGroupId)
        {
            if (!curUser.GetQueryGroupPermissions(queryGroupId).canRead)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} query group {queryGroupId}");
        }

        internal static void UserCanUpdateQueryGroup(User curUser, int? queryGroupId)
        {
            // Has the same shape as the read guard above, but tests canUpdate from the id-specific
            // permission result.
            if (!curUser.GetQueryGroupPermissions(queryGroupId).canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} query group {queryGroupId}");
        }

        internal static void UserCanDeleteQueryGroup(User curUser, int? queryGroupId)
        {
            // Delete rights are read from the same id-specific result as read and update, so one
            // group can be deletable while another is not.
            if (!curUser.GetQueryGroupPermissions(queryGroupId).canDelete)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} query group {queryGroupId}");
        }

        internal static void UserCanMoveQueryGroups(User curUser)
        {
            // Moving uses its own permission source, GetQueryGroupMovePermissions, and treats its
            // canUpdate flag as the move right. Because there is no enum action for moving here,
            // the message uses the literal word "move".
            if (!curUser.GetQueryGroupMovePermissions().canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {"move"} query groups");
        }

        //QUERY DEFINITIONS
        internal static void UserCanCreateQueryDefinitions(User curUser)
        {
            // The query definition guards take no id, so every definition gets the same answer for
            // a given user and action.
            if (!curUser.GetQueryDefinitionPermissions().canCreate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} query definitions");
        }

        internal static void UserCanReadQueryDefinitions(User curUser)
        {
            // Read access to query definitions comes from the same area-level result as create,
            // update and delete. Only the flag tested differs.
            if (!curUser.GetQueryDefinitionPermissions().canRead)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} query definitions");
        }

        internal static void UserCanUpdateQueryDefinitions(User curUser)
        {
            // The update guard for definitions repeats the create and read pattern, testing
            // canUpdate on the area-level result.
            if (!curUser.GetQueryDefinitionPermissions().canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} query definitions");
        }

        internal static void UserCanDeleteQueryDefinitions(User curUser)
        {
            // As with the other definition guards, there is no per-definition check, and the
            // message names only the area.
            if (!curUser.GetQueryDefinitionPermissions().canDelete)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} query definitions");
        }

        //QUERY MAX ROW VALUE
        internal static void UserCanCreateQueryMaxRowValue(User curUser)
        {
            // The maximum rows value has its own permission getter, so rights here are independent
            // of the query group and query definition checks above.
            if (!curUser.GetQueryMaxRowValuePermissions().canCreate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} maximum rows value");
        }

        internal static void UserCanReadQueryMaxRowValue(User curUser)
        {
            // Reading the maximum rows value requires the canRead flag from that same dedicated
            // result. The message says "maximum rows value" rather than "query".
            if (!curUser.GetQueryMaxRowValuePermissions().canRead)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} maximum rows value");
        }

        internal static void UserCanUpdateQueryMaxRowValue(User curUser)
        {
            if (!curUser.GetQueryMaxRowValuePermissions().canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} maximum rows value");
        }

        internal static void UserCanDeleteQueryMaxRowValue(User curUser)
        {
            // Like the other maximum rows guards, this takes no argument other than the user and
            // throws on a false flag.
            if (!curUser.GetQueryMaxRowValuePermissions().canDelete)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} maximum rows value");
        }

        //LABELS
        internal static void UserCanReadLabels(User curUser)
        {
            // The braces around the throw do not change behaviour compared with the unbraced
            // guards above. It is still a single flag test followed by a throw.
            if (!curUser.GetLabelsPermissions().canRead)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} labels");
            }
        }

        internal static void UserCanCreateLabels(User curUser)
        {
            // Creating labels depends only on the area-level canCreate flag. No label id is
            // involved.
            if (!curUser.GetLabelsPermissions().canCreate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} labels");
            }
        }

        internal static void UserCanUpdateLabels(User curUser)
        {
            if (!curUser.GetLabelsPermissions().canUpdate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} labels");
            }
        }

        internal static void UserCanDeleteLabels(User curUser)
        {
            // Deleting labels is checked the same way as the other label actions, from
            // GetLabelsPermissions with its canDelete flag.
            if (!curUser.GetLabelsPermissions().canDelete)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} labels");
            }
        }

        //CUSTOM PROCEDURES
        internal static void UserCanCreateCustomProcedures(User curUser)
        {
            // Create takes no id, while the read, update and delete guards below pass a nullable
            // custom procedure id to the permission getter. This mirrors the query group guards.
            if (!curUser.GetCustomProcedurePermissions().canCreate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} custom procedures");
        }

        internal static void UserCanReadCustomProcedure(User curUser, int? customProcedureId)
        {
            // The id, null included, goes straight to GetCustomProcedurePermissions. A null id
            // leaves the trailing id empty in the exception message.
            if (!curUser.GetCustomProcedurePermissions(customProcedureId).canRead)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} custom procedure {customProcedureId}");
        }

        internal static void UserCanUpdateCustomProcedure(User curUser, int? customProcedureId)
        {
            // Update rights are evaluated for the one procedure passed in, so passing this guard
            // says nothing about other procedures.
            if (!curUser.GetCustomProcedurePermissions(customProcedureId).canUpdate)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} custom procedure {customProcedureId}");
        }

        internal static void UserCanDeleteCustomProcedure(User curUser, int? customProcedureId)
        {
            // Delete uses the same id-specific result as read and update, testing canDelete.
            if (!curUser.GetCustomProcedurePermissions(customProcedureId).canDelete)
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} custom procedure {customProcedureId}");
        }

        //CONTRACT STOPS
        internal static void UserCanReadContractStops(User curUser)
        {
            // Contract stops, their rates, remarks and schedules are each checked through a
            // separate getter. Passing a contract stop guard therefore says nothing about rates,
            // remarks or schedules, and callers that touch several of them need each matching
            // guard.
            if (!curUser.GetContractStopPermissions().canRead)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} contract stops");
            }
        }

        internal static void UserCanCreateContractStops(User curUser)
        {
            // Creating contract stops is gated only by the area-level canCreate flag. No stop id
            // is passed.
            if (!curUser.GetContractStopPermissions().canCreate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} contract stops");
            }
        }

        internal static void UserCanUpdateContractStops(User curUser)
        {
            if (!curUser.GetContractStopPermissions().canUpdate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} contract stops");
            }
        }

        internal static void UserCanDeleteContractStops(User curUser)
        {
            // Deleting contract stops is checked at area level, the same for every stop.
            if (!curUser.GetContractStopPermissions().canDelete)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} contract stops");
            }
        }

        //CONTRACT STOP RATES
        internal static void UserCanReadContractStopRates(User curUser)
        {
            // Rates use GetContractStopRatePermissions rather than the contract stop getter. For
            // example, a user whose contract stop result allows reading but whose rate result does
            // not would pass UserCanReadContractStops and fail here.
            if (!curUser.GetContractStopRatePermissions().canRead)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} contract stop rates");
            }
        }

        internal static void UserCanCreateContractStopRates(User curUser)
        {
            // Creating rates is checked independently of creating stops, through canCreate on the
            // rate permission result.
            if (!curUser.GetContractStopRatePermissions().canCreate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} contract stop rates");
            }
        }

        internal static void UserCanUpdateContractStopRates(User curUser)
        {
            if (!curUser.GetContractStopRatePermissions().canUpdate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} contract stop rates");
            }
        }

        internal static void UserCanDeleteContractStopRates(User curUser)
        {
            // The delete guard for rates has no id, so it grants or denies deletion of rates as a
            // whole.
            if (!curUser.GetContractStopRatePermissions().canDelete)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} contract stop rates");
            }
        }

        //CONTRACT STOP REMARKS
        internal static void UserCanReadContractStopRemarks(User curUser)
        {
            // Remarks have their own permission getter, which is separate from both the stop and
            // the rate checks.
            if (!curUser.GetContractStopRemarksPermissions().canRead)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} contract stop remarks");
            }
        }

        internal static void UserCanCreateContractStopRemarks(User curUser)
        {
            // Creating remarks needs canCreate on the remarks result. Having rights on the parent
            // contract stop is not consulted.
            if (!curUser.GetContractStopRemarksPermissions().canCreate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} contract stop remarks");
            }
        }

        internal static void UserCanUpdateContractStopRemarks(User curUser)
        {
            if (!curUser.GetContractStopRemarksPermissions().canUpdate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} contract stop remarks");
            }
        }

        internal static void UserCanDeleteContractStopRemarks(User curUser)
        {
            // Deleting remarks is checked at area level only, like the other remark actions.
            if (!curUser.GetContractStopRemarksPermissions().canDelete)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} contract stop remarks");
            }
        }

        //CONTRACT STOP SCHEDULES
        internal static void UserCanReadContractStopSchedule(User curUser)
        {
            // Schedule guards read GetContractStopSchedulePermissions. The message uses the
            // singular "contract stop schedule", unlike the plural wording of the other areas.
            if (!curUser.GetContractStopSchedulePermissions().canRead)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} contract stop schedule");
            }
        }

        internal static void UserCanCreateContractStopSchedule(User curUser)
        {
            // Creating a schedule depends only on the schedule result's canCreate flag.
            if (!curUser.GetContractStopSchedulePermissions().canCreate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} contract stop schedule");
            }
        }

        internal static void UserCanUpdateContractStopSchedule(User curUser)
        {
            if (!curUser.GetContractStopSchedulePermissions().canUpdate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} contract stop schedule");
            }
        }

        internal static void UserCanDeleteContractStopSchedule(User curUser)
        {
            // The delete guard for schedules works like the other area-level delete guards,
            // testing canDelete on its own result.
            if (!curUser.GetContractStopSchedulePermissions().canDelete)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} contract stop schedule");
            }
        }

        //CUSTOM REPORT FORMATS
        internal static void UserCanReadCustomReportFormats(User curUser)
        {
            // Custom report formats have their own area-level getter, and none of the format
            // guards take an id.
            if (!curUser.GetCustomReportFormatPermissions().canRead)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.READ.GetDescription()} custom report formats");
            }
        }

        internal static void UserCanCreateCustomReportFormats(User curUser)
        {
            // Creating formats is allowed only when canCreate on the format permission result is
            // true.
            if (!curUser.GetCustomReportFormatPermissions().canCreate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()} custom report formats");
            }
        }

        internal static void UserCanUpdateCustomReportFormats(User curUser)
        {
            // Update for report formats tests canUpdate on the same result as the create, read and
            // delete format guards.
            if (!curUser.GetCustomReportFormatPermissions().canUpdate)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()} custom report formats");
            }
        }

        internal static void UserCanDeleteCustomReportFormats(User curUser)
        {
            // The delete guard for formats is the last one in the class. Like all the others, it
            // returns with nothing on success and throws PermissionDeniedException when the flag
            // is false.
            if (!curUser.GetCustomReportFormatPermissions().canDelete)
            {
                throw new PermissionDeniedException(
                    $"USER {curUser.GetIdAsString()} does not have permission to {PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()} custom report formats");
            }
        }
    }
}
