/*
 * Declares listing, lookup, create, edit and remove for routes, which use string ids; Create
 * returns the new id as a string.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IRouteService
    {
        Routes Get(User user);
        Route Get(string id, User user);

        Routes Get(List<string> ids, User user);

        string Create(Route route, User user);

        void Edit(Route route, User user, bool skipRowVersionCheck = false);

        int Remove(string id, User user);

        int Remove(List<string> ids, User user);
    }
}
