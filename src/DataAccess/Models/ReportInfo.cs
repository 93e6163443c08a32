/*
 * Carries a report's description, procedure id, optional report id and optional default flag, and
 * adds extension methods that turn single reports or lists of them into shipping label info,
 * mapping absent data to null.
 */
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// A <see cref="ReportInfo"/>  that maps to a procedure in the database.
    /// </summary>
    public class ReportInfo : SyradexBase
    {
        public ReportInfo() : base() { }

        public ReportInfo(string description, int procedureId, int? reportId, bool? isDefault) : base()
        {
            this.description = description;
            this.procedureId = procedureId;
            this.reportId = reportId;
            this.isDefault = isDefault;
        }

        public string description { get; set; }
        public int procedureId { get; set; }
        public int? reportId { get; set; }
        public bool? isDefault { get; set; }

       
    }

    public static class ConversionMethods
    {
        /// <summary>
        /// Returns null if the info is null or has no reportId; otherwise reportId is cast to int
        /// and a null isDefault becomes false.
        /// </summary>
        public static ShippingLabelInfo ToShippingLabelInfo(this ReportInfo info) { return info == null ? null : info.reportId == null ? null : new ShippingLabelInfo(info.description, info.procedureId, (int)info.reportId, info.isDefault.GetValueOrDefault()); }
        /// <summary>
        /// Null elements and elements without reportId become null entries, so the result keeps the
        /// input's count.
        /// </summary>
        public static ShippingLabelInfos ToShippingLabelInfo(this List<ReportInfo> info) => info == null ? null : new ShippingLabelInfos(info.Select(x => x.ToShippingLabelInfo()).ToList());
    }
}
