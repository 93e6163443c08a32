/*
 * Gives an item id, an optional byte driver split and a flag to ignore the base split.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class TaxableItem : SyradexBase
    {
        public int id { get; set; }

        public byte? driverSplit { get; set; }

        public bool ignoreBaseDriverSplit { get; set; }
    }
}
