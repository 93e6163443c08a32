/*
 * Turns the user's permission flags into exceptions. Each method reads one permission set from the
 * User (rate charts, contracts, dispatch tickets, dashboards, Rapidship customizations, tasks),
 * tests a single create, read, update or delete flag, and throws PermissionDeniedException naming
 * the user's ID and the action's description when the flag is false. The driver check-in and
 * check-out checks and the internet-user check follow the same throw-or-return pattern. None of
 * these methods returns a value; a normal return means the action is allowed. Callers such as
 * AccessorialPermissions use this as a guard before doing work.
 */
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    internal static partial class UserAccessChecks
    {
        #region ------------------- RATE CHART ------------------- 

        /// <summary>
        /// Create needs only the user's general rate-chart permissions, not a specific chart.
        /// </summary>
        internal static void UserCanCreateRateCharts(User curUser)
        {
            // The permission set is fetched fresh on each call; nothing is cached in this class.
            if (!curUser.GetRateChartPermissions().canCreate)
            {
                // The action text comes from the CREATE value's description attribute, so changing
                // that description changes the message callers see.
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rate Charts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Read check; same message shape as create, with the READ description in the {1} slot.
        /// </summary>
        internal static void UserCanReadRateCharts(User curUser)
        {
            if (!curUser.GetRateChartPermissions().canRead)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rate Charts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.READ.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Update check for rate charts; it fails on the canUpdate flag alone, with no chart ID
        /// given.
        /// </summary>
        internal static void UserCanUpdateRateCharts(User curUser)
        {
            if (!curUser.GetRateChartPermissions().canUpdate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rate Charts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Delete check for rate charts; like the other three, it throws at once and does not
        /// combine flags.
        /// </summary>
        internal static void UserCanDeleteRateCharts(User curUser)
        {
            if (!curUser.GetRateChartPermissions().canDelete)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rate Charts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()
                ));
            }
        }

        #endregion ------------------- RATE CHART ------------------- 

        /// <summary>
        /// Contract checks mirror the rate-chart ones but read GetContractPermissions, so the two
        /// sets of rights are granted separately.
        /// </summary>
        internal static void UserCanCreateContracts(User curUser)
        {
            if (!curUser.GetContractPermissions().canCreate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Contracts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Read check for contracts; a user can hold read without create, since each flag is tested
        /// on its own.
        /// </summary>
        internal static void UserCanReadContracts(User curUser)
        {
            if (!curUser.GetContractPermissions().canRead)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Contracts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.READ.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Update check for contracts, using the canUpdate flag from the same permission set.
        /// </summary>
        internal static void UserCanUpdateContracts(User curUser)
        {
            if (!curUser.GetContractPermissions().canUpdate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Contracts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Delete check for contracts; the message uses the DELETE action description.
        /// </summary>
        internal static void UserCanDeleteContracts(User curUser)
        {
            if (!curUser.GetContractPermissions().canDelete)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Contracts",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()
                ));
            }
        }
        #region ------------------- DISPATCH TICKET ------------------- 

        /// <summary>
        /// Dispatch-ticket checks read their own permission set; the message says "dispatch
        /// tickets" in lower case, unlike the other sections.
        /// </summary>
        internal static void UserCanCreateDispatchTickets(User curUser)
        {
            if (!curUser.GetDispatchTicketPermissions().canCreate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} dispatch tickets",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Read check for dispatch tickets.
        /// </summary>
        internal static void UserCanReadDispatchTickets(User curUser)
        {
            if (!curUser.GetDispatchTicketPermissions().canRead)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} dispatch tickets",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.READ.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Update check for dispatch tickets.
        /// </summary>
        internal static void UserCanUpdateDispatchTickets(User curUser)
        {
            if (!curUser.GetDispatchTicketPermissions().canUpdate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} dispatch tickets",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Delete check for dispatch tickets.
        /// </summary>
        internal static void UserCanDeleteDispatchTickets(User curUser)
        {
            if (!curUser.GetDispatchTicketPermissions().canDelete)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} dispatch tickets",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()
                ));
            }
        }

        #endregion ------------------- DISPATCH TICKET -------------------

        #region ------------------- DASHBOARD ------------------- 

        /// <summary>
        /// Create takes no dashboard ID, because there is no dashboard yet to check against; the
        /// other three dashboard checks pass an ID.
        /// </summary>
        internal static void UserCanCreateDashboard(User curUser)
        {
            if (!curUser.GetDashboardPermissions().canCreate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} this dashboard",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Read, update and delete pass the dashboard ID, so the answer can differ from one
        /// dashboard to another for the same user.
        /// </summary>
        internal static void UserCanReadDashboard(User curUser, int dashboardId)
        {
            // The permission set is looked up for this one dashboard, and only its read flag is
            // tested.
            if (!curUser.GetDashboardPermissions(dashboardId).canRead)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} this dashboard",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.READ.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Update check for a single dashboard; rights on other dashboards do not count.
        /// </summary>
        internal static void UserCanUpdateDashboard(User curUser, int dashboardId)
        {
            if (!curUser.GetDashboardPermissions(dashboardId).canUpdate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} this dashboard",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Delete check for a single dashboard, also scoped by the ID.
        /// </summary>
        internal static void UserCanDeleteDashboard(User curUser, int dashboardId)
        {
            if (!curUser.GetDashboardPermissions(dashboardId).canDelete)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} this dashboard",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()
                ));
            }
        }

        #endregion ------------------- DASHBOARD -------------------

        /// <summary>
        /// The User decides per driver ID, so a user may be allowed to check in one driver and not
        /// another; the message names both the user and the driver.
        /// </summary>
        internal static void UserCanCheckInDriver(int driverId, User curUser)
        {
            // The check-in rule itself lives in User.CanCheckInDriver.
            if (!curUser.CanCheckInDriver(driverId))
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to check in driver {1}",
                    curUser.GetIdAsString(),
                    driverId
                ));
            }
        }

        /// <summary>
        /// Check-out is a separate rule from check-in, so being able to check a driver in does not
        /// mean being able to check them out.
        /// </summary>
        internal static void UserCanCheckOutDriver(int driverId, User curUser)
        {
            if (!curUser.CanCheckOutDriver(driverId))
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to check out driver {1}",
                    curUser.GetIdAsString(),
                    driverId
                ));
            }
        }

        /// <summary>
        /// Guard for features limited to internet users; it uses a fixed message with no user ID.
        /// </summary>
        internal static void UserIsInetUser(User curUser)
        {
            // It relies only on the IsInetUser flag, with no lookup of that user's settings.
            if (!curUser.IsInetUser)
            {
                throw new PermissionDeniedException("This feature is only accessible to internet users");
            }
        }

        #region ------------------- RAPIDSHIP CUSTOMIZATION -------------------

        /// <summary>
        /// Rapidship customization checks follow the same four-flag pattern over their own
        /// permission set.
        /// </summary>
        internal static void UserCanCreateRapidshipCustomizations(User curUser)
        {
            if (!curUser.GetRapidshipCustomizationPermissions().canCreate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rapidship customizations",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Read check for Rapidship customizations.
        /// </summary>
        internal static void UserCanReadRapidshipCustomizations(User curUser)
        {
            if (!curUser.GetRapidshipCustomizationPermissions().canRead)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rapidship customizations",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.READ.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Update check for Rapidship customizations.
        /// </summary>
        internal static void UserCanUpdateRapidshipCustomizations(User curUser)
        {
            if (!curUser.GetRapidshipCustomizationPermissions().canUpdate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rapidship customizations",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Delete check for Rapidship customizations.
        /// </summary>
        internal static void UserCanDeleteRapidshipCustomizations(User curUser)
        {
            if (!curUser.GetRapidshipCustomizationPermissions().canDelete)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} Rapidship customizations",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()
                ));
            }
        }

        #endregion ------------------- RAPIDSHIP CUSTOMIZATION -------------------

        #region ------------------- TASK ------------------- 

        /// <summary>
        /// Task checks read GetTaskPermissions; like the rest, they throw at once and return
        /// nothing.
        /// </summary>
        internal static void UserCanCreateTasks(User curUser)
        {
            if (!curUser.GetTaskPermissions().canCreate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} tasks",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.CREATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Read check for tasks.
        /// </summary>
        internal static void UserCanReadTasks(User curUser)
        {
            if (!curUser.GetTaskPermissions().canRead)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} tasks",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.READ.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Update check for tasks.
        /// </summary>
        internal static void UserCanUpdateTasks(User curUser)
        {
            if (!curUser.GetTaskPermissions().canUpdate)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} tasks",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.UPDATE.GetDescription()
                ));
            }
        }

        /// <summary>
        /// Delete check for tasks, the last of the per-area CRUD guards.
        /// </summary>
        internal static void UserCanDeleteTasks(User curUser)
        {
            if (!curUser.GetTaskPermissions().canDelete)
            {
                throw new PermissionDeniedException(string.Format("USER {0} does not have permission to {1} tasks",
                    curUser.GetIdAsString(),
                    PermissionEnums.PERMISSION_ACTION.DELETE.GetDescription()
                ));
            }
        }

        #endregion ------------------- TASK -------------------
    }
}
