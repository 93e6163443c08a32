/*
 * RouteSurchargeRequest carries a route's base rate and rate chart, the optional surcharge
 * percentages and charges used to price it, and the stop, pieces, weight and customer. Each
 * nullable amount has a matching Val property that returns 0 when the amount is null. This lets
 * arithmetic use plain decimal or long values without null checks.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteSurchargeRequest : SyradexBase
    {
        public RouteSurchargeRequest()
        {
        }

        public RouteSurchargeRequest(decimal baseRate, long rateChart,
            decimal? globalSurchargePercent, decimal? routeSurchargePercent,
            decimal? piecesCharge, decimal? weightCharge, decimal? miscCharge1, decimal? miscCharge2,
            decimal? contractSurchargePercent, decimal? contractStopSurchargePercent,
            decimal? stopId, long? pieces, long? weight, long? custId,
            string rateChartOverrideLookup = null, string rateChartOverrideLookup2 = null)
        {
            this.baseRate = baseRate;
            this.rateChart = rateChart;
            this.globalSurchargePercent = globalSurchargePercent;
            this.routeSurchargePercent = routeSurchargePercent;
            this.piecesCharge = piecesCharge;
            this.weightCharge = weightCharge;
            this.miscCharge1 = miscCharge1;
            this.miscCharge2 = miscCharge2;
            this.contractSurchargePercent = contractSurchargePercent;
            this.contractStopSurchargePercent = contractStopSurchargePercent;
            this.stopId = stopId;
            this.pieces = pieces;
            this.weight = weight;
            this.custId = custId;
            // Only the first override lookup becomes an empty string when null; the second stays
            // null. Under the parameterless constructor, both stay null.
            this.rateChartOverrideLookup = rateChartOverrideLookup ?? string.Empty;
            this.rateChartOverrideLookup2 = rateChartOverrideLookup2;
        }

        public decimal baseRate { get; set; }
        public long rateChart { get; set; }
        public decimal? globalSurchargePercent { get; set; }
        /// <summary>
        /// For example, a null globalSurchargePercent reads 0 here, while 7.5 reads 7.5.
        /// </summary>
        public decimal globalSurchargePercentVal => globalSurchargePercent ?? default(decimal);
        public decimal? routeSurchargePercent { get; set; }
        public decimal routeSurchargePercentVal => routeSurchargePercent ?? default(decimal);
        public decimal? piecesCharge { get; set; }
        public decimal piecesChargeVal => piecesCharge ?? default(decimal);
        public decimal? weightCharge { get; set; }
        public decimal weightChargeVal => weightCharge ?? default(decimal);
        public decimal? miscCharge1 { get; set; }
        public decimal miscCharge1Val => miscCharge1 ?? default(decimal);
        public decimal? miscCharge2 { get; set; }
        public decimal miscCharge2Val => miscCharge2 ?? default(decimal);
        public decimal? contractSurchargePercent { get; set; }
        public decimal contractSurchargePercentVal => contractSurchargePercent ?? default(decimal);
        public decimal? contractStopSurchargePercent { get; set; }
        public decimal contractStopSurchargePercentVal => contractStopSurchargePercent ?? default(decimal);
        /// <summary>
        /// stopId has no Val counterpart, so readers must handle null themselves.
        /// </summary>
        public decimal? stopId { get; set; }
        public long? pieces { get; set; }
        public long piecesVal => pieces ?? default(long);
        public long? weight { get; set; }
        public long weightVal => weight ?? default(long);
        public string rateChartOverrideLookup { get; set; }
        public long? custId { get; set; }
        /// <summary>
        /// A null custId passed through the constructor stays null, unlike ItemRateRequest, which
        /// defaults it to 0. custIdVal still yields 0.
        /// </summary>
        public long custIdVal => custId ?? default(long);
        public string rateChartOverrideLookup2 { get; set; }
    }
}
