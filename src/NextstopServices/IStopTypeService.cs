using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Stop type ids are bytes, unlike the int ids in the sibling services, so Create returns a
    /// byte.
    /// </summary>
    public interface IStopTypeService
    {
        StopTypes Get(User user);

        StopType Get(byte id, User user);

        StopTypes Get(List<byte> ids, User user);

        byte Create(StopType stopType, User user);

        void Edit(StopType stopType, User user, bool skipRowVersionCheck = false);

        int Remove(byte id, User user);

        int Remove(List<byte> ids, User user);
    }
}
