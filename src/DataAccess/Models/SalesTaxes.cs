/*
 * Models sales tax rows and a SyradexList collection of them. Metadata attributes give each mapped
 * property a column name, and on id they also give the table name tblSalesTax. itemId is marked as
 * linking to the ID column of tblItems. DataAnnotations attributes set string length limits and
 * mark the required fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SalesTaxes : SyradexList<SalesTax>
    {
        public SalesTaxes()
        {
        }

        public SalesTaxes(IEnumerable<SalesTax> salesTaxes) : base(salesTaxes)
        {
        }
    }

    public class SalesTax : SyradexBase
    {
        /// <summary>
        /// StringLength limits state codes to two characters; fromState has no Required attribute,
        /// while toState does.
        /// </summary>
        [Metadata(columnName = "State")]
        [StringLength(2)]
        public string fromState { get; set; }

        [Metadata(columnName = "Description")]
        [StringLength(50)]
        public string description { get; set; }

        /// <summary>
        /// taxRate is nullable, so a row can have no rate.
        /// </summary>
        [Metadata(columnName = "TaxRate")]
        public decimal? taxRate { get; set; }

        [Metadata(columnName = "ToState")]
        [Required]
        [StringLength(2)]
        public string toState { get; set; }

        /// <summary>
        /// RequiredAttribute only rejects null, so a non-nullable int or DateTime passes validation
        /// even at 0 or DateTime.MinValue.
        /// </summary>
        [Metadata(columnName = "PKID", tableName = "tblSalesTax")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "ItemID", fkColumnName = "ID", fkTableName = "tblItems")]
        public int? itemId { get; set; }

        [Metadata(columnName = "Priority")]
        public int? priority { get; set; }

        /// <summary>
        /// The audit fields and rowVersion have no Metadata attribute, unlike the properties above.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        /// <summary>
        /// beginDate and endDate bound the period of the row, and both are Required.
        /// </summary>
        [Metadata(columnName = "BeginDate")]
        [Required]
        public DateTime beginDate { get; set; }

        [Metadata(columnName = "EndDate")]
        [Required]
        public DateTime endDate { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
