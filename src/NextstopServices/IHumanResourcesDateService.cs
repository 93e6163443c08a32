/*
 * Declares get, create, edit and remove operations for HumanResourcesDate records keyed by int id,
 * plus lookups and a whole-set replace scoped to one worker. Every member takes a User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.HumanResourcesDates;
using LordeVan.MiddleTier.NextstopServices.Exceptions.CompanyClosedDates;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IHumanResourcesDateService
    {
        HumanResourcesDates Get(User user);
        HumanResourcesDate Get(int id, User user);
        HumanResourcesDates Get(List<int> ids, User user);
        int Create(HumanResourcesDate humanResourcesDate, User user);
        /// <summary>
        /// skipRowVersionCheck defaults to false.
        /// </summary>
        void Edit(HumanResourcesDate humanResourcesDate, User user, bool skipRowVersionCheck = false);
        int Remove(int id, User user);
        int Remove(List<int> ids, User user);

        /// <summary>
        /// Returns the date records for one worker id.
        /// </summary>
        HumanResourcesDates GetDatesForWorker(int workerId, User user);
        /// <summary>
        /// Returns a Dictionary keyed by int, with a string value for each id asked for.
        /// </summary>
        Dictionary<int, string> RetrieveDateDescriptions(List<int> ids, User user);
        /// <summary>
        /// Takes a full HumanResourcesDates collection together with the workerId it belongs to.
        /// </summary>
        void DelUpsert(HumanResourcesDates humanResourcesDates, int workerId, User user);
    }
}
