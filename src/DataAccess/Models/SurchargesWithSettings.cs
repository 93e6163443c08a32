/*
 * Pairs a ScheduleSurcharge with its SurchargeAdvancedZoneSettings. SurchargesWithSettings
 * collects such pairs from a sequence or an argument list.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SurchargesWithSettings : System.Collections.Generic.List<SurchargeWithSettings>
    {
        public SurchargesWithSettings()
        {
        }

        public SurchargesWithSettings(System.Collections.Generic.IEnumerable<SurchargeWithSettings> settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Adds each given pair in order. Passing an explicit null array makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public SurchargesWithSettings(params SurchargeWithSettings[] settings)
        {
            foreach (var setting in settings)
                Add(setting);
        }
    }

    public class SurchargeWithSettings : SyradexBase
    {
        public SurchargeWithSettings()
        {
        }

        /// <summary>
        /// Stores both references as given, without copying the settings; call settings.Copy first
        /// if the caller's object must stay unchanged.
        /// </summary>
        public SurchargeWithSettings(ScheduleSurcharge surcharge, SurchargeAdvancedZoneSettings settings)
        {
            this.surcharge = surcharge;
            this.settings = settings;
        }

        public ScheduleSurcharge surcharge { get; set; }
        public SurchargeAdvancedZoneSettings settings { get; set; }
    }
}
