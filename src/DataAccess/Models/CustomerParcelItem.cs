/*
 * Links a customer to a parcel item and records, as three byte lists, which parcel types are
 * required, optional or disabled for that pairing. CustomerParcelItems gathers the rows through
 * SyradexList. The Metadata names tblCustomerParcelItems and the foreign keys into tblCustomer and
 * tblParcelItems.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerParcelItems : SyradexList<CustomerParcelItem>
    {
        public CustomerParcelItems() : base() { }
        public CustomerParcelItems(IEnumerable<CustomerParcelItem> customerParcelItem) : base(customerParcelItem) { }
    }
    public class CustomerParcelItem : SyradexBase
    {
        public CustomerParcelItem() : base() { }
        [Metadata(columnName: "PKID", tableName: "tblCustomerParcelItems")]
        public int id { get; set; }

        /// <summary>
        /// Required on a non-nullable int never fails, because the value is never null, so a custId
        /// of 0 still passes validation.
        /// </summary>
        [Required()]
        [Metadata(fkTableName: "tblCustomer", fkColumnName: "CustID")]
        public int custId { get; set; }

        [Required()]
        [Metadata(fkTableName: "tblParcelItems", fkColumnName: "PKID")]
        public int parcelItemId { get; set; }
        /// <summary>
        /// These lists have no initializer, so they stay null until assigned. Their bytes share the
        /// type of ParcelType.id.
        /// </summary>
        public List<byte> requiredParcelTypes { get; set; }
        public List<byte> optionalParcelTypes { get; set; }
        public List<byte> disabledParcelTypes { get; set; }

        [StringLength(maximumLength: 50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        [StringLength(maximumLength: 50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
