/*
 * Declares a typed list of ApplicationSetting items and a page wrapper that pairs such a list with
 * a total count kept separately from the list's own length.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities.Attributes;
using Newtonsoft.Json;
using LordeVan.MiddleTier.Utilities;
using static LordeVan.MiddleTier.Enums.OrderEnums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ApplicationSettings : SyradexList<ApplicationSetting>
    {
        public ApplicationSettings() { }

        public ApplicationSettings(IEnumerable<ApplicationSetting> applicationSettings) : base(applicationSettings)
        { }
    }

    public class PaginatedApplicationSettings
    {
        public ApplicationSettings applicationSettings { get; set; }
        public int totalCount { get; set; }
    }
}
