/*
 * Per-surcharge advanced zone settings: whether advanced rating is on, plus an optional zone set
 * and reverse lookup flag. The constructor leaves the last two null unless they are given.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SurchargeAdvancedZoneSettings : SyradexBase
    {
        public SurchargeAdvancedZoneSettings()
        {
        }

        public SurchargeAdvancedZoneSettings(int surchargeId, bool advancedRatingEnabled, byte? zoneSet = null,
            bool? zonesReverseLookup = null)
        {
            this.surchargeId = surchargeId;
            this.advancedRatingEnabled = advancedRatingEnabled;
            this.zoneSet = zoneSet;
            this.zonesReverseLookup = zonesReverseLookup;
        }

        public SurchargeAdvancedZoneSettings Copy()
        {
            // MemberwiseClone makes a shallow copy. Every property declared here is a value type,
            // so editing the copy does not change the original.
            return (SurchargeAdvancedZoneSettings)MemberwiseClone();
        }

        public int surchargeId { get; set; }
        public byte? zoneSet { get; set; }
        public bool? zonesReverseLookup { get; set; }
        public bool advancedRatingEnabled { get; set; }
    }
}
