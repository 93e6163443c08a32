/*
 * Collects the date totals, settlement details and deductions of a settlement, along with nullable
 * net and gross amounts; all three collections start as new instances rather than null.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SettlementDetailRollup : SyradexBase
    {
        public DateTotals dateTotals { get; set; } = new DateTotals();

        public SettlementDetails settlementDetails { get; set; } = new SettlementDetails();

        public Deductions deductions { get; set; } = new Deductions();

        public SettlementDetailRollup()
        {
            deductions = new Deductions();
        }

        public decimal? settlementNet { get; set; }

        public decimal? settlementGross { get; set; }
    }
}
