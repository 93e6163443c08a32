/*
 * Carries the rate figures for one stop: a stamp rate, pieces and weight charges, a route
 * surcharge, a booked amount and two optional misc charges.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteRate : SyradexBase
    {
        public RouteRate()
        {
        }

        /// <summary>
        /// The arguments are positional and mostly decimal, so swapped values still compile. For
        /// example, new RouteRate(7, null, 4m, 2m, 1m, 9m, null, null) gives stop 7 a piecesCharge
        /// of 4 and a weightCharge of 2.
        /// </summary>
        public RouteRate(int stopId, decimal? stampRate, decimal piecesChg, decimal weightChg, decimal surcharge,
            decimal bookedAmt, decimal? miscCharge1, decimal? miscCharge2)
        {
            this.stopId = stopId;
            this.stampRate = stampRate;
            this.piecesCharge = piecesChg;
            this.weightCharge = weightChg;
            this.routeSurchargePrice = surcharge;
            this.bookedAmount = bookedAmt;
            this.miscCharge1 = miscCharge1;
            this.miscCharge2 = miscCharge2;
        }

        public int stopId { get; set; }
        public decimal? stampRate { get; set; }
        public decimal piecesCharge { get; set; }
        public decimal weightCharge { get; set; }
        public decimal routeSurchargePrice { get; set; }
        public decimal bookedAmount { get; set; }

        public decimal? miscCharge1 { get; set; }

        public decimal? miscCharge2 { get; set; }
    }
}
