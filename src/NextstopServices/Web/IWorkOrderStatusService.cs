using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Sql;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using System.Data;
using System.Linq;
using static LordeVan.MiddleTier.Enums.StatusCodeEnums;
using LordeVan.MiddleTier.NextstopServices.Sql;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    /// <summary>
    /// Status operations on work orders identified by string ids, with status codes identified by
    /// int pkids. Only UpdateStatus and UpdateStatusCode expose skipRowVersionCheck, which defaults
    /// to false. UpdateStatuses declares the same ConflictException but offers no way to skip the
    /// check. callingApp is optional and defaults to null.
    /// </summary>
    public interface IWorkOrderStatusService
    {
        /// <summary>
        /// Updates work order status details
        /// </summary>
        /// <param name="status">Work order status details for update</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <exception cref="ConflictException">Row version on server does not match record</exception>
        void UpdateStatus(WorkOrderStatus status, User user, bool skipRowVersionCheck = false,
            string callingApp = null);

        /// <summary>
        /// Updates work order status details
        /// </summary>
        /// <param name="statuses">Work order status details for update</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <exception cref="ConflictException">Row version on server does not match record</exception>
        void UpdateStatuses(WorkOrderStatuses statuses, User user);

        /// <summary>
        /// Creates status code
        /// </summary>
        /// <param name="statusCode">Status code that will be created</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>PKID of the newly created status code</returns>
        int CreateStatusCode(AssignedStatusCode statusCode, string workOrderID, User user);

        /// <summary>
        /// Retrieves single status code from a work order
        /// </summary>
        /// <param name="workOrderID">Work order ID</param>
        /// <param name="pkid">Id of status code to retrieve</param>
        AssignedStatusCode RetreiveStatusCode(string workOrderID, int pkid, User user);

        /// <summary>
        /// Updates status code from a work order
        /// </summary>
        void UpdateStatusCode(AssignedStatusCode statusCode, string workOrderID, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Deletes status code from a work order
        /// </summary>
        /// <param name="workOrderID">Work order ID</param>
        /// <param name="pkid">pkid of status code to be deleted</param>
        int DeleteStatusCode(string workOrderID, int pkid, User user);
    }
}
