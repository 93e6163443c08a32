/*
 * Declares lookup of rate chart header values from IBaseRateParameters, and a holiday surcharge
 * computed from four dates.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface IRateChartHeaderInfoService
    {
        HeadersReturnValues GetHeaderInfo(IBaseRateParameters parameters);
        decimal GetHolidaySurcharge(DateTime date1, DateTime date2, DateTime date3, DateTime date4);
    }
}
