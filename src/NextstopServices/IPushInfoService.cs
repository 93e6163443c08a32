/*
 * Declares per-user reads and upserts of push information, each keyed by the User passed in.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IPushInfoService
    {
        PushInfos GetPushInfo(User user);
        void UpsertPushInfo(User user, PushInfo pushInfo);
    }
}
