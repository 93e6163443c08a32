/*
 * Holds one advanced surcharge rate result: a rate, whether that rate is a percentage, and an
 * optional minimum that may be null.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AdvancedSurchargeRateReturnValue : SyradexBase
    {
        public AdvancedSurchargeRateReturnValue()
        {
        }

        public AdvancedSurchargeRateReturnValue(decimal rate, bool isPercent, decimal? minimum)
        {
            this.rate = rate;
            this.isPercent = isPercent;
            this.minimum = minimum;
        }

        public decimal rate { get; set; }
        public bool isPercent { get; set; }
        public decimal? minimum { get; set; }
    }
}
