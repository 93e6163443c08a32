/*
 * Declares list, get-by-id, insert, update and delete operations for GlAccount records keyed by
 * int id. Each runs on behalf of a User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.GlAccounts;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IGlAccountService
    {
        GlAccounts GetAllGlAccounts(User user);
        GlAccount GetGlAccountById(int id, User user);
        int InsertGlAccount(GlAccount glAccount, User user);
        /// <summary>
        /// skipRowVersionCheck defaults to false.
        /// </summary>
        void UpdateGlAccount(GlAccount glAccount, User user, bool skipRowVersionCheck = false);
        int DeleteGlAccount(int id, User user);
        /// <summary>
        /// Takes a list of ids and, like the single-id delete, returns an int.
        /// </summary>
        int DeleteGlAccounts(List<int> ids, User user);
    }
}
