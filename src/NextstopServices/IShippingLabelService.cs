/*
 * Declares listing shipping label definitions for a user, fetching one by procedure id, and
 * producing label PDFs for an order as bytes or by email. Every reportType parameter here defaults
 * to SHIPPING_LABEL.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utility;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IShippingLabelService
    {
        /// <summary>
        /// getShippingLabels and GetShippingLabels are separate members whose names differ only by
        /// case. The lowercase one returns List&lt;ShippingLabelRow&gt;; the other returns
        /// ShippingLabelInfos and takes a reportType.
        /// </summary>
        List<ShippingLabelRow> getShippingLabels(User user, string userName, bool includeDefaults = true);
        ShippingLabelInfos GetShippingLabels(User user, string userName, bool includeDefaults = true, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL);
        ShippingLabelInfo GetShippingLabel(User user, int procedureId, string userName, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL);
        byte[] GetShippingLabelByteArray(string orderId, string procedureId);
        byte[] GenerateShippingLabelPdf(ShippingLabelInfo shippingLabelInfo, decimal? orderId, User user, bool usePieceCount = false, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL);
        void EmailShippingLabelPdf(decimal? orderId, int procedureId, InetEmail email, User user, bool usePieceCount = false);
    }
}
