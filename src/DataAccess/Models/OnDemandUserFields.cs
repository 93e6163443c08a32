/*
 * Thirteen free-text slots, userData0 through userData12, tied to an order id, with who last
 * updated them and when, plus a row-version array. OnDemandOrder.userFields holds one instance.
 */
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OnDemandUserFields : SyradexBase
    {
        public OnDemandUserFields()
        {
        }

        /// <summary>
        /// Nullable, so a freshly created instance, like the one OnDemandOrder pre-creates, has no
        /// order id until one is assigned.
        /// </summary>
        public decimal? orderId { get; set; }
        public string userData0 { get; set; }
        public string userData1 { get; set; }
        public string userData2 { get; set; }
        public string userData3 { get; set; }
        public string userData4 { get; set; }
        public string userData5 { get; set; }
        public string userData6 { get; set; }
        public string userData7 { get; set; }
        public string userData8 { get; set; }
        public string userData9 { get; set; }
        public string userData10 { get; set; }
        public string userData11 { get; set; }
        public string userData12 { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime? UpdatedWhen { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
