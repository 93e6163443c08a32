using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ITaskService
    {
        Tasks Get(User user);

        /// <summary>
        /// Tasks can also be fetched by a decimal action id together with a task type.
        /// </summary>
        Tasks Get(decimal actionId, TaskEnums.TASK_TYPE type, User user);

        Task Get(int id, User user);

        Tasks Get(List<int> ids, User user);

        int Create(Task task, User user);

        void Edit(Task task, User user, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);
    }
}
