/*
 * Holds one rate item's settings. Each nullable field has a Val twin that returns zero when it is
 * unset, so code reading the Val cannot tell unset from an explicit zero.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateItem : SyradexBase
    {
        public RateItem()
        {
        }

        public decimal? rate { get; set; }
        public decimal rateVal { get { return (rate.GetValueOrDefault()); } }
        /// <summary>
        /// perUom is a non-nullable int, unlike overUom, and so has no Val twin.
        /// </summary>
        public int perUom { get; set; }
        public int? overUom { get; set; }
        public int overUomVal { get { return (overUom.GetValueOrDefault()); } }
        public bool chargeForInitial { get; set; }
        public byte? roundingFactor { get; set; }
        public byte roundingFactorVal { get { return (roundingFactor.GetValueOrDefault()); } }
        public byte? driverSplit { get; set; }
        public byte driverSplitVal { get { return (driverSplit.GetValueOrDefault()); } }
        /// <summary>
        /// A long, wider than the int ids used by the other models here.
        /// </summary>
        public long rateItemsId { get; set; }
        public bool useNextBreak { get; set; }
        public bool breakFlag { get; set; }
        public bool ignoreBaseDriverSplit { get; set; }
        public int? maxQty { get; set; }
        public int maxQtyVal { get { return (maxQty.GetValueOrDefault()); } }
        public string itemDescription { get; set; }
        public bool rateIndividualPieces { get; set; }
    }
}
