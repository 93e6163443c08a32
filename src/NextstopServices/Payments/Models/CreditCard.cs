/*
 * Holds one customer's stored card token as the credit card service maps it from a row; lastFour,
 * description and type may be null.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;

namespace LordeVan.MiddleTier.NextstopServices.Payments.Models
{
    public class CreditCard : SyradexBase
    {
        public int pkid { get; set; }
        public string tokenId { get; set; }
        public int custId { get; set; }
        public DateTime dateLastAuthorized { get; set; }
        public string lastFour { get; set; }
        public string description { get; set; }
        public int? type { get; set; }
    }
}
