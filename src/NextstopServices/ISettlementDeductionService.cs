/*
 * Declares paged, single and batch lookup, create, edit and remove for settlement deductions.
 * DelUpsert also takes a whole set of deductions for one id, which isAgent marks as an agent or a
 * worker.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ISettlementDeductionService
    {
        /// <summary>
        /// Omitted arguments give page 0, size 0, ID ascending, all columns and empty search text.
        /// </summary>
        PaginatedSettlementDeductions Get(User user,
            int pageNum = 0,
            int pageSize = 0,
            SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN? sortColumn = SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN? searchColumn = SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN.ALL,
            string searchText = "");

        SettlementDeduction Get(int id, User user);

        SettlementDeductions Get(List<int> ids, User user,
            SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN? sortColumn = SettlementDeductionEnums.SETTLEMENT_DEDUCTION_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        int Create(SettlementDeduction settlementDeduction, User user);

        /// <summary>
        /// Unlike the Edit methods of the query group, route and sales tax services, this one has
        /// no skipRowVersionCheck parameter.
        /// </summary>
        void Edit(SettlementDeduction settlementDeduction, User user);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);

        void DelUpsert(SettlementDeductions settlementDeductions, int agentOrWorkerId, bool isAgent, User user);
    }
}
