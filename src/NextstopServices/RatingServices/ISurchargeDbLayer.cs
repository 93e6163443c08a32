/*
 * Declares data access for surcharges tied to a rate chart and order type. It covers schedule
 * lookups that optional ready and due time windows can narrow, item inclusion lists, items outside
 * surcharges, and advanced zone settings, which can be read and updated.
 */
using SyradexGeneral;
using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface ISurchargeDbLayer
    {
        /// <summary>
        /// All four time bounds are optional nullable DateTimes that default to null.
        /// </summary>
        List<ScheduleSurcharge> GetScheduleSurcharge(int chartId, int orderType, DateTime? readyTimeFrom = null,
            DateTime? readyTimeTo = null, DateTime? dueTimeFrom = null, DateTime? dueTimeTo = null);
        /// <summary>
        /// Every filter is optional, so a call with no arguments passes all three as null.
        /// </summary>
        List<SurchargeItemInclusion> GetSurchargeInclusionItems(int? surchargeId = null, int? chartId = null, int? orderType = null);
        List<ScheduleSurcharge> GetSurcharges(int chartId, int orderType);
        /// <summary>
        /// itemRateChart is nullable; surchargeRateChartIds carries a list of chart ids.
        /// </summary>
        List<int> ListNonSurchargeItems(int orderType, int? itemRateChart,
            List<int> surchargeRateChartIds);
        SurchargeAdvancedZone GetSurchargeAdvancedZone(int surchargeId, string originZone, string destZone);
        SurchargeAdvancedZoneSettings GetSurchargeAdvancedZoneSettings(int surchargeId);
        void UpdateSurchargeAdvancedZoneSettings(SurchargeAdvancedZoneSettings settings);
        SurchargesWithSettings GetSurchargesWithSettings(int chartId, int orderType);
        SurchargesWithSettings GetSurchargesInScheduleWithSettings(int chartId, int orderType
            , DateTime? readyTimeFrom = null, DateTime? readyTimeTo = null
            , DateTime? dueTimeFrom = null, DateTime? dueTimeTo = null);
    }
}
