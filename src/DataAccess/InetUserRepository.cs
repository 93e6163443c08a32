using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Handles Internet User methods with the database
	/// </summary>
	public static class InetUserRepository
	{
		/// <summary>
		/// Retrieves the customers an internet user has access to
		/// </summary>
		/// <param name="userID">The id of the internet user</param>
		/// <returns>The list of the user's customers</returns>
		public static List<spGetInternetUserCustomersResult> GetInternetUserCustomers(string userID)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// ToList reads every row while the context is still open, so the result stays
				// usable after disposal.
				return dc.spGetInternetUserCustomers(userID).ToList();
			}
		}

		/// <summary>
		/// Retrieves an internet user
		/// </summary>
		/// <param name="userID">The id of the internet user</param>
		/// <returns>The internet user, or null if there is none of that id</returns>
		public static InternetUserDTO GetInternetUser(string userID)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// Only the id and the two route permission flags are selected.
				var qryUser = from u in dc.InternetUsers
							  where u.UserID == userID
							  select new InternetUserDTO()
							  {
								  UserID = u.UserID,
								  CanViewRoutes = u.ViewRouteStops,
								  CanModifyRouteStops = u.ModifyRouteStops
							  };

				// Returns null for an unknown id, and throws if more than one user shares the id.
				return qryUser.SingleOrDefault();
			}
		}
	}
}
