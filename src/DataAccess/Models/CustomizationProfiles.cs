/*
 * Declares a SyradexList collection of CustomizationProfile items, with an empty constructor and
 * one that copies an enumerable.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomizationProfiles : SyradexList<CustomizationProfile>
    {
        public CustomizationProfiles() { }

        public CustomizationProfiles(IEnumerable<CustomizationProfile> customizationProfiles) : base(customizationProfiles) { }
    }
}
