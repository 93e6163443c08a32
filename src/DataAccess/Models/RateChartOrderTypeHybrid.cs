/*
 * Holds the settings of one rate chart together with an order type: zones, flat, minimum and
 * default rates, mileage, surcharges for after hours, weekends and holidays, overtime windows and
 * the driver split. Two methods translate the chart type between its database integer and the
 * CHART_TYPES enum. Database values 4 and 5 are special cases. Every other value is cast straight
 * across in both directions. Neither method reads or writes the chartType property, so callers
 * must assign the result themselves.
 */
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Runtime.Serialization.Json;
using System.Web;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateChartOrderTypeHybrid : SyradexBase
    {
        public RateChartOrderTypeHybrid() { }

        public int chartID { get; set; }
        public int orderType { get; set; }
        public byte? ratePay { get; set; }
        public string chartDescription { get; set; }
        #region ConvertChartTypeMethods
        #region ConvertChartTypeDbToEnum
        /// <summary>
        /// Nullable, so a record can carry no chart type; it is separate from effectiveChartType,
        /// which stays a raw byte.
        /// </summary>
        public Enums.RatingEnums.CHART_TYPES? chartType { get; set; }
        /// <summary>
        /// Maps 4 to CUSTOM_PROC and 5 to ADV_FALLBACK_RATING. Any other value, for example 2,
        /// becomes (CHART_TYPES)2 with no range check, so an integer that matches no member yields
        /// an undefined enum value instead of an error.
        /// </summary>
        public Enums.RatingEnums.CHART_TYPES ConvertStampChartTypeFromDb(int chartType)
        {
            switch (chartType)
            {
                case 4:
                    {
                        return Enums.RatingEnums.CHART_TYPES.CUSTOM_PROC;
                    }
                case 5:
                    {
                        return Enums.RatingEnums.CHART_TYPES.ADV_FALLBACK_RATING;
                    }
                default:
                    {
                        return (Enums.RatingEnums.CHART_TYPES) chartType;
                    }
            }
        }
        #endregion
        #region ConvertChartTypeEnumToDb
        /// <summary>
        /// Reverses the mapping: ADV_FALLBACK_RATING gives 5 and CUSTOM_PROC gives 4, and any other
        /// member returns its own numeric value.
        /// </summary>
        public int ConvertStampChartTypeToDb(Enums.RatingEnums.CHART_TYPES chartType)
        {
            switch (chartType)
            {
                case Enums.RatingEnums.CHART_TYPES.ADV_FALLBACK_RATING:
                    {
                        return 5;
                    }
                case Enums.RatingEnums.CHART_TYPES.CUSTOM_PROC:
                    {
                        return 4;
                    }
                default:
                    {
                        // should just be zone or weight break
                        return (int) chartType;
                    }
            }
        }
        #endregion
        #endregion
        public byte? zoneSet { get; set; }
        public bool zoneMinimums { get; set; }
        /// <summary>
        /// This bool and the nullable useOrderType are separate properties, as are flatRateBit with
        /// flatRate, minimumRateBit with minimumRate and defaultRateBit with defaultRate. Nothing
        /// in this class keeps a flag and its value consistent.
        /// </summary>
        public bool useOrderTypeBit { get; set; }
        public int? useOrderType { get; set; }
        public int? useRateChart { get; set; }
        public decimal? adjustedBy { get; set; }
        public bool flatRateBit { get; set; }
        public decimal? flatRate { get; set; }
        public bool minimumRateBit { get; set; }
        public decimal? minimumRate { get; set; }
        public bool revertToMiles { get; set; }
        public decimal? perMileOutside { get; set; }
        public decimal? perMileAddon { get; set; }
        public DateTime? normalHoursBegin { get; set; }
        public DateTime? normalHoursEnd { get; set; }
        public decimal? surchargeAfterHours { get; set; }
        /// <summary>
        /// Each surcharge amount (after hours, Saturday, Sunday, holidays) sits next to its own
        /// bool percent flag; how the pair is applied is not decided in this class.
        /// </summary>
        public bool afterHoursPercent { get; set; }
        public decimal? surchargeSaturday { get; set; }
        public bool saturdayPercent { get; set; }
        public decimal? surchargeSunday { get; set; }
        public bool sundayPercent { get; set; }
        public decimal? surchargeHolidays { get; set; }
        public bool holidaysPercent { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public Enums.RatingEnums.RATE_ROUNDING? rateRounding { get; set; }
        public decimal minChargeOT { get; set; }
        public decimal minChargeSat { get; set; }
        public decimal minChargeSun { get; set; }
        public decimal minChargeHolidays { get; set; }
        public Enums.RatingEnums.OVERTIME_CALC overTimeCalc { get; set; }
        public DateTime? overtimeBegin { get; set; }
        public DateTime? overtimeEnd { get; set; }
        /// <summary>
        /// A second set of overtime fields (begin, end, minimum charge, after-hours surcharge and
        /// percent flag) repeats the first and is stored on its own.
        /// </summary>
        public DateTime? overtimeBegin1 { get; set; }
        public DateTime? overtimeEnd1 { get; set; }
        public decimal minChargeOT1 { get; set; }
        public decimal? surchargeAfterHours1 { get; set; }
        public bool afterHoursPercent1 { get; set; }
        public bool useNextWeight { get; set; }
        public bool useOrderTypePercent { get; set; }
        public Enums.RatingEnums.PIECES_WEIGHT_BREAK_VALUE_TYPE piecesWeightBreakValueType { get; set; }
        public bool applyWeightToSureRate { get; set; }
        public bool activeStatus { get; set; }
        public bool enableReverseZoneLookup { get; set; }
        public Enums.RatingEnums.MULTIPLE_OVERTIME_PROCESS oTCalcType { get; set; }
        public string customRateProc { get; set; }
        public byte routeSurchargeType { get; set; }
        public bool perUnitType { get; set; }
        public decimal? defaultRate { get; set; }
        public bool defaultRateBit { get; set; }
        public byte? geoAdjRateZone { get; set; }
        public bool rateIndividualPieces { get; set; }
        public bool useWholeRate { get; set; }
        public bool stampFallBackToBase { get; set; }
        public bool treatZonesAsDistanceRange { get; set; }
        public bool rateByRoute { get; set; }
        public DateTime? pickupWithin { get; set; }
        public DateTime? deliverWithin { get; set; }
        public byte? effectiveChartType { get; set; }
        public int? itemDriverSplit { get; set; }
        public decimal? driverSplit { get; set; }
        public Enums.AddressEnums.ADDRESS_RESTRICTIONS addressRestriction { get; set; }
    }
}
