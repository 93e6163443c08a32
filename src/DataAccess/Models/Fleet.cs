/*
 * Describes a fleet by id, description and dispatchEmail, plus audit stamps. Fleets can be built
 * from a sequence or from a params list.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Fleets : SyradexList<Fleet>
    {
        public Fleets() : base() { }
        public Fleets(IEnumerable<Fleet> fleets) : base(fleets) { }
        public Fleets(params Fleet[] fleets) : base(fleets) { }
    }

    public class Fleet : SyradexBase
    {
        public Fleet() : base() { }
        public Fleet(int id) {
            this.id = id;
        }

        /// <summary>
        /// Chains to Fleet(int id), so id is set first and description second. Fleet(int id) itself
        /// runs the base parameterless constructor implicitly.
        /// </summary>
        public Fleet(int id, string description): this(id) {
            this.description = description;
        }

        public int id { get; set; }
        public string description { get; set; }

        public string dispatchEmail { get; set; }

        public string createdBy { get; set; }
        public string updatedBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }


}
