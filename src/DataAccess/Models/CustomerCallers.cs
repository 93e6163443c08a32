/*
 * Describes a caller contact that belongs to a customer, mapped through Metadata to columns of
 * tblCustomerCallers. A list type and a paginated wrapper pair one list with a totalCount. Contact
 * details, three override flags and the created and updated audit fields sit beside a rowVersion.
 * Each caller also carries an Address object that is marked isExcluded in its Metadata.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerCallers : SyradexList<CustomerCaller>
    {
        public CustomerCallers() { }

        public CustomerCallers(IEnumerable<CustomerCaller> customerCallers) : base(customerCallers) { }
    }

    public class PaginatedCustomerCallers
    {
        /// <summary>
        /// Starts null, and totalCount does not depend on its Count.
        /// </summary>
        public CustomerCallers customerCallers { get; set; }
        public int totalCount { get; set; }

        public PaginatedCustomerCallers() { }
    }

    public class CustomerCaller : SyradexBase
    {
        public CustomerCaller() { }

        /// <summary>
        /// Required on the int and bool properties cannot fail, since value types are never null. A
        /// caller with custId 0 or an unset flag still validates.
        /// </summary>
        [Metadata(columnName = "CallerID", tableName = "tblCustomerCallers")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "CustID")]
        [Required]
        public int custId { get; set; }

        [Metadata(columnName = "Caller")]
        [StringLength(50)]
        public string caller { get; set; }

        [Metadata(columnName = "EmailAddress")]
        [StringLength(100), Email]
        public string email { get; set; }

        [Metadata(columnName = "BillingGroup")]
        [StringLength(50)]
        public string billingGroup { get; set; }

        [Metadata(columnName = "GeneralComments")]
        [StringLength(1000)]
        public string comments { get; set; }

        [Metadata(columnName = "Phone")]
        [StringLength(50), Phone]
        public string phone { get; set; }

        [Metadata(columnName = "Fax")]
        [StringLength(50), Phone]
        public string fax { get; set; }

        [Metadata(columnName = "OverrideEmailAddress")]
        [Required]
        public bool overrideEmail { get; set; }

        [Metadata(columnName = "OverrideBillingGroup")]
        [Required]
        public bool overrideBillingGroup { get; set; }

        [Metadata(columnName = "OverrideAddress")]
        [Required]
        public bool overrideAddress { get; set; }

        [Metadata(columnName = "CompanyName")]
        [StringLength(50)]
        public string companyName { get; set; }

        [Metadata(columnName = "ContactTitle")]
        [StringLength(50)]
        public string contactTitle { get; set; }

        /// <summary>
        /// The audit fields carry no Metadata attribute, unlike the column-mapped properties above.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }

        /// <summary>
        /// Initialized to a new Address on construction, so reading caller.address needs no null
        /// check unless something assigns null.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Address address { get; set; } = new Address();
    }
}
