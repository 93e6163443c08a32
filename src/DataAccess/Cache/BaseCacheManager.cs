/*
 * Supplies shared caching behaviour: subclasses do the storage work by overriding the protected
 * On* hooks, and the public methods wrap those hooks with timing and Debug output. Retrieval asks
 * the retrieve hook first. If that yields null or the default value, or caching is disabled, it
 * calls the request's refresh callback instead, and when caching is enabled it writes a non-null
 * result back through AddCacheData. The reportDiagnostics flag, which the constructor sets to
 * true, controls every timing message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.DataAccess.Cache
{
    public abstract class BaseCacheManager : ICacheManager
    {

        #region Properties
        /// <summary>
        /// When true, the add, delete and retrieve methods write their elapsed seconds to Debug
        /// output, and retrieval also serializes the result to JSON to measure it, which adds work
        /// to each call.
        /// </summary>
        protected bool reportDiagnostics { get; set; }
        #endregion

        #region Constructors
        public BaseCacheManager()
        {
            this.reportDiagnostics = true;
        }
        #endregion

        #region ICacheManager Members



        /// <summary>
        /// Calls the callback without first checking for a cached value, and stores a non-null
        /// result through AddCacheData. Returns false when the request or callback is null or the
        /// callback returns null; otherwise it returns whatever the add hook reports. IsValid is
        /// not checked here.
        /// </summary>
        public bool RefreshCacheRequest<T>(CacheRequest<T> request)
        {
            if (request != null && request.cacheRefreshCallback != null)
            {
                var refreshedValue = request.cacheRefreshCallback.Invoke(request.cacheRefreshCallbackParams);
                if (refreshedValue != null)
                {
                    request.cacheValue = (T)refreshedValue;
                    return this.AddCacheData<T>(request);
                }
            }

            return false;
        }

        public T RetrieveCacheData<T>(string baseKey)
        {
            // The request has no ids, suffix or callback, so a miss simply returns default(T)
            // because there is nothing to refresh from.
            var request = new CacheRequest<T>(baseKey, (List<string>)null, null, default(T));
            return this.RetrieveCacheData<T>(request);
        }

        public T RetrieveCacheData<T>(CacheRequest<T> request, bool cachingEnabled = true)
        {
            // A null request, or one with an empty baseKey, returns default(T) without calling the
            // hook or the callback.
            if (request == null || request.IsValid() == false)
                return default(T);

            var start = DateTime.Now;
            var defaultT = default(T);

            T outValue = defaultT;
            // Both null and the type's default count as a miss, so a value type stored as its
            // default (an int 0, for example) is treated as absent and sends the call to the
            // callback.
            Func<T, bool> defaultCheck = (t) => t == null || t.Equals(defaultT);


            // The hook receives cachingEnabled as well, so a subclass can see that the caller
            // asked to bypass caching.
            var retrieved = OnRetrieveCacheData<T>(request, cachingEnabled);
            if (defaultCheck(retrieved) == false)
                outValue = retrieved;

            //NOT RETRIEVED VIA CACHE || CACHE RETRIEVAL FAILED || CACHING NOT ENABLED
            if (cachingEnabled == false || defaultCheck(retrieved))
            {
                // With caching disabled, the callback's result replaces anything the hook
                // returned. With no callback, the result becomes default(T) whichever way this
                // branch was entered.
                if (request.cacheRefreshCallback != null)
                {
                    var getFromProvider = request.cacheRefreshCallback.Invoke(request.cacheRefreshCallbackParams);
                    // Only a non-null provider value is written back, and only when caching is
                    // enabled. The add result is ignored, so the fresh value is still returned if
                    // the store fails.
                    if (cachingEnabled && getFromProvider != null)
                    {
                        request.cacheValue = (T)getFromProvider;
                        this.AddCacheData<T>(request);
                    }

                    outValue = (T)getFromProvider;
                }
                else
                    outValue = defaultT;
            }

            var end = DateTime.Now;

            if (this.reportDiagnostics)
            {
                int numBytes = 0;
                if (defaultCheck(outValue) == false)
                {

                    // This measures the UTF-16 byte count of the JSON text, not memory use. For
                    // example, a 512-character JSON string counts as 1024 bytes and is reported as
                    // 1kb.
                    numBytes = Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(outValue));
                }

                double executionTime = end.Subtract(start).TotalSeconds;
                var cacheSizeKb = (float)numBytes / 1024;
                var result = $"RetrieveCacheData took {executionTime} seconds.  The object size is {cacheSizeKb}kb.";
                Debug.WriteLine(result, "Cache");
            }

            return outValue;
        }

        /// <summary>
        /// The null-conditional means a null result skips Clone and returns default, and a non-null
        /// result is returned as its Clone().
        /// </summary>
        public T RetrieveCacheDataClone<T>(CacheRequest<T> request, bool cachingEnabled = true) where T : ICloneable
        {
            var retrieved = this.RetrieveCacheData<T>(request, cachingEnabled);
            return (T)retrieved?.Clone();
        }

        public bool AddCacheData<T>(string baseKey, T dataValue)
        {
            var request = new CacheRequest<T>(baseKey, (List<string>)null, null, dataValue);
            return AddCacheData<T>(request);
        }

        /// <summary>
        /// No validity check happens here; the add hook alone decides what to do with an invalid
        /// request.
        /// </summary>
        public bool AddCacheData<T>(CacheRequest<T> request)
        {
            var start = DateTime.Now;
            var result = OnAddCacheData<T>(request);
            var end = DateTime.Now;

            if (this.reportDiagnostics)
                Debug.WriteLine($"AddCacheData took {end.Subtract(start).TotalSeconds} seconds.");

            return result;
        }

        public bool DeleteCacheData<T>(string baseKey)
        {
            var request = new CacheRequest<T>(baseKey, (List<string>)null, null, default(T));
            return this.DeleteCacheData<T>(request);
        }

        public bool DeleteCacheData<T>(CacheRequest<T> request)
        {
            var start = DateTime.Now;
            var result = OnDeleteCacheData<T>(request);
            var end = DateTime.Now;

            if (this.reportDiagnostics)
                Debug.WriteLine($"DeleteCacheData took {end.Subtract(start).TotalSeconds} seconds.");

            return result;
        }

        /// <summary>
        /// Each concrete cache must supply its availability, a dump of its contents and its name.
        /// </summary>
        public abstract bool IsAvailable();
        public abstract List<string> DumpCacheContents();
        public abstract string GetCacheName();

        #endregion

        #region Protected Methods
        /// <summary>
        /// With the default hooks nothing is stored, add and delete report false, and every
        /// retrieval is a miss that falls through to the callback.
        /// </summary>
        protected virtual bool OnAddCacheData<T>(CacheRequest<T> request)
        {
            return false;
        }
        protected virtual T OnRetrieveCacheData<T>(CacheRequest<T> request, bool cachingEnabled = true)
        {
            return default(T);
        }
        protected virtual bool OnDeleteCacheData<T>(CacheRequest<T> request)
        {
            return false;
        }
        #endregion
    }
}
