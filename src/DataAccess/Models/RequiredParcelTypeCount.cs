/*
 * Records how many of one required parcel type were counted and when, plus a list type for such
 * records. Both the count and the timestamp may be null.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RequiredParcelTypeCounts : List<RequiredParcelTypeCount>
    {
        public RequiredParcelTypeCounts()
        {
        }
        public RequiredParcelTypeCounts(IEnumerable<RequiredParcelTypeCount> requiredParcelTypeCounts) : base(requiredParcelTypeCounts)
        {
        }
    }

    public class RequiredParcelTypeCount : SyradexBase
    {
        public RequiredParcelTypeCount()
        {
        }

        public DateTime? capturedWhen { get; set; }
        public ParcelRequiredType parcelType { get; set; }
        public int? count { get; set; }
    }
}
