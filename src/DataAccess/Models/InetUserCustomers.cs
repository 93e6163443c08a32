/*
 * Links an internet user to a customer. Metadata maps inetUserId to UserID of tblInetUserCustomers
 * with tblInetUsers as its foreign key table, and custId to CustID with tblCustomer as its foreign
 * key table. A SyradexList collects such links.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InetUserCustomers : SyradexList<InetUserCustomer>
    {
        public InetUserCustomers() { }

        public InetUserCustomers(IEnumerable<InetUserCustomer> inetUserCustomers) : base(inetUserCustomers) { }
    }

    public class InetUserCustomer : SyradexBase
    {
        public InetUserCustomer() { }

        [Metadata(columnName = "UserID", tableName = "tblInetUserCustomers", fkTableName = "tblInetUsers", fkColumnName = "UserID")]
        [Required, StringLength(50)]
        public string inetUserId { get; set; }

        /// <summary>
        /// Required does not reject a custId of 0, since an int is never null.
        /// </summary>
        [Metadata(columnName = "CustID", fkTableName = "tblCustomer", fkColumnName = "CustID")]
        [Required]
        public int custId { get; set; }
    }
}
