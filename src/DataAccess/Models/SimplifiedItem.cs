/*
 * Pairs an optional integer id with a description string.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SimplifiedItem : SyradexBase {
        public int? id { get; set; }

        public string description { get; set; }
    }
}
