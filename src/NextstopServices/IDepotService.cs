/*
 * Declares depot operations: reads of all depots, one id or an id list, plus create, edit and
 * removal.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IDepotService
	{
		Depots GetAll(User user);

		Depot Get(int id, User user);

		Depots Get(List<int> idList, User user);

		int Create(Depot depot, User user);

		void Edit(Depot depot, User user, bool skipRowVersionCheck = false);

		/// <summary>
		/// Unlike the other members, the single Remove takes the User before the id.
		/// </summary>
		int Remove(User user, int id);

		int Remove(List<int> idList, User user);
	}
}
