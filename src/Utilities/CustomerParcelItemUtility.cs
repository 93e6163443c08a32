/*
 * Builds, for one customer, a map from parcel type to the parcel items that type requires, allows
 * or disables. Each method reads the customer's item settings and the full item catalogue through
 * CacheUtility.Memoize, using caller-owned dictionaries. So the service is queried only on a cache
 * miss, and later calls reuse what an earlier call stored. Each customer item's id is matched to
 * the catalogue to get its description. The item is then added under every parcel type byte in the
 * relevant list.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.Utilities
{
	public static class CustomerParcelItemUtility
	{
		public static Dictionary<byte, SimplifiedParcelItems> GetParcelTypesRequiredItemsForCustomer(int custId, User user, ConcurrentDictionary<int, CustomerParcelItems> custParcelItems, ConcurrentDictionary<int, ParcelItems> allParcelItems)
		{
			ICustomerParcelItemService cpiSvc = new CustomerParcelItemService();
			IParcelItemService piSvc = new ParcelItemService();

			Dictionary<byte, SimplifiedParcelItems> retVal = new Dictionary<byte, SimplifiedParcelItems>();

			// The cache is keyed by customer id, so a customer's settings stay cached until the
			// caller clears or replaces custParcelItems.
			CustomerParcelItems custItems = CacheUtility.Memoize(custParcelItems, custId, key => cpiSvc.Get(custId, user));
			// The whole catalogue is stored under the fixed key 0, so allParcelItems holds one
			// entry shared by every customer.
			ParcelItems allItems = CacheUtility.Memoize(allParcelItems, 0, key => piSvc.Get(user));
			// When the customer has no cached or returned settings, the loop is skipped and an
			// empty map is returned.
			custItems?.ForEach(x =>
			{
				x.requiredParcelTypes?.ForEach(y =>
				{
					// First throws if the catalogue has no entry with this parcelItemId.
					SimplifiedParcelItem pi = new SimplifiedParcelItem
					{
						id = x.parcelItemId,
						description = allItems.First(z => z.id == x.parcelItemId).description,
						enforcement = Enums.ParcelEnums.DATA_ENFORCEMENT_OPTIONS.REQUIRED
					};
					// Groups by parcel type. For example, item 7 with required types [1, 3] is
					// added to both retVal[1] and retVal[3]. An item listed twice for one type is
					// added twice.
					if (retVal.ContainsKey(y))
						retVal[y].Add(pi);
					else
						retVal.Add(y, new SimplifiedParcelItems { pi });
				});
			});

			return retVal;
		}
		/// <summary>
		/// Same steps as the required variant, but reads optionalParcelTypes and tags items
		/// OPTIONAL.
		/// </summary>
		public static Dictionary<byte, SimplifiedParcelItems> GetParcelTypesOptionalItemsForCustomer(int custId, User user, ConcurrentDictionary<int, CustomerParcelItems> custParcelItems, ConcurrentDictionary<int, ParcelItems> allParcelItems)
		{
			ICustomerParcelItemService cpiSvc = new CustomerParcelItemService();
			IParcelItemService piSvc = new ParcelItemService();

			Dictionary<byte, SimplifiedParcelItems> retVal = new Dictionary<byte, SimplifiedParcelItems>();

			CustomerParcelItems custItems = CacheUtility.Memoize(custParcelItems, custId, key => cpiSvc.Get(custId, user));
			ParcelItems allItems = CacheUtility.Memoize(allParcelItems, 0, key => piSvc.Get(user));
			custItems?.ForEach(x =>
			{
				x.optionalParcelTypes?.ForEach(y =>
				{
					SimplifiedParcelItem pi = new SimplifiedParcelItem
					{
						id = x.parcelItemId,
						description = allItems.First(z => z.id == x.parcelItemId).description,
						enforcement = Enums.ParcelEnums.DATA_ENFORCEMENT_OPTIONS.OPTIONAL
					};
					if (retVal.ContainsKey(y))
						retVal[y].Add(pi);
					else
						retVal.Add(y, new SimplifiedParcelItems { pi });
				});
			});

			return retVal;
		}
		/// <summary>
		/// Same steps again, reading disabledParcelTypes and tagging items DISABLED.
		/// </summary>
		public static Dictionary<byte, SimplifiedParcelItems> GetParcelTypesDisabledItemsForCustomer(int custId, User user, ConcurrentDictionary<int, CustomerParcelItems> custParcelItems, ConcurrentDictionary<int, ParcelItems> allParcelItems)
		{
			ICustomerParcelItemService cpiSvc = new CustomerParcelItemService();
			IParcelItemService piSvc = new ParcelItemService();

			Dictionary<byte, SimplifiedParcelItems> retVal = new Dictionary<byte, SimplifiedParcelItems>();

			CustomerParcelItems custItems = CacheUtility.Memoize(custParcelItems, custId, key => cpiSvc.Get(custId, user));
			ParcelItems allItems = CacheUtility.Memoize(allParcelItems, 0, key => piSvc.Get(user));
			custItems?.ForEach(x =>
			{
				x.disabledParcelTypes?.ForEach(y =>
				{
					SimplifiedParcelItem pi = new SimplifiedParcelItem
					{
						id = x.parcelItemId,
						description = allItems.First(z => z.id == x.parcelItemId).description,
						enforcement = Enums.ParcelEnums.DATA_ENFORCEMENT_OPTIONS.DISABLED
					};
					if (retVal.ContainsKey(y))
						retVal[y].Add(pi);
					else
						retVal.Add(y, new SimplifiedParcelItems { pi });
				});
			});

			return retVal;
		}
	}
}
