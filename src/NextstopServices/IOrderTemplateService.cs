using LordeVan.MiddleTier.Core.Repositories;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.EnumsMapper;
using LordeVan.MiddleTier.Extensions;
using LordeVan.MiddleTier.Utilities;
using Microsoft.VisualBasic;
using System.Transactions;
using ExpressMapper;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Order template calls identify the caller by an inet user id string, except the name check,
    /// which takes a User. The paged retrievals share the pageNum and pageSize defaults of 0
    /// described below. Update takes the template id as its own argument next to the template body.
    /// The skipRowVersionCheck flag defaults to false, so an ordinary update goes through the row
    /// version check.
    /// </summary>
    public interface IOrderTemplateService
    {
        /// <summary>
        /// Create an Order Template
        /// </summary>
        /// <param name="template">the order template to create</param>
        /// <param name="inetUserId">the inetUserId</param>
        /// <returns>id of the created order template</returns>
        int CreateOrderTemplate(OrderTemplate template, string inetUserId);

        /// <summary>
        /// Update an existing Order Template
        /// </summary>
        /// <param name="templateId">the id of the template to update</param>
        /// <param name="template">the template containing update parameters</param>
        /// <param name="inetUserId">the user updating the template</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void UpdateOrderTemplate(int templateId, OrderTemplate template, string inetUserId, bool skipRowVersionCheck = false);

        /// <summary>
        /// Deletes an OrderTemplate
        /// </summary>
        /// <param name="templateId">id of the order template to delete</param>
        /// <param name="inetUserId">the user to delete the order template</param>
        void DeleteOrderTemplate(int templateId, string inetUserId);

        /// <summary>
        /// Retrieves an Order Template by a id
        /// </summary>
        /// <param name="templateId">id of the order template to retrieve</param>
        /// <param name="inetUserId">the user</param>
        /// <returns>the order template</returns>
        OrderTemplate RetrieveOrderTemplateById(int templateId, string inetUserId);

        /// <summary>
        /// Retrieves all OrderTemplates for the customer
        /// </summary>
        /// <param name="inetUserId">the user performing the retrieve operation</param>
        /// <param name="pageNum">optional specific page to return</param>
        /// <param name="pageSize">optinally limit results to a specific number of records.  If not sepecified
        /// uses database defined PAGE_COUNT parameter for number of rows to return.</param>
        /// <param name="custId">the customer to retrieve templates for</param>
        /// <returns>paged order templates</returns>
        OrderTemplatesPaged RetrieveOrderTemplatesByInetUserAndCustomer(string inetUserId, int custId, int pageNum = 0, int pageSize = 0);

        /// <summary>
        /// Search order templates of a given user and customer to find those that match a specific search criteria.  The criteria
        /// is matched against the order template name (alias).  Note that the sql query is defined in OrderTemplateRepository and
        /// currently uses the SQL LIKE operator to match the search criteria.
        /// </summary>
        /// <param name="inetUserId">the user requesting the search</param>
        /// <param name="custId">the customer id to retrieve templates for</param>
        /// <param name="searchCriteria">the value to search order template names for</param>
        /// <param name="pageNum">page number on which to display the results (optional)</param>
        /// <param name="pageSize">number of records to display per page (optional)</param>
        /// <returns>paged order templates</returns>
        OrderTemplatesPaged SearchOrderTemplates(string inetUserId, int custId, string searchCriteria, int pageNum = 0, int pageSize = 0);

        /// <summary>
        /// Get the most recently used order templates (non paginated) for a specified user, with an
        /// optional search criteria.
        /// </summary>
        /// <param name="inetUserId">the requesting user</param>
        /// <param name="custId">the customer id</param>
        /// <param name="numberToGet">the max number to return (the sql query uses a select top)</param>
        /// <param name="searchCriteria">optional search criteria</param>
        /// <returns>order templates</returns>
        OrderTemplates RetrieveMostRecentlyUsedOrderTemplates(string inetUserId, int custId, int numberToGet, string searchCriteria = null);

        /// <summary>
        /// Update the last used field (to today's date) for the specified order template (used when a template is used)
        /// </summary>
        /// <param name="templateId">the template id of the order template used</param>
        /// <param name="inetUserId">the requesting user</param>
        void UpdateLastUsedByOrderTemplateId(int templateId, string inetUserId);
        /// <summary>
        /// Reports whether the given template name is already in use for the user. It takes no
        /// customer id and no paging, so the User is the only scope argument. Callers can use it to
        /// refuse a repeated name before calling CreateOrderTemplate.
        /// </summary>
        bool CheckOrderTemplateNameExistsForUser(string templateName, User user);
    }
}
