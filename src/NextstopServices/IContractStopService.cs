/*
 * Declares contract-stop operations: paged searches, lookups by one id or a list of ids, create,
 * edit and remove, links between labels and contract stops, bulk time adjustment, and a lookup by
 * origin and destination address. The paged and list reads share one sort-column enum and one
 * sort-order enum. The label members take no User, unlike every other member here.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IContractStopService
	{
		PaginatedContractStops Get(User user,
                                   int pageNum = 0,
                                   int pageSize = 0,
                                   ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? sortColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID,
                                   SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                   ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? searchColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ALL,
                                   string searchText = "");

		/// <summary>
		/// Same as the first paged Get but with an inetUserId string ahead of the paging arguments.
		/// That string has no default, so a call passing only a User, or a User and ints, binds to
		/// the first overload.
		/// </summary>
		PaginatedContractStops Get(User user,
                      string inetUserId,
                      int pageNum = 0,
                      int pageSize = 0,
                      ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? sortColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID,
                      SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                      ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? searchColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ALL,
                      string searchText = "");

		/// <summary>
		/// This single-record lookup takes the id before the User, the reverse of the paged
		/// overloads.
		/// </summary>
		ContractStop Get(int id, User user);

		/// <summary>
		/// The list lookup can sort but takes no page or search arguments. Left at their defaults,
		/// results sort by ID ascending.
		/// </summary>
		ContractStops Get(List<int> ids,
                          User user,
                          ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN? sortColumn = ContractStopEnums.CONTRACT_STOP_SEARCH_COLUMN.ID,
                          SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

		int Create(ContractStop contractStop, User user);

		void Edit(ContractStop contractStop, User user, bool skipRowVersionCheck = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);

		/// <summary>
		/// Labels are identified by Guid and contract stops by int id. These calls work on those
		/// pairs alone.
		/// </summary>
		List<Guid> GetLabelGuidsForContractStop(int contractStopId);

		List<int> GetContractStopsIdsForLabel(Guid labelId);

		void InsertLabelForContractStop(Guid labelId, int contractStopId);

		int DeleteLabelForContractStop(Guid labelId, int contractStopId);

		int DeleteAllLabelsForContractStop(int contractStopId);

        /// <summary>
        /// Takes one TimeAdjustmentRequest and returns a ContractStopTimeAdjustmentResponses
        /// collection.
        /// </summary>
        ContractStopTimeAdjustmentResponses BulkTimeAdjust(TimeAdjustmentRequest request, User user);
        /// <summary>
        /// Matches on an origin and destination Address pair and returns ExistingContractStopInfo
        /// rather than a ContractStop.
        /// </summary>
        ExistingContractStopInfo GetContractStopByAddress(Address origin, Address dest, User user);
    }
}
