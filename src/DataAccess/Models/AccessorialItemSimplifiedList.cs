/*
 * Declares a SyradexList of SimplifiedItem that can start empty or be filled from any sequence.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SimplifiedItems : SyradexList<SimplifiedItem> {
        public SimplifiedItems() {
        }

        public SimplifiedItems(IEnumerable<SimplifiedItem> items)
            : base(items) {
        }
    }
}
