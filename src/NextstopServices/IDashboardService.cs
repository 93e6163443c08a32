/*
 * Declares dashboard operations. Create and Edit take the dashboard's Widgets as a separate
 * argument alongside the Dashboard itself.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IDashboardService
	{
		Dashboards Get(User user);

		Dashboard Get(int id, User user);

		Dashboards Get(List<int> ids, User user);

		int Create(Dashboard dashboard, Widgets widgets, User user);

		/// <summary>
		/// skipRowVersionCheck defaults to false.
		/// </summary>
		void Edit(Dashboard dashboard, Widgets widgets, User user, bool skipRowVersionCheck = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);
	}
}
