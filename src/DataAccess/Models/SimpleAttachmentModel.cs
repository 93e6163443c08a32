/*
 * Holds attachment records. Each SimpleAttachment names a file with a description and links it to
 * a parent document through a type enum and a decimal id, with an optional category and audit
 * fields. SimpleAttachments is a plain List, so it has no Clone or DeepClone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SimpleAttachments : List<SimpleAttachment>
    {
        public SimpleAttachments() : base() { }
        public SimpleAttachments(IEnumerable<SimpleAttachment> attachments) : base(attachments) { }
    }

    public class SimpleAttachment : SyradexBase
    {
        #region Constructors
        public SimpleAttachment() : base() { }
        #endregion

        #region Properties
        public int id { get; set; }
        public Enums.FileEnums.PARENT_DOC_TYPE parentDocType { get; set; }
        public decimal parentDocID { get; set; }
        public string fileName { get; set; }
        public string description { get; set; }
        public Enums.FileEnums.FILE_CATEGORY? fileCategory { get; set; }
        /// <summary>
        /// Allows 100 characters, double the 50 on Customer's audit names; null passes.
        /// </summary>
        [StringLength(100)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(100)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        #endregion
    }
}
