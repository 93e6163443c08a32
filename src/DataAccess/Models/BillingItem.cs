/*
 * Defines a billing item record with an id, description, optional display flag and a billing item
 * type, plus a list type that only adds constructors, one copying any sequence.
 */
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class BillingItems : List<BillingItem>
    {
        public BillingItems()
        {
        }
        public BillingItems(IEnumerable<BillingItem> lst) : base (lst)
        {
        }
    }

    public class BillingItem : SyradexBase
    {
        public BillingItem()
        {
        }

        public int Id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Nullable, so null is a third state besides true and false, and no default is supplied
        /// for it here.
        /// </summary>
        public bool? displayIndividually { get; set; }
        public RatingEnums.BILLING_ITEM_TYPE billingItemType { get; set; }
    }
}
