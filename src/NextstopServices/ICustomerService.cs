using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using static LordeVan.MiddleTier.Enums.CustomerEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
	/// <summary>
	/// Members mix parameter orders: some take the user first, others the id first, and some take a
	/// username string or no user.
	/// </summary>
	public interface ICustomerService
	{
		/// <summary>
		/// gets businessUnit id if there's a relationship between a Customer and a BusinessUnit
		/// </summary>
		int? GetBusinessUnit(int custid);

		/// <summary>
		/// Gets all allowed customers of an INetUser
		/// </summary>
		/// <param name="userId">CID of INetUser</param>
		Customers GetInetAllowedCustomers(string userId);

		/// <summary>
		/// returns null if user (ctxUser or inetUser) is not allowed to select that customer or if customer does not exist
		/// </summary>
		Customer GetCustomerAllowedByUser(User user, int customerID, bool allowCustZero = false);

		/// <summary>
		/// This takes the id before the user, the reverse of GetCustomerAllowedByUser; swapped
		/// arguments will not compile because the types differ.
		/// </summary>
		Customer GetCustomer(int custId, User user);

		/// <summary>
		/// Preference for sorting is returned paginated customers with overall count (which does not reflect pagination counts).
		/// </summary>
		Tuple<Customers, int> GetCustomersByIds(List<int> customerIds,
                          User user,
                          int pageNum = 0,
                          int pageSize = 0,
                          CUSTOMER_SEARCH_TYPE? sortColumn = CUSTOMER_SEARCH_TYPE.ID,
                          SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

		/// <summary>
		/// orderId is a nullable decimal, so null can be passed and integer ids convert implicitly.
		/// </summary>
		SimplifiedCustomer GetCustomerByOrderId(decimal? orderId, User user);

		SimplifiedCustomer GetCustomerByStopId(int stopId, User user);

		SimplifiedCustomer GetSimplifiedCustomer(int custId, User user);

		/// <summary>
		/// Returns an unnamed Tuple like GetCustomersByIds, so callers read the results through
		/// Item1 and Item2.
		/// </summary>
		Tuple<CustomerIdAndNames, int> GetCustomerIdAndNamesBySearch(User user,
                                   int pageNum = 0,
                                   int pageSize = 0,
                                   CUSTOMER_SEARCH_TYPE? sortColumn = CUSTOMER_SEARCH_TYPE.ID,
                                   SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                   SearchRequests<CUSTOMER_SEARCH_TYPE> searchRequests = null);

		/// <summary>
		/// Returns the customer's status code change events
		/// </summary>
		CustomerStatusEvents GetCustomerStatusEvents(int custId, User user);

		/// <summary>
		/// Enables/Disables credit limit for the customer specified. Returns the number of affected rows in the database (should be 1 or 0).
		/// </summary>
		int ToggleCreditLimit(User user, int custId, bool enableCreditLimit);

		/// <summary>
		/// Takes all the procedures, formats, and status codes from the source and copies all of that into the destination. Does not delete anything extra on the
		/// destination, so if destinations has its own procedures, formats, and status codes, then those will remain.
		/// NOTES:
		/// Existing formats with the same code will be replaced
		/// Missing formats that based off the system default will be created
		/// Missing formats that are not based off the system default will also be created
		/// Status codes will be copied over, but status groups and buttons won't be
		/// setting both customer ids to the same value will clear out formats, procedures, and status codes of the destination
		/// </summary>
		void CopyCustomerStatusFormats(string username, int targetCustId, int sourceCustId = 0);

		StoredFieldReference[] getCustomerReferences(int customerId, User user);

		CustomerSync SyncCustomers(CustomerSyncRequests requests, List<string> workOrderIds, User user);

		/// <summary>
		/// The label link methods take only ids and no User, matching the contract stop label
		/// methods.
		/// </summary>
		List<Guid> GetLabelGuidsForCustomer(int customerId);

		List<int> GetCustomersIdsForLabel(Guid labelId);

		void InsertLabelForCustomer(Guid labelId, int customerId);

		int DeleteLabelForCustomer(Guid labelId, int customerId);

		int DeleteAllLabelsForCustomer(int customerId);
	}
}
