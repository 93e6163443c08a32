/*
 * Declares lookup, create, edit and remove for status codes with string ids, checks of which codes
 * a customer may use, and a switch applied to all customers at once.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IStatusCodesService
    {
        StatusCodes Get(User user);

        StatusCode Get(string id, User user);

        StatusCodes Get(List<string> ids, User user);

        StatusCodes GetAllowedStatusCodes(int custId, User user);

        bool IsAllowedStatusCode(string statusCodeId, User user, int custId);

        void Create(StatusCode statusCode, User user);

        void Edit(StatusCode statusCode, User user, bool skipRowVersionCheck = false);

        int Remove(string id, User user);

        int Remove(List<string> statusCodeIds, User user);

        /// <summary>
        /// Takes no User, unlike every other member of this interface.
        /// </summary>
        void SetStatusCodeForAllCustomers(string exceptionId, bool onOffFlag);
    }
}
