/*
 * Defines a billing cycle as a nullable id, a description and a rowVersion byte array, plus a
 * SyradexList collection of them. None of its properties carry Metadata or validation attributes.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using Metadata = LordeVan.MiddleTier.Utilities.Metadata;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class BillingCycles : SyradexList<BillingCycle>
    {
        public BillingCycles() { }

        public BillingCycles(IEnumerable<BillingCycle> billingCycles) : base(billingCycles) { }
    }

    public class BillingCycle : SyradexBase
    {
        public BillingCycle() { }

        public int? id { get; set; }

        public string description { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
