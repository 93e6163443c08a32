/*
 * Declares business-unit operations. Every member takes the acting User first, and reads return
 * either one BusinessUnit or a BusinessUnits collection.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IBusinessUnitService
	{
		BusinessUnits GetAllBusinessUnits(User user, int max = 500);

		BusinessUnit GetBusinessUnitById(User user, int businessUnitId);

		BusinessUnits Get(User user, List<int> ids);

		int CreateBusinessUnit(User user, BusinessUnit businessUnit);

		/// <summary>
		/// currentId is passed apart from the BusinessUnit object. skipRowVersionCheck defaults to
		/// false, so a caller must pass true to change it.
		/// </summary>
		void UpdateBusinessUnit(User user, int currentId, BusinessUnit businessUnit, bool skipRowVersionCheck = false);

		int DeleteBusinessUnit(User user, int businessUnitId);

		int DeleteBusinessUnits(User user, List<int> businessUnitIds);
	}
}
