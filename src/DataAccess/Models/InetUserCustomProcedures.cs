/*
 * Links an internet user to a custom procedure. Each row of tblInetUserCustomProcedures pairs a
 * UserID, whose Metadata names tblInetUsers as its foreign key table, with a ProcedureID that
 * points at tblCustomProcedures. A SyradexList collects such links.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InetUserCustomProcedures : SyradexList<InetUserCustomProcedure> {
        public InetUserCustomProcedures() {}

        public InetUserCustomProcedures(IEnumerable<InetUserCustomProcedure> inetUserCustomProcedures) : base(inetUserCustomProcedures) { }
    }

    public class InetUserCustomProcedure : SyradexBase
    {
        public InetUserCustomProcedure() { }

        /// <summary>
        /// inetUserId is required and at most 50 characters. procedureId has only Required, which
        /// cannot reject 0.
        /// </summary>
        [Metadata(columnName = "UserID", tableName = "tblInetUserCustomProcedures", fkTableName = "tblInetUsers", fkColumnName = "UserID")]
        [Required, StringLength(50)]
        public string inetUserId { get; set; }

        [Metadata(columnName = "ProcedureID", fkTableName = "tblCustomProcedures", fkColumnName = "ProcedureID")]
        [Required]
        public int procedureId { get; set; }
    }
}
