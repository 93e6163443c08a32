/*
 * Declares dispatch board reads and driver sequencing. Paged order and driver queries are filtered
 * by fleet lists, and each driver's order sequence can be read, replaced or generated
 * automatically. The queries take many optional filters, while the sequence calls take only a
 * driver id, the User and, for an update, the new sequence.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IDispatchService
	{
		/// <summary>
		/// Every filter is optional. fleetIds, driverFleetIds, driverId, phone and searchColumns
		/// default to null, the assignment filter to BOTH, and the display time zone to SERVER_TZ.
		/// Results sort by driver last name ascending. Unlike other paged calls here, pageNum and
		/// pageSize come last, so they are easiest to pass by name.
		/// </summary>
		PaginatedDispatchOrders GetOrders(User user,
                                          List<int> fleetIds = null,
                                          List<int> driverFleetIds = null,
                                          DispatchEnums.ORDER_ASSIGNMENT_FILTER assigned = DispatchEnums.ORDER_ASSIGNMENT_FILTER.BOTH,
                                          int? driverId = null,
                                          string phone = null,
                                          bool getOsd = false,
                                          bool getUserData = false,
                                          DispatchEnums.DISPLAY_TIMEZONE timeZoneType = DispatchEnums.DISPLAY_TIMEZONE.SERVER_TZ,
                                          bool isUtc = false,
                                          bool futureOrders = false,
                                          List<DispatchEnums.ORDER_COLUMNS> searchColumns = null,
                                          DispatchEnums.ORDER_COLUMNS sortColumn = DispatchEnums.ORDER_COLUMNS.DRIVER_LAST_NAME,
                                          SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                          string searchText = "",
                                          int pageNum = 0,
                                          int pageSize = 0);

		/// <summary>
		/// The check-in status defaults to ACTIVE. A call with only a User therefore asks for
		/// active drivers, sorted by last name ascending, searching ALL columns with empty text.
		/// </summary>
		PaginatedDispatchDrivers GetDrivers(User user,
                                            List<int> fleetIds = null,
                                            DispatchEnums.DRIVER_CHECK_IN_STATUS? checkInStatus = DispatchEnums.DRIVER_CHECK_IN_STATUS.ACTIVE,
                                            int pageNum = 0,
                                            int pageSize = 0,
                                            DispatchEnums.DRIVER_SEARCH_COLUMN? sortColumn = DispatchEnums.DRIVER_SEARCH_COLUMN.LAST_NAME,
                                            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                            DispatchEnums.DRIVER_SEARCH_COLUMN? searchColumn = DispatchEnums.DRIVER_SEARCH_COLUMN.ALL,
                                            string searchText = "");

		/// <summary>
		/// Returns nothing. GetDriverOrderSequence is the member that returns a driver's
		/// DriverOrderSequence.
		/// </summary>
		void AutoSequenceDriverOrders(int driverId, User user);

		DriverOrderSequence GetDriverOrderSequence(int driverId, User user);

		/// <summary>
		/// Takes a whole DriverOrderSequence for the driver rather than individual order moves.
		/// </summary>
		void UpdateDriverOrderSequence(int driverId, DriverOrderSequence sequence, User user);
	}
}
