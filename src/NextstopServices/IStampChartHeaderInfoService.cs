/*
 * Declares one contract: given a rate chart id, return its stamp header values.
 */
using SyradexGeneral;
using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IStampChartHeaderInfoService
    {
        StampHeadersReturnValues GetHeaderInfo(long rateChart);
    }
}
