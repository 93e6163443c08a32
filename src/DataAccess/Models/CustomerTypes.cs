/*
 * Models a customer type lookup entry: an id and a type name of up to 50 characters, mapped to
 * tblCustomerTypes. It also has audit fields, a rowVersion and a SyradexList collection type.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Enums;
using Metadata = LordeVan.MiddleTier.Utilities.Metadata;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerTypes : SyradexList<CustomerType> {
        public CustomerTypes() {}

        public CustomerTypes(IEnumerable<CustomerType> customerTypes) : base(customerTypes) { }
    }

    public class CustomerType : SyradexBase
    {
        public CustomerType() { }

        /// <summary>
        /// The id is marked isNullable = false in its Metadata instead of carrying Required. Only
        /// id and type are mapped to columns.
        /// </summary>
        [Metadata(columnName = "CustTypeID", tableName = "tblCustomerTypes", isNullable = false)]
        public int id { get; set; }

        [Metadata(columnName = "CustType")]
        [StringLength(50)]
        public string type { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
