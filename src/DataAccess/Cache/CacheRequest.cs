using System;
using LordeVan.MiddleTier.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.DataAccess.Cache
{
    /// <summary>
    /// Only cacheRefreshCallback is kept out of JSON output, because a delegate has no JSON form.
    /// Every other public member is written out.
    /// </summary>
    [Serializable]
    public class CacheRequest<T>
    {
        /// <summary>
        /// GetCacheKey uses "," when this is set to null, so a null separator never changes the key
        /// format.
        /// </summary>
        public string separator { get; set; } = ",";
        public CacheRequest()
        {
            // Each instance gets a new GUID. The id is not part of GetCacheKey, so two requests
            // for the same key still have different ids.
            this.id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Constructor for a single identifier cache object.
        /// </summary>
        /// <param name="baseKey"></param>
        /// <param name="id"></param>
        /// <param name="cacheValue"></param>
        public CacheRequest(string baseKey, string id, string suffix = null, T cacheValue = default(T))
            : this(baseKey, new List<string>() { id }, suffix, cacheValue)
        {

        }
        /// <summary>
        /// Constructor for a multiple identifier cache object.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cacheValue"></param>
        public CacheRequest(string baseKey, List<string> ids = null, string suffix = null, T cacheValue = default(T))
        {
            this.id = Guid.NewGuid().ToString();

            this.baseKey = baseKey;
            this.objectIds = ids;
            this.suffix = suffix;
            this.cacheValue = cacheValue;
        }

        public CacheRequest(CacheEnums.BASE_CACHE_KEYS baseKey, string id, string suffix = null, T cacheValue = default(T))
            : this(baseKey.GetDescription(), new List<string>() { id }, suffix, cacheValue)
        {

        }

        public CacheRequest(CacheEnums.BASE_CACHE_KEYS baseKey, int id, string suffix = null, T cacheValue = default(T))
            : this(baseKey.GetDescription(), new List<string>() { id.ToString() }, suffix, cacheValue)
        {

        }


        public CacheRequest(CacheEnums.BASE_CACHE_KEYS baseKey, List<string> ids = null, string suffix = null, T cacheValue = default(T))
            : this(baseKey.GetDescription(), ids, suffix, cacheValue)
        {
        }
        /// <summary>
        /// Unlike the List&lt;string&gt; overloads, ids has no default here, and a null list throws
        /// from Select.
        /// </summary>
        public CacheRequest(CacheEnums.BASE_CACHE_KEYS baseKey, List<int> ids, string suffix = null, T cacheValue = default(T))
            : this(baseKey.GetDescription(), ids.Select(x => x.ToString()).ToList(), suffix, cacheValue)
        {

        }
        public string id { get; private set; }
        /// <summary>
        /// The value associated with the cache key.
        /// </summary>
        public T cacheValue { get; set; }
        /// <summary>
        /// How long the cache object should live.  This is treated as an offset.
        /// </summary>
        public TimeSpan? cacheExpirationOffset { get; set; }
        /// <summary>
        /// A representation of the parameters passed into the callback method cacheRefreshCallback should the need arise
        /// that a new model cache object be created.
        /// </summary>
        public object[] cacheRefreshCallbackParams { get; set; }
        /// <summary>
        /// The callback method to be used if a new cache object is needed.
        /// </summary>
        [JsonIgnore]
        public CacheRefreshCallbackDelegate cacheRefreshCallback { get; set; }

        public string baseKey { get; set; }
        public string baseKeyWrapped
        {
            get
            {
                // For example, a baseKey of "K" gives "_K^". A null baseKey gives "_^".
                return $"_{baseKey}^";
            }
        }
        public List<string> objectIds { get; set; }
        public string suffix { get; set; }
        /// <summary>
        /// Returns a fully constructed cache key based on the baseKey and objectId property.
        /// </summary>
        /// <returns></returns>
        public string GetCacheKey()
        {
            // GetCacheKey replaces a null objectIds with an empty list, so reading the key changes
            // the object.
            if (objectIds == null)
                objectIds = new List<string>();
            // Ids are sorted first, so the key does not depend on id order. For example, ids
            // ["b","a"], baseKey "K" and suffix "x" give "a,b_K^x". With no ids the key starts at
            // the wrapped base key: "_K^x".
            return $"{string.Join(separator ?? ",", objectIds.OrderBy(x => x).ToList())}{baseKeyWrapped}{suffix ?? string.Empty}";
        }
        /// <summary>
        /// Returns whether the cache request is valid (based on what is currently present in it).
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Only baseKey is checked. Empty ids and a null suffix still count as valid.
            return !string.IsNullOrEmpty(baseKey);
        }
    }
}
