/*
 * Describes a deduction item by id and description, with an optional glAccountId and a rowVersion.
 * DeductionItems collects them through SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DeductionItems : SyradexList<DeductionItem>
    {
        public DeductionItems() : base() { }
        public DeductionItems(IEnumerable<DeductionItem> deductionItems) : base(deductionItems) { }
    }
    public class DeductionItem : SyradexBase
    {
        public DeductionItem() : base() { }

        public int id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Nullable, so an item may have no account link.
        /// </summary>
        public int? glAccountId { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
