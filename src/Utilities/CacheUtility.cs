using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.ModelToModels;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Exceptions;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LordeVan.MiddleTier.Utilities
{
	public static class CacheUtility
	{
		#region Members

		/// <summary>
		/// Once DisableMemoization runs, this stays true. Every Memoize call then empties its
		/// dictionary first, so each lookup runs again.
		/// </summary>
		private static bool memoizationDisabled = false;

		#endregion

		#region Properties

		private static ILog Log
		{
			get
			{
				return _log;
			}
		}

		#endregion

		#region Config Values

		public static bool CachingEnabled()
		{
			// Caching is on when the key is absent.
			return AppSettingsUtility.GetValue(ConfigUtility.ENABLE_CACHING_KEY, true);
		}

		public static TimeSpan GetCacheLifespan(LIFESPAN_CONFIG_KEYS appSettingKey)
		{
			// The appSettings key is the enum's Description. The default is 60 seconds, so
			// "ProfileCacheLifespan" set to 300 gives 5 minutes. A non-numeric value throws.
			int seconds = AppSettingsUtility.GetValue(appSettingKey.GetDescription(), 60);

			return new TimeSpan(0, 0, seconds);
		}

		#endregion

		#region Caching/Memoization Functions

		/// <summary>
		/// Provides MiddleTier services with a memoization function that can be used to cache results from requests to the database.
		/// </summary>
		/// <typeparam name="K">The key type for the cached object instance</typeparam>
		/// <typeparam name="V">The value type for the cached object instance</typeparam>
		/// <param name="memoHash">The ConcurrentDictionary, represents a hash map of the cached items.</param>
		/// <param name="key">The unique identifier for the cached item.</param>
		/// <param name="lookupFunction">A function instance that helps perform the data retrieval itself, most likely a reference to a SQL query in the service.</param>
		/// <returns></returns>
		public static V Memoize<K, V>(this ConcurrentDictionary<K, V> memoHash, K key, Func<K, V> lookupFunction)
		{
			#region DEBUGGING CODE, DISABLES CACHING TO FORCE APP TO RECALCULATE EVERYTHING
			if (memoizationDisabled)
				memoHash.Clear();
			#endregion
			// Under concurrent callers, GetOrAdd can run lookupFunction more than once for one
			// key. Only one result is stored.
			return memoHash.GetOrAdd(key, lookupFunction);
		}

		/// <summary>
		/// Provides MiddleTier services with a memoization function that can be used to cache results from requests to the database, 
		/// accommodates the pattern that some services use by passing in a list instead of a primative key identifier when 
		/// retrieving lists via their IDs.
		/// </summary>
		/// <typeparam name="K">The key type for the cached object instance</typeparam>
		/// <typeparam name="V">The value type for the cached object instance</typeparam>
		/// <typeparam name="R">The returned type of the function, must be a List<typeparamref name="V" /></typeparam>
		/// <param name="memoHash">The ConcurrentDictionary, represents a hash map of the cached items.</param>
		/// <param name="keys">The unique identifier key provided by a list of IDs </param>
		/// <param name="lookupFunction">A function instance that helps perform the data retrieval itself, most likely a reference to a SQL query in the service.</param>
		/// <returns></returns>
		public static R Memoize<K, V, R>(this ConcurrentDictionary<K, V> memoHash, List<K> keys, Func<List<K>, R> lookupFunction, Func<V, K> keySelector)
			where R : List<V>
		{
			#region DEBUGGING CODE, DISABLES CACHING TO FORCE APP TO RECALCULATE EVERYTHING
			if (memoizationDisabled)
				memoHash.Clear();
			#endregion
			
			// R needs a public parameterless constructor.
			R retVal = (R)Activator.CreateInstance(typeof(R));
			// Only keys not yet cached go to lookupFunction. When every key is cached, it is not
			// called.
			List<K> lookupKeys = (memoHash.Keys.Count == 0) ? keys : keys.Where(x => !memoHash.Keys.Contains(x)).ToList();
			if (lookupKeys.Any())
			{
				R res = lookupFunction(lookupKeys);
				if (res != null)
				{
					foreach (V item in res)
					{
						// Items are stored under keySelector's key, and an existing entry wins. A
						// null result caches nothing. Returned items whose key was not asked for
						// are cached too.
						memoHash.GetOrAdd(keySelector(item), item);
					}
				}
				
			}
			// The result follows the order of keys, including duplicates. Keys still missing after
			// the lookup are left out, so the result can be shorter than keys. Missing keys are
			// looked up again on the next call.
			foreach (var key in keys)
			{
				V item = default(V);
				if (memoHash.TryGetValue(key, out item))
				{
					retVal.Add((V)item);
				}
			}

			return retVal;
		}

		public static void DisableMemoization()
		{
			memoizationDisabled = true;
		}

		#endregion

		#region Enums

		/// <summary>
		/// Each Description is the appSettings key read by GetCacheLifespan.
		/// </summary>
		public enum LIFESPAN_CONFIG_KEYS 
		{
			[Description("Other")]
			OTHER,

			[Description("ProfileCacheLifespan")]
			PROFILE_CACHE_LIFESPAN,

			[Description("ProfileTableCacheLifespan")]
			PROFILE_TABLE_CACHE_LIFESPAN,

			[Description("InetUserProfileCacheLifespan")]
			INET_USER_PROFILE_CACHE_LIFESPAN,

			[Description("LicenseKeyPermissionCacheLifespan")]
			LICENSE_KEY_PERMISSION_CACHE_LIFESPAN,

			[Description("InetAllowedCustomersCacheLifespan")]
			INET_ALLOWED_CUSTOMERS_CACHE_LIFESPAN,

			[Description("SimplifiedCustomerCacheLifespan")]
			SIMPLIFIED_CUSTOMER_CACHE_LIFESPAN,

			[Description("CustomerSearchCacheLifespan")]
			CUSTOMER_SEARCH_LIFESPAN,

			[Description("CustomerByIdsCacheLifespan")]
			CUSTOMER_BY_IDS_LIFESPAN,

			[Description("CustomerParcelTypesCacheLifespan")]
			CUSTOMER_PARCEL_TYPES_CACHE_LIFESPAN,

			[Description("CustomerSurchargeChartsCacheLifespan")]
			CUSTOMER_SURCHARGE_CHARTS_CACHE_LIFESPAN,

			[Description("OrderTypeSummaryCacheLifespan")]
			ORDER_TYPE_SUMMARY_CACHE_LIFESPAN,

			[Description("BaseRateCacheLifespan")]
			BASE_RATE_CACHE_LIFESPAN,

			[Description("TimeWindowCacheLifespan")]
			TIME_WINDOW_CACHE_LIFESPAN,

            [Description("InetUserCacheLifespan")]
            INET_USER_CACHE_LIFESPAN,

            [Description("XdUserCacheLifespan")]
            XD_USER_CACHE_LIFESPAN,

			[Description("GeofenceRadiusCacheLifespan")]
			GEOFENCE_RADIUS_CACHE_LIFESPAN,

			[Description("DriverMosCacheLifespan")]
			DRIVER_MOS_CACHE_LIFESPAN,
			
			[Description("GlobalMosCacheLifespan")]
			GLOBAL_MOS_CACHE_LIFESPAN,

			[Description("AuthenticatedEntityCacheLifespan")]
			AUTHENTICATED_ENTITY_CACHE_LIFESPAN,

			[Description("StopTypeCacheLifespan")]
			STOP_TYPE_CACHE_LIFESPAN,

			[Description("AvailableParcelTypesCacheLifespan")]
			AVAILABLE_PARCEL_TYPES_CACHE_LIFESPAN,

			[Description("ParcelTypeCacheLifespan")]
			PARCEL_TYPE_CACHE_LIFESPAN,

			[Description("StatusCodeCacheLifespan")]
			STATUS_CODE_CACHE_LIFESPAN,

			[Description("DriverCacheLifespan")]
			DRIVER_CACHE_LIFESPAN,

			[Description("WorkerCacheLifespan")]
			WORKER_CACHE_LIFESPAN,

			[Description("ServiceTypesCacheLifespan")]
			SERVICE_TYPES_CACHE_LIFESPAN,

			[Description("LoginAttemptsLifespan")]
			LOGIN_ATTEMPTS_CACHE_LIFESPAN,

			[Description("AnonApiRequestCacheLifespan")]
			ANON_API_REQUEST_CACHE_LIFESPAN,

			[Description("ParcelItemCacheLifespan")]
			PARCEL_ITEM_CACHE_LIFESPAN,

			[Description("CustomerParcelItemCacheLifespan")]
			CUSTOMER_PARCEL_ITEM_CACHE_LIFESPAN,

			[Description("ApplicationSettingCacheLifespan")]
			APPLICATION_SETTING_CACHE_LIFESPAN,

			[Description("DashboardCacheLifespan")]
			DASHBOARD_CACHE_LIFESPAN,

			[Description("CustomProcedureCacheLifespan")]
			CUSTOM_PROCEDURE_CACHE_LIFESPAN,
		}

		#endregion

		#region Logger

		private static readonly ILog _log = LogManager.GetLogger(typeof(CacheUtility));

		#endregion
	}	
}
