/*
 * XdUser describes an application user: user id, parent user, tip-of-day flag, password, audit
 * fields, row version, and sets of permissions and allowed fleets, custom procedures, business
 * units and query groups. XdUsers is a SyradexList of them, and PaginatedXdUsers pairs one page
 * with a total count. Metadata attributes tag properties with column and table names or mark them
 * isExcluded. Setting password also computes hashedPassword.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Security;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class XdUsers : SyradexList<XdUser> {

        public XdUsers()
        {

        }

        public XdUsers(System.Collections.Generic.IEnumerable<XdUser> xdUsers)
            : base(xdUsers)
        {

        }
    }

    public class PaginatedXdUsers
    {
        /// <summary>
        /// xdUsers is not initialised and stays null until assigned.
        /// </summary>
        public XdUsers xdUsers { get; set; }
        public int totalCount { get; set; }

        public PaginatedXdUsers()
        {

        }
    }


    public class XdUser : UserBase
    {
        private string _password;

        /// <summary>
        /// These collections start empty rather than null, so callers can add to them right after
        /// construction.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Dictionary<String, bool> permissions { get; set; } = new Dictionary<string, bool>();
        [Metadata(isExcluded = true)]
        public List<Int32> allowedFleets { get; set; } = new List<Int32>();
        [Metadata(isExcluded = true)]
        public List<Int32> allowedCustomProcedures { get; set; } = new List<Int32>();
        [Metadata(isExcluded = true)]
        public List<Int32> allowedBusinessUnits { get; set; } = new List<Int32>();
        [Metadata(isExcluded = true)]
        public List<Int32> filteredBusinessUnits { get; set; } = new List<Int32>();
        [Metadata(isExcluded = true)]
        public List<Int32> allowedQueryGroups { get; set; } = new List<Int32>();

        public XdUser()
        {

        }

        [Metadata(columnName = "UserID", tableName = "tblPermissions")]
        public string id { get; set; }

        [Metadata(isExcluded = true)]
        public string lastRunVersion { get; set; }

        [Metadata(columnName = "TipOfDay")]
        [Required]
        public bool showTipOfDay { get; set; }

        [Metadata(isExcluded = true)]
        [StringLength(500)]
        public string password {
            get => this._password;
            set
            {
                // _password must be stored first, because the next line reads it back through the
                // getter. A null or empty password clears hashedPassword to null; any other value
                // sets it to the result of Crypto.ScryptHash.
                this._password = value;
                hashedPassword = string.IsNullOrEmpty(password) ? null : Crypto.ScryptHash(password);
            }
        }

        /// <summary>
        /// hashedPassword can be set directly, but any later assignment to password overwrites it.
        /// </summary>
        [Metadata(isExcluded = true)]
        public string hashedPassword { get; set; }

        [Metadata(columnName = "ParentUserID", fkTableName = "tblPermissions", fkColumnName = "UserID")]
        [StringLength(50)]
        public string parentId { get; set; }

        [Metadata(isExcluded = true)]
        public DateTime? lastLoginAttempt { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
