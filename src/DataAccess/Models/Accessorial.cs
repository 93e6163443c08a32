/*
 * Accessorials is a plain List of Accessorial entries. Each entry carries an integer id, a
 * description, a unit of measure and a user entry type taken from AccessorialEnums. The list
 * constructor copies any sequence it is given.
 */
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Accessorials : System.Collections.Generic.List<Accessorial>
    {
        public Accessorials()
        {
        }

        public Accessorials(System.Collections.Generic.IEnumerable<Accessorial> accessorials)
            : base(accessorials)
        {
        }
    }

    public class Accessorial : SyradexBase
    {
        public Accessorial()
        {
        }

        public int id { get; set; }
        public string description { get; set; }
        public string unitOfMeasure { get; set; }
        public AccessorialEnums.USER_ENTRY_TYPE userEntryType { get; set; }
    }
}
