/*
 * Models a stored image with a required description, raw picture bytes and audit fields. It adds a
 * SyradexList and a paged wrapper that pairs such a list with a total count.
 */
using LordeVan.MiddleTier.Utilities;
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class Images : SyradexList<Image> {
        public Images() {}

        public Images(System.Collections.Generic.IEnumerable<Image> images) : base(images) {}
    }
    
    public class PaginatedImages {
        /// <summary>
        /// Unlike PaginatedDispatchDrivers, this list has no initializer and stays null until set.
        /// </summary>
        public Images images { get; set; }
        public int totalCount { get; set; }
    }

    public class Image : SyradexBase {
        public Image() {}

        [Metadata(columnName = "ImageID",
            tableName = "tblImages")]
        [Required]
        public int id { get; set; }

        /// <summary>
        /// The description must be present and at most 100 characters long.
        /// </summary>
        [Metadata(columnName = "Description")]
        [StringLength(100)]
        [Required]
        public string description { get; set; }

        /// <summary>
        /// Marked isExcluded in Metadata and defaulted to an empty array, so reading picture on a
        /// new object gives length 0, not null.
        /// </summary>
        [Metadata(isExcluded = true)]
        public byte[] picture { get; set; } = new byte[0];

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        //Concurrency control
        public byte[] rowVersion { get; set; }
    }
}
