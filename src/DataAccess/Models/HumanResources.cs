/*
 * Gives HumanResource records a list type and a paging wrapper that pairs a page with a separate
 * total count.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class HumanResources : SyradexList<HumanResource> {
        public HumanResources () {}
        public HumanResources (IEnumerable<HumanResource> humanResources) : base (humanResources) { }
    }

    public class PaginatedHumanResources {
        public PaginatedHumanResources () { }
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it at once.
        /// </summary>
        public HumanResources humanResources { get; set; } = new HumanResources ();
        public int totalCount { get; set; }
    }
}
