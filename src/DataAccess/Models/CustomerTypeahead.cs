/*
 * Carries customer id and name pairs for a typeahead lookup, mapped through Metadata to CustID and
 * LocalName of tblCustomer. A paginated result wraps a list of them together with totalResults.
 */
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedCustomerIdAndNames : SyradexBase
    {
        public int totalResults { get; set; }
        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public CustomerIdAndNames customers { get; set; } = new CustomerIdAndNames();
    }

    public class CustomerIdAndNames : SyradexList<CustomerIdAndName> {
        public CustomerIdAndNames() { }
        public CustomerIdAndNames(IEnumerable<CustomerIdAndName> customerNameAndIds) : base(customerNameAndIds) { }
    }

    public class CustomerIdAndName : SyradexBase
    {
        [Metadata(columnName = "CustID", tableName = "tblCustomer")]
        public int id { get; set; }

        [Metadata(columnName = "LocalName")]
        public string name { get; set; }
    }
}
