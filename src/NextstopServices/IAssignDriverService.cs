using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IAssignDriverService
    {
        /// <summary>
        /// Assigns a driver to an order.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="driverEmail">The driver email address.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="assignmentType">The type of assignment.</param>
        /// <param name="dispatchFlagWarningBypass">Flag indicating whether or not to bypass the dispatch flag warning.</param>
        /// <param name="gpsWarningBypass">Flag indicating whether or not to bypass the GPS warning.</param>
        /// <param name="capabilitiesWarningBypass">Flag indicating whether or not to bypass the capabilities warning.</param>
        /// <param name="criticalDatesWarningBypass">Flag indicating whether or not to bypass the critical dates warning.</param>
        /// <param name="dispatchMessageWarningBypass">Flag indicating whether or not to bypass the dispatch message warning.</param>
        void AssignDriver(decimal? orderId, int driverId, string driverEmail, User user, DriverEnums.ASSIGNMENT_TYPE? assignmentType, bool dispatchFlagWarningBypass = false,
            bool gpsWarningBypass = false, bool capabilitiesWarningBypass = false, bool criticalDatesWarningBypass = false, bool dispatchMessageWarningBypass = false);

        /// <summary>
        /// Assigns a driver to an order on behalf of a dispatcher.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="driverEmail">The driver email address.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="assignmentType">The type of assignment.</param>
        /// <param name="dispatcher">The dispatcher making the assignment.</param>
        /// <param name="prevDriverId">The previously assigned driver identifier.</param>
        void AssignDriver(decimal? orderId, int driverId, string driverEmail, User user, DriverEnums.ASSIGNMENT_TYPE? assignmentType, string dispatcher, int prevDriverId = 0);

        /// <summary>
        /// Inserts an audit record for the removal of a driver from an order.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="dispatcher">The dispatcher removing the driver.</param>
        void InsertOrderDriverDeletionAudit(decimal? orderId, int driverId, string dispatcher);
    }
}
