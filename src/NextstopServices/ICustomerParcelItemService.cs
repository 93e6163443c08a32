/*
 * Reads customer parcel items, either for one customer id or for a list of ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomerParcelItemService
	{
		CustomerParcelItems Get(int custId, User user);

		CustomerParcelItems Get(List<int> ids, User user);
	}
}
