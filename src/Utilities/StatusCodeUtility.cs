/*
 * Checks that a user may apply a status code for a given customer, and throws when they may not.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.ModelToModel;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.Services;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using System.Collections.Concurrent;

namespace LordeVan.MiddleTier.Utilities
{
	public static class StatusCodeUtility
	{

		public static void ValidateStatusCodeIsAllowedForCustomerAndUser(string statusCodeId, int custId, User user)
		{
			IStatusCodesService statusService = new StatusCodesService();
			// When the code is not allowed, the exception message is formatted with the user id,
			// status code id and customer id, in that order.
			bool isAllowed = statusService.IsAllowedStatusCode(statusCodeId, user, custId);
			if (!isAllowed)
				throw new PermissionDeniedException(
					string.Format(StatusCodesService.STATUS_CODE_ADD_NOT_ALLOWED_EXCEPTION, user.GetIdAsString(), statusCodeId, custId));
		}
	}

}
