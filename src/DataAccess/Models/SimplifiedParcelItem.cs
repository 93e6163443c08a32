/*
 * Carries a parcel item reduced to its id, description and one enforcement option.
 * SimplifiedParcelItems collects them through SyradexList.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SimplifiedParcelItems: SyradexList<SimplifiedParcelItem>
    {
        public SimplifiedParcelItems() : base() { }
        public SimplifiedParcelItems(IEnumerable<SimplifiedParcelItem> simplifiedParcelItems) : base(simplifiedParcelItems) { }
    }
    public class SimplifiedParcelItem : SyradexBase
    {
        public SimplifiedParcelItem() : base() { }
        public int id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Uses the same enum as ParcelType.refrigerationEnforcement but has no initializer. A new
        /// item therefore holds default(DATA_ENFORCEMENT_OPTIONS) until set, whereas ParcelType
        /// starts at DISABLED.
        /// </summary>
        public ParcelEnums.DATA_ENFORCEMENT_OPTIONS enforcement { get; set; }
    }
}
