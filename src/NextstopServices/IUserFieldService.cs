using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Unlike the sibling services, every method here takes the User as its first argument.
    /// </summary>
    public interface IUserFieldService
    {
        UserFields GetAllUserFields(User user);

        UserFields GetUserFields(User user, List<int> ids);

        UserField GetUserField(User user, int id);

        int CreateUserField(User user, UserField userField);

        void UpdateUserField(User user, UserField userField, bool skipRowVersionCheck = false);

        int DeleteUserField(User user, int id);

        int DeleteUserFields(User user, List<int> ids);
    }
}
