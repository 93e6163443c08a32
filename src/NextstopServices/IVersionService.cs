/*
 * Declares lookups that each return version details for one component; only the web service lookup
 * is given an Assembly as input.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Reflection;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IVersionService
    {
        VersionInfoItem GetXdVersion();

        VersionInfoItem GetSyradexGeneralVersion();

        VersionInfoItem GetSyradexUtilVersion();

        VersionInfoItem GetMelraFenVersion();

        VersionInfoItem GetSyradexWebServiceVersion(Assembly assembly);
    }
}
