/*
 * Carries one base rate result: an optional rate, two comment strings and the calculation data
 * behind it.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models {

    public class BaseRate : SyradexBase {
        public BaseRate() {
        }

        public decimal? rate { get; set; }

        public string baseRateComment { get; set; }

        public string baseRateCommentClassic { get; set; }

        /// <summary>
        /// Reads a missing rate as zero; for example, a null rate gives 0 and 12.5 gives 12.5.
        /// </summary>
        public decimal rateDefault {
            get { return rate.GetValueOrDefault(); }
        }

        public RateCalculationData rateCalculationData { get; set; }
    }
}
