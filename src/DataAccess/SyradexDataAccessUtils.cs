using System.ServiceModel;
using System.Threading;
using System.Web;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Helpers of the data access layer
	/// </summary>
	public static class SyradexDataAccessUtils
	{
		/// <summary>
		/// Returns the name of the user the current request runs for: the caller of the WCF service, else the user of
		/// the web request, else the principal of the current thread
		/// </summary>
		public static string GetCurrentUserName()
		{
			ServiceSecurityContext securityContext = ServiceSecurityContext.Current;
			// An anonymous WCF caller falls through to the web and thread checks instead of
			// returning an anonymous name.
			if (securityContext != null && !securityContext.IsAnonymous && securityContext.PrimaryIdentity != null)
				return securityContext.PrimaryIdentity.Name;

			if (HttpContext.Current?.User?.Identity != null && HttpContext.Current.User.Identity.IsAuthenticated)
				return HttpContext.Current.User.Identity.Name;

			// The result is null when the thread has no principal or identity.
			return Thread.CurrentPrincipal?.Identity?.Name;
		}
	}
}
