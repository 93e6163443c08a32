/*
 * Defines Facility, an id and a name with a Geopoint, and Facilities, a plain List of them that
 * can be built empty, from an enumerable or from params.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Facilities : List<Facility>
    {
        public Facilities() : base() { }
        public Facilities(IEnumerable<Facility> facilities) : base(facilities) { }
        /// <summary>
        /// Adds each item in the given order. A null array makes the foreach throw.
        /// </summary>
        public Facilities(params Facility[] facilities) : this()
        {
            foreach (var f in facilities) this.Add(f);
        }
    }
    public class Facility : SyradexBase
    {
        public Facility() { }

        public int id { get; set; }
        public string name { get; set; }
        public Geopoint geopoint { get; set; }
    }
}
