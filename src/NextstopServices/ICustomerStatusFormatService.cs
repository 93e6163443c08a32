/*
 * Declares customer status format operations scoped by customer id. They cover reading, creating
 * and editing formats, and removing either one CUSTOMER_STATUS_CODE or all of a customer's
 * formats.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.CustomerEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomerStatusFormatService
	{
		CustomerStatusFormats GetByCustomerId(int custId, User user);

		int Create(CustomerStatusFormat customerStatusFormat, User user);

		void Edit(CustomerStatusFormat customerStatusFormat, User user, bool skipRowVersionCheck = false);

		int RemoveCustomerStatusCode(int custId, CUSTOMER_STATUS_CODE statusCode, User user);

		/// <summary>
		/// isCustomerBeingDeleted defaults to false, so the caller must set it explicitly.
		/// </summary>
		int RemoveByCustId(int custId, User user, bool isCustomerBeingDeleted = false);
	}
}
