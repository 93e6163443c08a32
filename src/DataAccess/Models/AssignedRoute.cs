/*
 * Models a route with its schedule and assigned driver, plus a typed list and a page wrapper whose
 * total count is set separately from the list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AssignedRoutes : SyradexList<AssignedRoute>
    {
        public AssignedRoutes() { }

        public AssignedRoutes(IEnumerable<AssignedRoute> assignedRoutes) : base(assignedRoutes)
        { }
    }

    public class PaginatedAssignedRoutes
    {
        public AssignedRoutes assignedRoutes { get; set; }
        public int totalCount { get; set; }
    }

    public class AssignedRoute : SyradexBase
    {
        public AssignedRoute() { }

        /// <summary>
        /// Only routeId names a table; the other properties give a column name alone.
        /// </summary>
        [Metadata(columnName = "RouteID", tableName = "tblRoutes")]
        [StringLength(10)]
        public string routeId { get; set; }

        [Metadata(columnName = "Description")]
        [StringLength(50)]
        public string description { get; set; }

        [Metadata(columnName = "ScheduledStartTime")]
        public System.DateTime? scheduledStartTime { get; set; }

        [Metadata(columnName = "ScheduledEndTime")]
        public System.DateTime? scheduledEndTime { get; set; }

        /// <summary>
        /// driverId is nullable, so a route row can carry no driver; driverName maps to a column
        /// called Name and allows up to 101 characters.
        /// </summary>
        [Metadata(columnName = "DriverID")]
        public int? driverId { get; set; }

        [Metadata(columnName = "Name")]
        [StringLength(101)]
        public string driverName { get; set; }
    }
}
