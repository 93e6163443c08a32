/*
 * Declares custom-procedure operations: a paged search, lookups by one id or a list of ids, and
 * create, edit and remove. CCPEs aliases CustomProcedureEnums to shorten the enum names in the
 * defaults.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using CCPEs = LordeVan.MiddleTier.Enums.CustomProcedureEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomProcedureService
	{
		/// <summary>
		/// Called with only a User, the defaults give page 0, size 0, sort by ID ascending, search
		/// column ALL and empty search text.
		/// </summary>
		PaginatedCustomProcedures Get(User user,
                                      int pageNum = 0,
                                      int pageSize = 0,
                                      CCPEs.CUSTOM_PROCEDURE_SEARCH_COLUMN? sortColumn = CCPEs.CUSTOM_PROCEDURE_SEARCH_COLUMN.ID,
                                      SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                      CCPEs.CUSTOM_PROCEDURE_SEARCH_COLUMN? searchColumn = CCPEs.CUSTOM_PROCEDURE_SEARCH_COLUMN.ALL,
                                      string searchText = "");

		CustomProcedure Get(int id, User user);

		CustomProcedures Get(List<int> ids,
                             User user,
                             CCPEs.CUSTOM_PROCEDURE_SEARCH_COLUMN? sortColumn = CCPEs.CUSTOM_PROCEDURE_SEARCH_COLUMN.ID,
                             SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

		int Create(CustomProcedure customProcedure, User user);

		/// <summary>
		/// Edit takes a downloadFromRemote flag besides skipRowVersionCheck, and both default to
		/// false.
		/// </summary>
		void Edit(CustomProcedure customProcedure, User user, bool skipRowVersionCheck = false, bool downloadFromRemote = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);
	}
}
