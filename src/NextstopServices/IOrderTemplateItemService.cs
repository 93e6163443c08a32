using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Get(int, User) and Get(List&lt;int&gt;, User) differ only in the first argument. A bare null
    /// resolves to the list overload, because int cannot be null. DeleteAllForTemplate removes
    /// items by template id, while Remove removes items by their own ids.
    /// DelUpsertOrderTemplateItems takes the template id separately from the items, and returns
    /// nothing.
    /// </summary>
    public interface IOrderTemplateItemService
    {
        /// <summary>
        /// Retrieve all templates items for an order template
        /// </summary>
        /// <param name="templateId">the template to return items for</param>
        /// <param name="user">requesting user</param>
        /// <returns>collection of order template items</returns>
        OrderTemplateItems GetItemsForTemplate(int templateId, User user);

        /// <summary>
        /// Retrieves all the items ids for a given order template
        /// </summary>
        /// <param name="templateId">the template to return item ids for</param>
        /// <param name="user">requesting user</param>
        /// <returns>List of integers representing order template items ids</returns>
        List<int> GetItemIdsForTemplate(int templateId, User user);

        /// <summary>
        /// Retrieve a single order template item
        /// </summary>
        /// <param name="id">id of order template item</param>
        /// <param name="user">requesting user</param>
        /// <returns>order template item</returns>
        OrderTemplateItem Get(int id, User user);

        /// <summary>
        /// Retrieve a list of order template items
        /// </summary>
        /// <param name="ids">list of ids</param>
        /// <param name="user">requesting user</param>
        /// <returns>order template items</returns>
        OrderTemplateItems Get(List<int> ids, User user);

        /// <summary>
        /// Create a single order template item
        /// </summary>
        /// <param name="orderTemplateItem">the order template item to create</param>
        /// <param name="user">requesting user</param>
        /// <returns>id of new order template item</returns>
        int Create(OrderTemplateItem orderTemplateItem, User user);

        /// <summary>
        /// Edit a single existing order template item
        /// </summary>
        /// <param name="orderTemplateItem">the order template item to edit</param>
        /// <param name="user">requesting user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(OrderTemplateItem orderTemplateItem, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Delete all items asscoaiated with a particular template
        /// </summary>
        /// <param name="templateId">template to delete items for</param>
        /// <param name="user">requesting user</param>
        int DeleteAllForTemplate(int templateId, User user);

        /// <summary>
        /// Removes specific order template items from a list of ids
        /// </summary>
        /// <param name="idList">list of order template item ids</param>
        /// <param name="user">requesting user</param>
        /// <returns>count of items removed</returns>
        int Remove(List<int> idList, User user);

        /// <summary>
        /// Delete's and/or Upserts the order template items based on the incoming list of items and template id
        /// </summary>
        /// <param name="incomingItems">items to upsert</param>
        /// <param name="templateId">template items should be assigned to</param>
        /// <param name="user">user</param>
        void DelUpsertOrderTemplateItems(OrderTemplateItems incomingItems, int templateId, User user);
    }
}
