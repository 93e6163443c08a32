/*
 * Describes an order type by id, description and sort order, with value semantics. Two summaries
 * are equal when the JSON forms of these three fields match, and ToString returns that same JSON.
 */
using Newtonsoft.Json.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderTypeSummary : SyradexBase
    {
        public OrderTypeSummary()
        {
        }

        public int orderTypeId { get; set; }
        public string orderTypeDescription { get; set; }
        public int orderTypeSortOrder { get; set; }

        public override string ToString()
        {
            return ToJson(this);
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a base
        /// instance, even with identical fields.
        /// </summary>
        public override bool Equals(object other)
        {
            return other != null &&
                   other.GetType() == GetType() &&
                   ToJson(this).Equals(ToJson((OrderTypeSummary)other));
        }

        /// <summary>
        /// Mixes the same three fields, so equal summaries get equal hashes. For id 2, a null
        /// description and sort order 5, the steps give 2, then 794, then 315218 XOR 5 = 315223.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = orderTypeId;
            hashCode = (hashCode * 397) ^ (orderTypeDescription != null ? orderTypeDescription.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ orderTypeSortOrder;
            return hashCode;
        }

        private static string ToJson(OrderTypeSummary summary)
        {
            var jObject = new JObject
            {
                { nameof(orderTypeId), summary.orderTypeId },
                { nameof(orderTypeDescription), summary.orderTypeDescription },
                { nameof(orderTypeSortOrder), summary.orderTypeSortOrder }
            };
            return jObject.ToString();
        }
    }
}
