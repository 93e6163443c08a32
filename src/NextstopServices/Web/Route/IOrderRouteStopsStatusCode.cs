using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Sql;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using static LordeVan.MiddleTier.Enums.StatusCodeEnums;

namespace LordeVan.MiddleTier.NextstopServices.Web.Route
{
    /// <summary>
    /// Status codes assigned to route stops, linked to a stop through its ORSID.
    /// </summary>
    public interface IOrderRouteStopsStatusCode
    {
        /// <summary>
        /// Updates order route stop Status Code detail
        /// </summary>
        /// <param name="statusCode">Order route stop Status Code details for update</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <exception cref="ConflictException">Row version on server does not match record</exception>
        void Update(AssignedStatusCode statusCode, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Creates an order route stop Status Code
        /// </summary>
        /// <param name="statusCode">Order route stop Status Code details to be created</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>The pkid of newly created order route stop status code</returns>
        int Insert(AssignedStatusCode statusCode, User user);

        /// <summary>
        /// Selects order route stop Status Code
        /// </summary>
        /// <param name="PKID">PKID of a unique record for Status Code</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>Order route stop Status Code that matches the given PKID</returns>
        AssignedStatusCode Select(int PKID, User user);

        /// <summary>
        /// Selects order route stop Status Codes
        /// </summary>
        /// <param name="ORSIDS">ORSID to retrieve</param>
        /// <param name="user">User object for CxUserId and access rights</param>
        /// <returns>Order route stop Status Codes that match the given ORSID</returns>
        AssignedStatusCodes SelectCodes(List<int> ORSIDS, User user);
        /// <summary>
        /// Same lookup as the List overload for callers holding any sequence of ORSIDs, such as a
        /// distinct projection.
        /// </summary>
        AssignedStatusCodes SelectCodes(IEnumerable<int> ORSIDS, User user);
        /// <summary>
        /// Deletes order route stop Status Code using the given PKID
        /// </summary>
        /// <param name="pkid">Primary Key of Status Code to delete</param>
        /// <returns>Number of records affected</returns>
        int Delete(int pkid, User user);

        /// <summary>
        /// Deletes order route stop Status Code using the given ORSID (Route Stop id)
        /// </summary>
        /// <param name="ORSID">ORSID of stop to delete</param>
        /// <returns>Number of records affected</returns>
        /// <exception cref="NotFoundException">ORSID is invalid</exception>
        int DeleteByStopId(int ORSID, User user);
    }
}
