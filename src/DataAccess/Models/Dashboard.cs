/*
 * Describes a dashboard record and the types it contains. Dashboard's scalar properties carry
 * Metadata tying them to columns of tblDashboards, while its two nested lists are flagged
 * isExcluded. DashboardColumns holds lists of int ids, and DashboardPermission pairs a user id
 * with an edit flag.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Dashboards : SyradexList<Dashboard>
    {
        public Dashboards() { }

        public Dashboards(IEnumerable<Dashboard> dashboards) : base(dashboards) { }
    }

    public class Dashboard : SyradexBase
    {
        public Dashboard() { }

        /// <summary>
        /// Only this property names the table; the later Metadata entries give just column or
        /// foreign-key details.
        /// </summary>
        [Metadata(columnName = "ID", tableName = "tblDashboards")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "Name")]
        [StringLength(100), Required]
        public string name { get; set; }

        [Metadata(columnName = "Description")]
        [StringLength(1000)]
        public string description { get; set; }

        [Metadata(columnName = "Owner", fkTableName = "tblPermissions", fkColumnName = "UserID")]
        [StringLength(50), Required]
        public string owner { get; set; }

        /// <summary>
        /// Typed as an enum, with Metadata also naming that enum type and the lookup table
        /// tblLkupDashboardLayouts it references by ID.
        /// </summary>
        [Metadata(columnName = "Layout", fkTableName = "tblLkupDashboardLayouts", fkColumnName = "ID", enumType = typeof(DashboardEnums.LAYOUT))]
        [Enum]
        public DashboardEnums.LAYOUT layout { get; set; }

        /// <summary>
        /// The audit fields and rowVersion carry no Metadata attribute, unlike the properties
        /// above.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new Dashboard has non-null columns unless a caller assigns
        /// null.
        /// </summary>
        [Metadata(isExcluded = true)]
        public DashboardColumns columns { get; set; } = new DashboardColumns();

        [Metadata(isExcluded = true)]
        public DashboardPermissions usersWithAccess { get; set; } = new DashboardPermissions();
    }

    /// <summary>
    /// The outer list holds the columns, and each inner list holds int ids.
    /// </summary>
    public class DashboardColumns : List<List<int>>
    {
        public DashboardColumns() { }
        public DashboardColumns(IEnumerable<List<int>> widgetIds) : base(widgetIds) { }
    }

    public class DashboardPermissions : List<DashboardPermission>
    {
        public DashboardPermissions() { }
        public DashboardPermissions(IEnumerable<DashboardPermission> permissions) : base(permissions) { }
    }

    public class DashboardPermission
    {
        public DashboardPermission() { }
        /// <summary>
        /// Gets the user's string id through GetIdAsString and passes it to the string constructor.
        /// </summary>
        public DashboardPermission(User user, bool canEdit) : this(user.GetIdAsString(), canEdit) { }
        public DashboardPermission(string userId, bool canEdit)
        {
            this.userId = userId;
            this.canEdit = canEdit;
        }

        [Required] public string userId { get; set; }
        [Required] public bool canEdit { get; set; }
    }
}
