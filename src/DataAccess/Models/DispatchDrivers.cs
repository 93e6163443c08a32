/*
 * Collects DispatchDriver objects in a SyradexList, and pairs such a list with a total count for
 * paged results.
 */
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class DispatchDrivers : SyradexList<DispatchDriver> {
        public DispatchDrivers() {
            
        }

        public DispatchDrivers(IEnumerable<DispatchDriver> dispatchDrivers) : base(dispatchDrivers) { }
    }

    public class PaginatedDispatchDrivers {
        /// <summary>
        /// Starts as an empty list, so a page with no rows holds an empty list rather than null.
        /// </summary>
        public DispatchDrivers drivers { get; set; } = new DispatchDrivers();
        public int totalCount { get; set; }
    }
}
