/*
 * Wraps query definitions in a SyradexList and pairs one such list with a separate totalCount for
 * paged results, in the same shape as PaginatedLabels and PaginatedMessageFormats.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class QueryDefinitions : SyradexList<QueryDefinition>
    {
        public QueryDefinitions() : base() { }
        public QueryDefinitions(IEnumerable<QueryDefinition> queryDefinitions) : base(queryDefinitions) { }
    }

    public class PaginatedQueryDefinitions
    {
        public QueryDefinitions queryDefinitions { get; set; }
        public int totalCount { get; set; }
    }
}
