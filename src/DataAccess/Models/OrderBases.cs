/*
 * Holds OrderBase objects in a plain List, built either empty or by copying a given sequence.
 */
using LordeVan.MiddleTier.Enums;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class OrderBases : List<OrderBase> {
        public OrderBases() { }

        public OrderBases(IEnumerable<OrderBase> orders) : base(orders) { }
    }
}
