/*
 * Holds assembly and file version strings; ToString returns only the assembly version.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class VersionInfoItem
    {
        public string AssemblyVersion { get; set; }

        public string FileVersion { get; set; }

        public override string ToString() => AssemblyVersion;
    }
}
