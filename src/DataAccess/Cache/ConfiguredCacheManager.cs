/*
 * Acts as the single cache facade the data layer calls, forwarding each add, retrieve and delete
 * to whichever backend is currently usable. The backend pair is chosen from the CacheManagerName
 * setting at construction, or later by Reset: 'redis' gives Redis with the in-memory cache as
 * fallback, 'none' gives no cache, and any other name gives the in-memory cache alone. Every
 * operation first calls GetAvailableCacheManager, which probes the primary and permanently
 * promotes the secondary when the primary fails. Once both are gone, adds and deletes return false
 * and retrieves call the request's refresh callback directly until Reset picks a backend again.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Cache
{
    public class ConfiguredCacheManager : BaseCacheManager, IConfiguredCacheManager
    {
        /// <summary>
        /// Eager singleton: the private constructor selects the backend from settings when the
        /// class is first touched.
        /// </summary>
        private static readonly ConfiguredCacheManager _instance = new ConfiguredCacheManager();
        public static ConfiguredCacheManager instance => _instance;

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ConfiguredCacheManager));

        public static readonly string REDIS_CACHE = "redis";
        public static readonly string NO_CACHE = "none";
        public static readonly string DEFAULT_CACHE = "default";

        private ICacheManager _primaryCache = null;
        private ICacheManager _secondaryCache = null;

        private ConfiguredCacheManager()
        {
            reportDiagnostics = false;
            InitializeDefaultCache();
        }

        private void InitializeDefaultCache(string desiredCache = null)
        {
            string cacheName = desiredCache ?? Properties.Settings.Default.CacheManagerName;

            if (cacheName.Equals(REDIS_CACHE, StringComparison.OrdinalIgnoreCase))
            {
                _log?.Debug("Attempting to Initialize cache with REDIS");
                _primaryCache = SeRedisCacheManager.instance;
                _secondaryCache = MemoryCacheManager.instance;
            }
            else if (cacheName.Equals(NO_CACHE, StringComparison.OrdinalIgnoreCase))
            {
                _log?.Debug("Attempting to Initialize cache - No cache requested");
                _primaryCache = null;
                _secondaryCache = null;
            }
            else
            {
                _log?.Debug("Attempting to Initialize cache with MemCache");
                _primaryCache = MemoryCacheManager.instance;
                _secondaryCache = null;
            }
        }

        public override bool IsAvailable()
        {
            ICacheManager cacheManager = GetAvailableCacheManager();
            return (cacheManager != null);
        }

        public override string GetCacheName()
        {
            ICacheManager cacheManager = GetAvailableCacheManager();
            return (cacheManager != null) ? cacheManager.GetCacheName() : NO_CACHE;
        }

        public void Reset<BaseCacheManager>(BaseCacheManager desiredType)
        {
            // Dispatch uses the argument's runtime type. A SeRedisCacheManager selects Redis with
            // memory fallback, a MemoryCacheManager selects memory, and null or anything else
            // disables caching.
            lock (instance)
            {
                if (desiredType?.GetType() == typeof(SeRedisCacheManager))
                    InitializeDefaultCache(REDIS_CACHE);
                else if (desiredType?.GetType() == typeof(MemoryCacheManager))
                    InitializeDefaultCache(DEFAULT_CACHE);
                else
                    InitializeDefaultCache(NO_CACHE);
            }
        }

        public override List<String> DumpCacheContents()
        {
            ICacheManager cacheManager = GetAvailableCacheManager();
            if (cacheManager != null)
            {
                return cacheManager.DumpCacheContents();
            }
            return null;
        }

        /// <summary>
        /// Runs on every operation, so each call pays for the primary's IsAvailable probe. When no
        /// cache is configured, both warnings below are logged on each call.
        /// </summary>
        private ICacheManager GetAvailableCacheManager()
        {
            if (_primaryCache != null && _primaryCache.IsAvailable() == true)
            {
                return _primaryCache;
            }
            else
            {
                // A failed primary is dropped for good, and the secondary takes its place if it
                // passes its own probe. For example, with redis configured and Redis down, the
                // memory cache becomes primary and Redis is not tried again until Reset.
                _primaryCache = null;
                _log?.Warn("Primary configured cache was unavailable, attempting to fallback to secondary.");
                if (_secondaryCache != null && _secondaryCache.IsAvailable() == true)
                {
                    _primaryCache = _secondaryCache;
                    _secondaryCache = null;
                    return _primaryCache;
                }
                else
                {
                    _log?.Warn("Secondary configured cache was unavailable, caching will not be used.");
                    _secondaryCache = null;
                    return null;
                }
            }
        }

        protected override bool OnAddCacheData<T>(CacheRequest<T> request)
        {
            if (request != null)
            {
                ICacheManager cacheManager = GetAvailableCacheManager();
                if (cacheManager != null)
                {
                    return cacheManager.AddCacheData<T>(request);
                }
            }
            // Also returned for a null request.
            return false;
        }

        protected override T OnRetrieveCacheData<T>(CacheRequest<T> request, bool cachingEnabled = true)
        {
            if (request != null)
            {
                ICacheManager cacheManager = GetAvailableCacheManager();
                if (cacheManager != null)
                {
                    // cachingEnabled is passed through, so the backend decides whether to read at
                    // all.
                    return cacheManager.RetrieveCacheData<T>(request, cachingEnabled);
                }
                else if (request.cacheRefreshCallback != null)
                {
                    // With no backend, the value comes straight from the refresh callback and is
                    // cast to T, so callers still get data, only uncached.
                    return (T) request.cacheRefreshCallback(request.cacheRefreshCallbackParams);
                }
            }
            return default(T);
        }

        protected override bool OnDeleteCacheData<T>(CacheRequest<T> request)
        {
            bool retVal = false;
            if (request != null)
            {
                ICacheManager cacheManager = GetAvailableCacheManager();
                if (cacheManager != null) retVal = cacheManager.DeleteCacheData<T>(request);
            }
            return retVal;
        }
    }
}
