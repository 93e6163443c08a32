/*
 * SimplifiedDrivers is a List of SimplifiedDriver entries. Each entry holds a driver's id, first
 * and last name, and whether that driver can view manifests. The list constructor copies any
 * sequence given.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SimplifiedDrivers : System.Collections.Generic.List<SimplifiedDriver>
    {
        public SimplifiedDrivers()
        {
        }

        public SimplifiedDrivers(System.Collections.Generic.IEnumerable<SimplifiedDriver> drivers)
            : base(drivers)
        {
        }
    }

    public class SimplifiedDriver : SyradexBase
    {
        public SimplifiedDriver()
        {
        }

        public int id { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public bool canViewManifests { get; set; }
    }
}
