using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ITaxableItemService
    {
        /// <summary>
        /// Only the simplified item methods take a User. The taxable item lookups take none.
        /// </summary>
        TaxableItem GetItemById(int id);

        List<TaxableItem> GetTaxableItems();

        SimplifiedItems GetSimplifiedItemsByIds(List<int> ids, User user);

        List<int> GetSimplifiedItemIds(User user);

        SimplifiedItems GetSimplifiedItems(User user);
    }
}
