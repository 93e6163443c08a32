/*
 * Holds file attachments, each tied to a parent document by its type and numeric ID, with file
 * content carried as base64 text or an S3 path, plus a list type that can start empty or from a
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Attachments : List<Attachment>
    {
        public Attachments() : base() { }
        /// <summary>
        /// Copies the items into a new list; a null sequence makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public Attachments(IEnumerable<Attachment> attachments) : base(attachments) { }
    }


    public class Attachment : SyradexBase
    {
        #region Constructors
        public Attachment() : base() { }
        #endregion

        #region Properties
        /// <summary>
        /// Null when no id is set.
        /// </summary>
        public int? id { get; set; }
        [Enum]
        public Enums.FileEnums.PARENT_DOC_TYPE parentDocType { get; set; }
        public Decimal parentDocID { get; set; }
        public string fileName { get; set; }
        public string description { get; set; }
        [Enum]
        public Enums.FileEnums.FILE_CATEGORY? fileCategory { get; set; }
        public string base64EncodedData { get; set; }
        public string s3FilePath { get; set; }
        #endregion
    }
}
