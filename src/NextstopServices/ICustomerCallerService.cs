/*
 * Declares customer caller operations: a paged search, lookups by one id or a list of ids, and
 * create, edit and remove. CCCEs aliases CustomerCallerEnums.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using CCCEs = LordeVan.MiddleTier.Enums.CustomerCallerEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomerCallerService
	{
		/// <summary>
		/// Search criteria come as a SearchRequests collection over caller columns, defaulting to
		/// null. The sibling services use a single searchColumn and searchText pair instead.
		/// </summary>
		PaginatedCustomerCallers Get(User user,
            int pageNum = 0,
            int pageSize = 0,
            CCCEs.CUSTOMER_CALLER_SEARCH_COLUMN? sortColumn = CCCEs.CUSTOMER_CALLER_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            SearchRequests<CCCEs.CUSTOMER_CALLER_SEARCH_COLUMN> searchRequests = null);
		    
		CustomerCaller Get(int id, User user);

		CustomerCallers Get(List<int> ids,
			User user,
			CCCEs.CUSTOMER_CALLER_SEARCH_COLUMN? sortColumn = CCCEs.CUSTOMER_CALLER_SEARCH_COLUMN.ID,
			SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

		int Create(CustomerCaller customerCaller, User user);

		void Edit(CustomerCaller customerCaller, User user, bool skipRowVersionCheck = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);
	}
}
