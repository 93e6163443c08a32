/*
 * Holds a settlement's number, batch id and date range, each nullable. SettlementOverviews is a
 * plain List of them.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class SettlementOverview : SyradexBase {
        public SettlementOverview() {
        }

        public int? settlementNumber { get; set; }

        public int? batchId { get; set; }

        public DateTime? beginDate { get; set; }

        public DateTime? endDate { get; set; }
    }

    public class SettlementOverviews : List<SettlementOverview> {
        public SettlementOverviews() {
        }

        public SettlementOverviews(IEnumerable<SettlementOverview> settlementOverviews) : base(settlementOverviews) {
        }

        /// <summary>
        /// Adds the elements in array order; an explicit null array makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public SettlementOverviews(params SettlementOverview[] settlementOverviews) {
            foreach (SettlementOverview c in settlementOverviews) Add(c);
        }
    }
}
