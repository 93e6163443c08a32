/*
 * Declares lookups of table names and of the column names of one named table, on behalf of a User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.FindService;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IFindService
    {
        /// <summary>
        /// includeViews defaults to false, so a caller must pass true to ask for views as well.
        /// </summary>
        List<string> GetTables(User user, bool includeViews = false);

        List<string> GetColumns(string tableName, User user);
    }
}
