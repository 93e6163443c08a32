/*
 * Declares settlement reads for one driver: a summary, the details of one batch, and estimated
 * details over a date range whose end date basis is set by endDateType.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ISettlementService
    {
        SettlementOverviews GetSettlementSummary(int driverId, User user);
        SettlementDetailRollup GetSettlementDetails(int batchId, int driverId, WorkerProfile workerProfile, User user);
        SettlementDetailRollup GetEstimatedSettlementDetails(int driverId, DateTime beginDate, DateTime endDate, WorkerProfile profile, SettlementEnums.SETTLEMENT_DATE_BASIS endDateType, User user);
    }
}
