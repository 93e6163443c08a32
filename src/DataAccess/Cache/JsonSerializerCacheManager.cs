/*
 * Provides JSON helpers for cache backends that store requests as strings, using Json.NET for the
 * conversion. Serializing a request also records its refresh callback in an in-process dictionary
 * keyed by the request id. GetRefreshCallbackDelegate can then find that delegate after the
 * request has been turned into text. The dictionary is created on first use and guarded by a
 * private lock object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.DataAccess.Cache
{
    public abstract partial class JsonSerializerCacheManager : BaseCacheManager
    {
        protected JsonSerializerCacheManager()
        {
        }

        private object _refreshCallbackDelegatesSyncObj = new object();

        private Dictionary<string, CacheRefreshCallbackDelegate> refreshCallbackDelegates;

        /// <summary>
        /// Blank keys and null delegates are ignored; registering the same key again replaces the
        /// earlier delegate.
        /// </summary>
        protected void RegisterRefreshCallbackDelegate(string callbackKey, CacheRefreshCallbackDelegate callbackDelegate)
        {
            if (this.refreshCallbackDelegates == null)
            {
                lock (_refreshCallbackDelegatesSyncObj)
                {
                    this.refreshCallbackDelegates = new Dictionary<string, CacheRefreshCallbackDelegate>();
                }
            }

            if (!String.IsNullOrWhiteSpace(callbackKey) && callbackDelegate != null)
            {
                lock (_refreshCallbackDelegatesSyncObj)
                {
                    this.refreshCallbackDelegates[callbackKey] = callbackDelegate;
                }
            }
        }

        /// <summary>
        /// Returns null for a blank or unknown key.
        /// </summary>
        protected CacheRefreshCallbackDelegate GetRefreshCallbackDelegate(string callbackKey)
        {
            if (this.refreshCallbackDelegates == null)
            {
                lock (_refreshCallbackDelegatesSyncObj)
                {
                    this.refreshCallbackDelegates = new Dictionary<string, CacheRefreshCallbackDelegate>();
                }
            }

            if (!String.IsNullOrWhiteSpace(callbackKey))
            {
                lock (_refreshCallbackDelegatesSyncObj)
                {
                    if (this.refreshCallbackDelegates.ContainsKey(callbackKey))
                    {
                        return refreshCallbackDelegates[callbackKey];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null request yields String.Empty, which the Redis backend treats as nothing to store.
        /// </summary>
        protected String SerializeCacheRequest<T>(CacheRequest<T> request)
        {
            if (request != null)
            {
                if (request.cacheRefreshCallback != null)
                {
                    RegisterRefreshCallbackDelegate(request.id, request.cacheRefreshCallback);
                }

                return JsonConvert.SerializeObject(request);
            }
            else return String.Empty;
        }

        protected CacheRequest<T> DeserializeCacheRequest<T>(String serializedRequest)
        {
            if (!String.IsNullOrWhiteSpace(serializedRequest))
            {
                // Blank input yields null rather than throwing, so a missing stored value reads as
                // a cache miss.
                return JsonConvert.DeserializeObject<CacheRequest<T>>(serializedRequest);
            }
            else return null;
        }
    }
}
