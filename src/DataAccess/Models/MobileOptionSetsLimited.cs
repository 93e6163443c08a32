/*
 * Represents one page of mobile option set summaries, each with an id, name, description and user
 * count. The wrapper pairs that list with totalResults, which is set on its own and not taken from
 * the list's length.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.Utilities.Providers;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedMobileOptionSetLimited : SyradexBase
    {
        /// <summary>
        /// This is a public field rather than a property, unlike the other members here.
        /// </summary>
        public List<MobileOptionSetLimited> mobileOptionSetsLimited;

        public PaginatedMobileOptionSetLimited() { }

        public PaginatedMobileOptionSetLimited(List<MobileOptionSetLimited> mobileOptionSetsLimited, int totalResults)
        {
            this.mobileOptionSetsLimited = mobileOptionSetsLimited;
            this.totalResults = totalResults;
        }

        public int totalResults { get; set; }
    }

    public class MobileOptionSetLimited : SyradexBase
    {
        public MobileOptionSetLimited() { }

        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int mobileUserCount { get; set; }
    }
}
