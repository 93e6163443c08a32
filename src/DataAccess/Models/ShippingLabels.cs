/*
 * Lists shipping label choices, each with a description, procedure id, report id and a local flag.
 * The list type derives directly from List, not from SyradexList.
 */
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomShippingLabels : List<ShippingLabelRow>
    {
        public CustomShippingLabels() { }
        public CustomShippingLabels(IEnumerable<ShippingLabelRow> labels) : base(labels) { }
    }

    public class ShippingLabelRow : SyradexBase
    {
        public ShippingLabelRow() { }

        public string Description { get; set; }
        public int ProcedureID { get; set; }
        public bool IsLocal { get; set; }
        public int ReportID { get; set; }
    }
}
