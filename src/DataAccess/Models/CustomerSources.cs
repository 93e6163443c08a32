/*
 * Models a customer source lookup entry: an id and a source text of up to 50 characters, mapped to
 * tblCustomerSources. It also has audit fields and a rowVersion, and a SyradexList collection type
 * holds the entries.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using LordeVan.MiddleTier.Utilities;
using Metadata = LordeVan.MiddleTier.Utilities.Metadata;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerSources : SyradexList<CustomerSource> {
        public CustomerSources() {}

        public CustomerSources(IEnumerable<CustomerSource> customerSources) : base(customerSources) { }
    }

    public class CustomerSource : SyradexBase
    {
        public CustomerSource() { }

        /// <summary>
        /// Only id and source carry Metadata; the audit fields and rowVersion have none. Required
        /// cannot reject an id of 0.
        /// </summary>
        [Metadata(columnName = "CustSourceID", tableName = "tblCustomerSources")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "CustSource")]
        [StringLength(50)]
        public string source { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
