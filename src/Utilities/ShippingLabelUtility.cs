/*
 * Works out the reply-to email and sender name for a shipping label. It tries, in order, the
 * signed-in web user's profile, then the order's customer, then the assigned fleet's dispatch
 * email or the global profile. The order and customer are loaded lazily, at most once per call, by
 * a local function used by both the email and name steps.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.OpDB;
using LordeVan.Utilities;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Web;
using LordeVan.Utilities.General;

using log4net;

namespace LordeVan.MiddleTier.Utilities
{
	public static class ShippingLabelUtility
	{

		public const string SHIPPING_LABEL_ERR_LOGGED = "The following exception was thrown while emailing a shipping label. Dispatch email was used as the 'return address' by default. Exception: ";

		private static ILog log { get => LogManager.GetLogger(typeof(ShippingLabelUtility)); }

		private static object lockObj = new object();

		public static Tuple<string, string> GetReturnEmailAndFriendlyName(decimal orderId, User user)
		{
			string returnEmail = string.Empty, senderName = string.Empty;
			
			// Web users return early only when both email and friendly name are set. Otherwise any
			// value found is kept and only the gaps are filled below.
			if (user.IsInetUser)
			{
				IInetUserService inSvc = new InetUserService();
				InetUser iu = inSvc.Get(user.GetInetUserID(), user);

				returnEmail = iu.email;
				senderName = iu.friendlyName;

				if (!returnEmail.IsNullOrEmpty() && !senderName.IsNullOrEmpty())
					return Tuple.Create(returnEmail, senderName);
			}

			bool triedGetCust = false;
			Customer cust = null;
			OnDemandOrder order = null;

			// The flag is set before the try, so a failed load is not retried. On error, order and
			// cust stay null and only a warning is logged. lockObj is static, so this lock
			// serializes loads across all calls.
			void getCustomer()
			{
				//Only query for the customer(which is expensive) if we need it.
				if (!triedGetCust) {
					lock (lockObj) {
						if (!triedGetCust)
						{
							triedGetCust = true; //To prevent the next thread from re-invoking this function, let's set a flag here
							try
							{
								IOnDemandService odSvc = new OnDemandService();
								// The order and fleet are read with elevated privilege, while the
								// customer is read with the caller's own rights.
								order = odSvc.RetrieveOnDemandOrder(orderId, user.ElevatePrivilege());

								ICustomerService custSvc = new CustomerService();
								cust = custSvc.GetCustomer(order.custId, user);
							}
							catch(Exception ex)
							{
								log.Warn("Error when retrieving customer data: " + ex.Message, ex);
							}
						}
					}
				}
			}

			if (returnEmail.IsNullOrEmpty())
			{
				getCustomer();
				returnEmail = cust?.localAddress?.email;
				if(returnEmail.IsNullOrEmpty())
				{
					// Fleet fallback applies only when the customer gave no email and the order
					// loaded with an assigned fleet.
					if (order?.orderStatus?.assignedFleet != null)
					{
						IFleetService fSvc = new FleetService();
						Fleet f = fSvc.Get(order.orderStatus.assignedFleet.Value, user.ElevatePrivilege());
						returnEmail = f.dispatchEmail.IsNullOrEmpty() ? null : f.dispatchEmail; //Return null to prompt user to input in UI if dispatch email is null
					}
				}
			}

			if (senderName.IsNullOrEmpty())
			{
				getCustomer();
				if(cust != null)
				{
					// The name is taken from the local address, then the billing address. Without
					// a customer, the global profile's companyEmail is used as the name.
					senderName = cust.localAddress?.name;
					if (senderName.IsNullOrEmpty())
						senderName = cust.billingAddress?.name;
				}
				else
				{
					IProfileService prfSvc = new ProfileService();
					senderName = prfSvc.GetGlobalProfile(true).companyEmail;
				}
			}

			// Either value can still be null or empty if no source supplied it.
			return new Tuple<string, string>(returnEmail, senderName);
		}
	}

}
