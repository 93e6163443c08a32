/*
 * Holds audit trail records built on a common base of id, dataId, userId and timeStamp. Subclasses
 * add field-level old and new values, a rate's orderTypeId, post history details, or route stop
 * history details. AuditTrails is a plain List<object>, so one list can mix these record types.
 * PaginatedAuditTrails pairs such a list with a totalCount.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AuditTrails : List<object>
    {
        public AuditTrails() { }

        public AuditTrails(IEnumerable<object> auditTrails) : base(auditTrails) { }
    }

    public class PaginatedAuditTrails
    {
        /// <summary>
        /// Starts null. totalCount is set separately and is not taken from this list's Count, so a
        /// page of 20 entries can report a total of 500.
        /// </summary>
        public AuditTrails auditTrails { get; set; }
        public int totalCount { get; set; }

        public PaginatedAuditTrails() { }
    }

    public class AuditTrail : AuditTrailBase
    {
        public AuditTrail() { }

        public string dataType { get; set; }

        public string fieldName { get; set; }

        public string oldValue { get; set; }

        public string newValue { get; set; }
    }

    public class AuditTrailBase : SyradexBase
    {
        public int id { get; set; }

        public string dataId { get; set; }

        public string userId { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an unset timeStamp reads as DateTime.MinValue.
        /// </summary>
        public DateTime timeStamp { get; set; }
    }

    public class AuditTrailForRate : AuditTrail
    {
        public AuditTrailForRate() { }

        public int orderTypeId { get; set; }
    }

    public class AuditTrailForPostHistory : AuditTrailBase
    {
        public AuditTrailForPostHistory() { }

        public int businessUnitId { get; set; }

        public AuditTrailEnums.POST_TYPE? postType { get; set; }

        public AuditTrailEnums.POST_ACTION? actionType { get; set; }

        public DateTime postDate { get; set; }
    }

    public class AuditTrailForRouteHistory : AuditTrailBase
    {
        public AuditTrailForRouteHistory() { }

        public int routeStopId { get; set; }

        public int custId { get; set; }

        public int? contractId { get; set; }

        public int? contractStopId { get; set; }

        public decimal? stampId { get; set; }

        public decimal? rate { get; set; }

        public int? driverId { get; set; }

        public DateTime postDate { get; set; }

        public decimal? invoiceNumber { get; set; }
    }
}
