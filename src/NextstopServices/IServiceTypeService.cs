/*
 * Declares lookup, insert, update and batch delete for service types. UpdateServiceType takes
 * currentId apart from the serviceType object, and deletion takes only a list of ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IServiceTypeService
	{
		ServiceTypes GetAllServiceTypes(User user);
		ServiceTypes GetServiceTypesByIds(List<int> idList, User user);
		ServiceType GetServiceTypeById(int id, User user);
		int InsertServiceType(ServiceType serviceType, User user);
		void UpdateServiceType(ServiceType serviceType, int currentId, User user, bool skipRowVersionCheck = false);
		int DeleteServiceTypesByIds(List<int> idList, User user);
	}
}
