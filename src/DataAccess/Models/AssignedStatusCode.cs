/*
 * Models one status code assigned to an order, plus a List-based collection of them. The Metadata
 * attributes tie id to PKID of tblorderStatusCodes, orderId to tblOrder.OrderID and statusCode to
 * tblExceptionCodes.ExceptionID, and mark orsid, createdBy, updatedBy and statusCodeDesc with
 * isExcluded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AssignedStatusCodes : List<AssignedStatusCode>
    {
        public AssignedStatusCodes()
        {
        }

        /// <summary>
        /// Copies the given items into the new list; a null argument throws ArgumentNullException
        /// from List&lt;T&gt;.
        /// </summary>
        public AssignedStatusCodes(IEnumerable<AssignedStatusCode> statusCodes) : base(statusCodes)
        {
        }
    }

    
    public class AssignedStatusCode : SyradexBase
    {
        public AssignedStatusCode()
        {
        }

        [Metadata(fkTableName = "tblOrder", fkColumnName = "OrderID")]
        public decimal? orderId { get; set; }

        [Metadata(isExcluded = true)]
        public int? orsid { get; set; }

        [Metadata(tableName = "tblorderStatusCodes", columnName = "PKID")]
        public int id { get; set; }

        [Metadata(isExcluded = true)]
        public string createdBy { get; set; }

        /// <summary>
        /// Not nullable, so an unfilled instance holds DateTime.MinValue here and in updatedWhen.
        /// </summary>
        public DateTime createdWhen { get; set; }

        [Metadata(isExcluded = true)]
        public string updatedBy { get; set; }

        public DateTime updatedWhen { get; set; }

        [Metadata(fkTableName = "tblExceptionCodes", fkColumnName = "ExceptionID")]
        public string statusCode { get; set; }

        [Metadata(isExcluded = true)]
        public string statusCodeDesc { get; set; }

        public string statusComment { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
