/*
 * Typed list of ReportInfo items, built empty or from an existing sequence.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ReportInfos : SyradexList<ReportInfo>
    {
        #region Constructors
        public ReportInfos() : base() { }
        public ReportInfos(IEnumerable<ReportInfo> reportInfos) : base(reportInfos) { }
        #endregion constructors
    }
}
