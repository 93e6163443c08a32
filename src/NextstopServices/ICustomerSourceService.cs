/*
 * Declares customer source operations: reads of all sources, one id or a list of ids, plus create,
 * edit and remove, each taking the acting User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomerSourceService
	{
		CustomerSources Get(User user);

		CustomerSource Get(int id, User user);

		CustomerSources Get(List<int> ids, User user);

		int Create(CustomerSource customerSource, User user);

		void Edit(CustomerSource customerSource, User user, bool skipRowVersionCheck = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);
	}
}
