/*
 * Links an internet user to a driver. Metadata maps inetUserId to UserID of tblInetUserDrivers
 * with tblInetUsers as its foreign key table, and driverId to DriverID with tblDrivers as its
 * foreign key table. A SyradexList collects such links.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InetUserDrivers : SyradexList<InetUserDriver>
    {
        public InetUserDrivers() { }

        public InetUserDrivers(IEnumerable<InetUserDriver> inetUserDrivers) : base(inetUserDrivers) { }
    }

    public class InetUserDriver : SyradexBase
    {
        public InetUserDriver() { }

        [Metadata(columnName = "UserID", tableName = "tblInetUserDrivers", fkTableName = "tblInetUsers", fkColumnName = "UserID")]
        [Required, StringLength(50)]
        public string inetUserId { get; set; }

        /// <summary>
        /// Required cannot reject a driverId of 0, since an int is never null.
        /// </summary>
        [Metadata(columnName = "DriverID", fkTableName = "tblDrivers", fkColumnName = "DriverID")]
        [Required]
        public int driverId { get; set; }
    }
}
