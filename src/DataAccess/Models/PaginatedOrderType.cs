/*
 * PaginatedOrderTypes pairs an OrderTypes list with a separate totalCount, which need not equal
 * the list's Count. OrderTypes is a plain list.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedOrderTypes
    {
        public OrderTypes orderTypes { get; set; }
        public int totalCount { get; set; }
    }

    public class OrderTypes : List<OrderType>
    {
        public OrderTypes() : base()
        {
        }

        public OrderTypes(IEnumerable<OrderType> orderTypes) : base(orderTypes)
        {
        }
    }
}
