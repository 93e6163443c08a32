/*
 * ShippingLabelInfo names a label report by description, procedure id, report id and a default
 * flag, and ShippingLabelInfos collects them through SyradexList. Conversions adds extension
 * methods that turn one label info, or a List of them, into ReportInfo objects carrying the same
 * four values.
 */
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ShippingLabelInfos : SyradexList<ShippingLabelInfo>
    {
        public ShippingLabelInfos()
        {
        }

        public ShippingLabelInfos(IEnumerable<ShippingLabelInfo> shippingLabelInfos) 
            : base(shippingLabelInfos)
        {
        }
    }

    public class ShippingLabelInfo : SyradexBase
    {
        public ShippingLabelInfo()
        {
        }

        public ShippingLabelInfo(string description, int procedureId, int reportId, bool isDefault = false)
        {
            this.description = description;
            this.procedureId = procedureId;
            this.reportId = reportId;
            this.isDefault = isDefault;
        }

        public string description { get; set; }
        public int procedureId { get; set; }
        public int reportId { get; set; }
        public bool isDefault { get; set; }
    }

    public static class Conversions
    {
        public static ReportInfo ToReportInfo(this ShippingLabelInfo info)
        {
            // A null info gives null rather than throwing.
            return info == null ? null : new ReportInfo(info.description, info.procedureId, info.reportId, info.isDefault);
        }

        public static List<ReportInfo> ToReportInfo(this List<ShippingLabelInfo> info)
        {
            // A null list gives null. Each null element becomes a null ReportInfo, because the
            // single-item overload handles it, and order is kept.
            return info?.Select(x => x.ToReportInfo()).ToList();
        }
    }
}
