/*
 * Implements the in-process cache backend on top of the shared MemoryCache.Default, storing each
 * CacheRequest object directly under its computed cache key. It is a singleton, and
 * ConfiguredCacheManager uses it either as the only backend or as the fallback behind Redis.
 * IsAvailable probes the store with a throwaway GUID entry, and adds set an absolute expiry.
 * Deletes can remove both the exact key and every key whose prefix lists one of the request's
 * object ids.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.Caching;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.DataAccess.Cache
{
    public sealed class MemoryCacheManager : BaseCacheManager
    {
        private static readonly MemoryCacheManager _instance = new MemoryCacheManager();
        public static MemoryCacheManager instance => _instance;

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(MemoryCacheManager));

        public static readonly string NAME = "Internal Memory Cache";

        /// <summary>
        /// MemoryCache.Default is process-wide, so entries here share a key space with any other
        /// code that uses the default cache.
        /// </summary>
        private ObjectCache cache { get { return MemoryCache.Default; } }

        private MemoryCacheManager()
        {
        }

        public override bool IsAvailable()
        {
            try
            {
                // The probe writes, checks and removes a fresh GUID key so that it cannot collide
                // with real entries; any exception counts as unavailable.
                string guidString = System.Guid.NewGuid().ToString();
                if (cache != null)
                {
                    cache.Add(guidString, guidString, ObjectCache.InfiniteAbsoluteExpiration);
                    if (cache.Contains(guidString))
                    {
                        cache.Remove(guidString);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
            }
            return false;
        }

        public override string GetCacheName() => NAME;

        public override List<String> DumpCacheContents()
        {
            if (cache != null)
            {
                List<String> retlst = new List<String>();
                IDictionaryEnumerator iter = (IDictionaryEnumerator)((IEnumerable)cache).GetEnumerator();
                while (iter.MoveNext())
                {
                    // The reported figure is the character length of each value's ToString(), not
                    // a serialized size.
                    retlst.Add(String.Format("{0} - is storing {1} bytes", iter.Key, iter.Value.ToString().Length));
                }
                return retlst;
            }
            return null;
        }

        private void CacheRemovedCallback(CacheEntryRemovedArguments args)
        {
            if (args != null && args.CacheItem != null && args.CacheItem.Value != null && cache != null)
            {
            }
        }

        protected override bool OnAddCacheData<T>(CacheRequest<T> request)
        {
            if (cache != null)
            {
                var cacheItemPolicy = new CacheItemPolicy();
                if (request.cacheExpirationOffset.HasValue)
                {
                    // With an offset, the entry expires that long after now; for example, 10
                    // minutes gives DateTime.Now plus 10 minutes. Without an offset it never
                    // expires. Set overwrites any entry already stored under the key.
                    cacheItemPolicy.AbsoluteExpiration = DateTime.Now.Add(request.cacheExpirationOffset.Value);
                }
                else
                {
                    cacheItemPolicy.AbsoluteExpiration = ObjectCache.InfiniteAbsoluteExpiration;
                }

                cache.Set(request.GetCacheKey(), request, cacheItemPolicy);
                return true;
            }
            return false;
        }

        protected override T OnRetrieveCacheData<T>(CacheRequest<T> request, bool cachingEnabled = true)
        {
            if (!cachingEnabled || request == null || String.IsNullOrWhiteSpace(request.GetCacheKey()))
            {
                return default(T);
            }

            if (cache != null && cache.Contains(request.GetCacheKey()))
            {
                // The entry can expire between Contains and the read, and a different CacheRequest
                // type stored under the same key casts to null; both cases return default(T).
                CacheRequest<T> fromCache = cache[request.GetCacheKey()] as CacheRequest<T>;
                if (fromCache != null) return fromCache.cacheValue;
            }
            return default(T);
        }

        protected override bool OnDeleteCacheData<T>(CacheRequest<T> request)
        {
            if (request == null) return false;

            bool retVal = false;
            if (request.IsValid())
            {
                if (cache != null && cache.Contains(request.GetCacheKey()))
                {
                    retVal = cache?.Remove(request.GetCacheKey()) != null;
                }
            }

            if (request.IsValid() && !request.objectIds.IsNullOrEmpty())
            {
                foreach (string objTypeId in request.objectIds)
                {
                    // Keys are copied to a list before any removal, so the cache is not changed
                    // while it is being enumerated.
                    List<string> cacheKeys = cache.Where(x => x.Key.Contains(request.baseKeyWrapped)).Select(x => x.Key).ToList();
                    foreach (string key in cacheKeys)
                    {
                        // The part of the key before baseKeyWrapped is split on the separator and
                        // matched exactly. For example, with separator '|' and baseKeyWrapped
                        // '[Orders]', the key '42|7[Orders]' yields ['42','7'], so object id '7'
                        // removes it.
                        string deserializedString = key.Substring(0, key.IndexOf(request.baseKeyWrapped));
                        string[] compontents = deserializedString.Split(new string[] { request.separator }, StringSplitOptions.RemoveEmptyEntries);
                        if (compontents.Contains(objTypeId))
                        {
                            cache.Remove(key);
                            retVal = true;
                        }
                    }
                }
            }

            return retVal;
       }
    }
}
