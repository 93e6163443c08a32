/*
 * Defines status codes read from tblExceptionCodes and a list type for them. Each code has a
 * string id of up to 10 characters, a description, a type enum read from ExceptionTypeID and flags
 * for internet and mobile display. The audit fields, the active flag and rowVersion carry no
 * Metadata attribute, so no column names are declared for them here.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class StatusCodes : SyradexList<StatusCode>
    {
        public StatusCodes() { }
        public StatusCodes(IEnumerable<StatusCode> statusCodes) : base(statusCodes) { }
    }

    public class StatusCode : SyradexBase
    {
        public StatusCode() { }

        [Metadata(columnName = "ExceptionID", tableName = "tblExceptionCodes")]
        [StringLength(10)]
        public string id { get; set; }
        [Metadata(columnName = "ExceptionDesc")]
        [StringLength(100)]
        public string description { get; set; }

        /// <summary>
        /// The Metadata attribute names STATUS_CODE_TYPE as the enum for this column, and the
        /// property itself also carries the Enum attribute.
        /// </summary>
        [Metadata(columnName = "ExceptionTypeID", enumType = typeof(StatusCodeEnums.STATUS_CODE_TYPE))]
        [Enum]
        public StatusCodeEnums.STATUS_CODE_TYPE type { get; set; }

        [Metadata(columnName = "InternetDisplay")]
        public bool displayInInternet { get; set; }

        [Metadata(columnName = "MobileDisplay")]
        public bool displayInMobile { get; set; }
        /// <summary>
        /// The audit name fields have 50-character limits, but their timestamps are nullable and
        /// may be absent.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public bool isActive { get; set; }
        /// <summary>
        /// A raw byte array kept with the record; nothing in this class reads or compares it.
        /// </summary>
        public byte[] rowVersion { get; set; }
    }
}
