/*
 * A named set of option entries with a description, an optional last-update time and a row-version
 * byte array; MobileOptionSets is a list of sets.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class MobileOptionSets : List<MobileOptionSet>
    {
        public MobileOptionSets() : base()
        {
        }

        public MobileOptionSets(IEnumerable<MobileOptionSet> mobileOptionSets) : base(mobileOptionSets)
        {
        }
    }


    public class MobileOptionSet : SyradexBase
    {
        public MobileOptionSet()
        {
        }

        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public DateTime? lastUpdate { get; set; }

        /// <summary>
        /// The constructor does not create this, so it is null until assigned.
        /// </summary>
        public MobileOptionEntries mobileOptionEntries { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
