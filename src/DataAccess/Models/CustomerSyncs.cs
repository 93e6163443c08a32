/*
 * Shapes a customer sync exchange. A CustomerSyncRequest names a custId and its lastUpdated time.
 * A CustomerSync answer splits customers into created and updated lists, plus a list of deleted
 * ids. Each CustomerForSync extends SimplifiedCustomer with its lastUpdated time, status codes,
 * parcel types, and parcel items keyed by byte.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerSync
    {
        /// <summary>
        /// All three collections start empty rather than null, so callers can add to them or
        /// iterate over them without a null check.
        /// </summary>
        public CustomersForSync created { get; set; } = new CustomersForSync();
        public CustomersForSync updated { get; set; } = new CustomersForSync();
        public List<int> deletedIds { get; set; } = new List<int>();
    }

    public class CustomersForSync : List<CustomerForSync>
    {
        public CustomersForSync() { }
        public CustomersForSync(IEnumerable<CustomerForSync> customersForSync) : base(customersForSync) { }
    }

    public class CustomerForSync : SimplifiedCustomer
    {
        public DateTime? lastUpdated { get; set; }
        public StatusCodes statusCodes { get; set; } = new StatusCodes();
        public ParcelTypes parcelTypes { get; set; } = new ParcelTypes();
        public Dictionary<byte, SimplifiedParcelItems> parcelTypeItems { get; set; } = new Dictionary<byte, SimplifiedParcelItems>();
    }

    public class CustomerSyncRequests : List<CustomerSyncRequest>
    {
        public CustomerSyncRequests() { }
        public CustomerSyncRequests(IEnumerable<CustomerSyncRequest> customerSyncRequests) : base(customerSyncRequests) { }
    }

    public class CustomerSyncRequest
    {
        public int custId { get; set; }
        public DateTime lastUpdated { get; set; }
    }
}
