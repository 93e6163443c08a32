/*
 * Defines a label keyed by a Guid with a description of at most 200 characters, plus its
 * SyradexList collection. PaginatedLabels pairs a Labels list with a separate totalCount.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Labels : SyradexList<Label>
    {
        public Labels() : base() { }
        public Labels(IEnumerable<Label> labels) : base(labels) { }
    }

    /// <summary>
    /// totalCount is independent of labels.Count, so it can report more rows than the list holds.
    /// PaginatedLabels does not derive from SyradexBase.
    /// </summary>
    public class PaginatedLabels
    {
        public Labels labels { get; set; }
        public int totalCount { get; set; }
    }

    public class Label: SyradexBase
    {
        public Label() : base() { }

        /// <summary>
        /// Required on a Guid never fails, since Guid is a value type.
        /// </summary>
        [Required]
        [Metadata(columnName: "ID", tableName: "tblLabels")]
        public Guid id { get; set; }

        [Metadata(columnName: "Description")]
        [Required()]
        [StringLength(200)]
        public string description { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
