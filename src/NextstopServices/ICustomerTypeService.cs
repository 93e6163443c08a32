/*
 * Declares customer type operations: reads of all types, one id or a list of ids, plus create,
 * edit and remove, each taking the acting User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomerTypeService
	{
		CustomerTypes Get(User user);

		CustomerType Get(int id, User user);

		CustomerTypes Get(List<int> ids, User user);

		int Create(CustomerType customerType, User user);

		void Edit(CustomerType customerType, User user, bool skipRowVersionCheck = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);
	}
}
