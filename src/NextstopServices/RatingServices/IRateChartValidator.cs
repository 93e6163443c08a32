/*
 * Declares one method, lowercase validate, that returns nothing, so any problem cannot be reported
 * through a return value.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IRateChartValidator
    {
        void validate(IBaseRateParameters parameters, RateChartOrderTypeHybrid chart);
    }
}
