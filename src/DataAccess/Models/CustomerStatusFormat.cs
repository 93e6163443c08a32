/*
 * Ties a customer and a status code to an optional message format and a required flag. Metadata on
 * each property names its column in tblCustomerStatusFormat and, for the keys, the table and
 * column they reference. CustomerStatusFormats is a plain List rather than a SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerStatusFormats : List<CustomerStatusFormat>
    {
        public CustomerStatusFormats() : base() { }
        public CustomerStatusFormats(IEnumerable<CustomerStatusFormat> formats) : base(formats) { }
    }

    public class CustomerStatusFormat : SyradexBase
    {
        public CustomerStatusFormat() : base() { }

        [Required]
        [Metadata(columnName: "PKID", tableName: "tblCustomerStatusFormat")]
        public int id { get; set; }

        [Required()]
        [Metadata(columnName: "CustID", fkTableName: "tblCustomer", fkColumnName: "CustID")]
        public int custId { get; set; }

        /// <summary>
        /// The Metadata records both the lookup table tblLkupStatusCode and the enum type, so the
        /// stored codes and the CUSTOMER_STATUS_CODE members must stay in step.
        /// </summary>
        [Required()]
        [Metadata(columnName: "StatusCode", fkTableName: "tblLkupStatusCode", fkColumnName: "StatusCode", enumType: typeof(CustomerEnums.CUSTOMER_STATUS_CODE))]
        public CustomerEnums.CUSTOMER_STATUS_CODE statusCode { get; set; }

        /// <summary>
        /// Nullable, so a status can have no format. When set, it points at
        /// tblMessageFormats.MessageFormatID, the same column that MessageFormat.id maps to.
        /// </summary>
        [Metadata(columnName: "MessageFormatID", fkTableName: "tblMessageFormats", fkColumnName: "MessageFormatID")]
        public int? messageFormatId { get; set; }

        [Required()]
        [Metadata(columnName: "Required")]
        public bool required { get; set; }

        /// <summary>
        /// Audit names here allow 100 characters, where most other models allow 50.
        /// </summary>
        [StringLength(maximumLength: 100)]
        public string createdBy { get; set; }

        [StringLength(maximumLength: 100)]
        public string updatedBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
