/*
 * Models route sort rules. RouteSortRule holds an id, a required description of up to 100
 * characters, a row version and created/updated audit fields. RouteSortRules and
 * PaginatedRouteSortRules give the list and paged forms.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{



    public class RouteSortRules : SyradexList<RouteSortRule>
    {
        public RouteSortRules() : base() { }

        public RouteSortRules(System.Collections.Generic.IEnumerable<RouteSortRule> routeSortRules) : base(routeSortRules) { }
    }
    public class PaginatedRouteSortRules
    {

        public RouteSortRules routeSortRules { get; set; }
        public int totalCount { get; set; }
    }




    public class RouteSortRule : SyradexBase
    {

        public RouteSortRule() : base() { }

        [Metadata(columnName = "RuleID", tableName = "tblRouteSortRule")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// Under standard DataAnnotations, Required rejects null, empty or whitespace-only text,
        /// and StringLength only caps the length at 100.
        /// </summary>
        [Metadata(columnName = "Description")]
        [Required]
        [StringLength(100)]
        public string description { get; set; }

        /// <summary>
        /// Carries no Metadata tag, like the audit fields below it.
        /// </summary>
        public byte[] rowVersion { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public System.DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public System.DateTime? updatedWhen    { get; set; }
    }
}
