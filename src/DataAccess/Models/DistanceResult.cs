/*
 * Reports a distance together with the calculation method that produced it and a nullable flag for
 * whether the shortest distance was used. The three-argument constructor fills all three at once.
 */
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DistanceResult : SyradexBase
    {
        public DistanceEnums.WS_DISTANCE_CALC_METHODS calcType { get; set; }
        public decimal distance { get; set; }
        public bool? usedShortestDistance { get; set; }
        public DistanceResult() { }
        public DistanceResult(DistanceEnums.WS_DISTANCE_CALC_METHODS calcType, decimal distance, bool? usedShortestDistance)
        {
            this.calcType = calcType;
            this.distance = distance;
            this.usedShortestDistance = usedShortestDistance;
        }
    }
}
