/*
 * Holds one rate adjustment: either a fraction to apply or a fixed amount.
 */
namespace LordeVan.MiddleTier.NextstopServices.RatingServices {
    public class RateServiceAdjustment {

        public bool adjustmentIsPercent { get; set; }
        public decimal value { get; set; }
    }
}
