/*
 * Defines a note type keyed by a short string id, with a description, mapped to tblNoteType.
 * NoteTypes holds them through SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class NoteTypes : SyradexList<NoteType>
    {
        public NoteTypes() : base() { }
        public NoteTypes(IEnumerable<NoteType> noteTypes) : base(noteTypes) { }
    }

    public class NoteType : SyradexBase
    {
        public NoteType() : base() { }

        /// <summary>
        /// Unlike most ids here, this key is a string. Required rejects null or empty values, and
        /// StringLength caps it at 10 characters.
        /// </summary>
        [Required()]
        [StringLength(maximumLength: 10)]
        [Metadata(columnName: "NoteTypeID", tableName: "tblNoteType")]
        public string id { get; set; }

        [Required()]
        [StringLength(maximumLength: 100)]
        [Metadata(columnName: "NoteTypeDesc")]
        public string description { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
