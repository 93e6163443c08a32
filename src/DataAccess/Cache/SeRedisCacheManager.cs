/*
 * Implements the Redis cache backend with StackExchange.Redis, storing each CacheRequest as a JSON
 * string under its cache key. It is a singleton whose connection is opened lazily from the
 * CacheManagerAddress and CacheManagerPort settings and then reused for every call. Serialization
 * goes through JsonSerializerCacheManager, which also records the request's refresh callback in
 * this process before the text is written. ConfiguredCacheManager uses this class as the primary
 * backend when Redis is configured and drops it after a failed IsAvailable probe.
 */
using System;
using System.Collections.Generic;
using StackExchange.Redis;
using LordeVan.MiddleTier.Properties;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.DataAccess.Cache
{
    public sealed class SeRedisCacheManager : JsonSerializerCacheManager
    {
        private static readonly SeRedisCacheManager _instance = new SeRedisCacheManager();
        public static SeRedisCacheManager instance => _instance;

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SeRedisCacheManager));

        public static readonly string NAME = "Redis";

        private ConnectionMultiplexer redisConnection = null;
        private ConnectionMultiplexer connection
        {
            get
            {
                if (redisConnection == null)
                {
                    string address = Settings.Default.CacheManagerAddress;
                    string port = Settings.Default.CacheManagerPort;
                    // Connect runs on first use; for example, address 'cache01' and port '6379'
                    // give 'cache01:6379'. If Connect throws, redisConnection stays null and the
                    // next access tries again.
                    redisConnection = ConnectionMultiplexer.Connect($"{address}:{port}");
                }
                return redisConnection;
            }
        }

        private SeRedisCacheManager()
        {
        }

        public override bool IsAvailable()
        {
            // Any failure, including the first connect, is logged at debug level and reported as
            // unavailable rather than thrown.
            try
            {
                string guidString = System.Guid.NewGuid().ToString();
                IDatabase db = connection?.GetDatabase();
                if (db != null)
                {
                    db.StringSet(guidString, guidString);
                    if (db.KeyExists(guidString))
                    {
                        db.KeyDelete(guidString);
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
            if (connection != null)
            {
                int port = Convert.ToInt32(Settings.Default.CacheManagerPort);
                IServer server = connection.GetServer(Settings.Default.CacheManagerAddress, port);

                if (server != null)
                {
                    IDatabase db = connection.GetDatabase();
                    if (db != null)
                    {
                        List<String> retlst = new List<string>();
                        // Keys are walked through the server in pages of 10. A key with no expiry
                        // reports a TTL of -1, and the size shown is the character length of the
                        // stored string.
                        foreach (var key in server.Keys(pageSize: 10))
                        {
                            var ttl = db.KeyTimeToLive(key);
                            double tts = (ttl.HasValue) ? db.KeyTimeToLive(key).Value.TotalSeconds : -1;
                            retlst.Add($"{key} - is storing {db.StringGet(key).ToString().Length} bytes, TTL: {tts} seconds");
                        }
                        return retlst;
                    }
                }
            }
            return null;
        }

        protected override bool OnAddCacheData<T>(CacheRequest<T> request)
        {
            if (connection != null && request != null && request.IsValid())
            {
                IDatabase db = connection.GetDatabase();
                if (db != null)
                {
                    string cacheStr = this.SerializeCacheRequest(request);
                    if (!String.IsNullOrWhiteSpace(cacheStr))
                    {
                        // The StringSet result is returned, so a write that Redis does not apply
                        // reports false. When an offset is given, Redis expires the key after that
                        // span.
                        return (request.cacheExpirationOffset != null) ? db.StringSet(request.GetCacheKey(), cacheStr, request.cacheExpirationOffset) : db.StringSet(request.GetCacheKey(), cacheStr);
                    }
                }
            }
            return false;
        }

        protected override T OnRetrieveCacheData<T>(CacheRequest<T> request, bool cachingEnabled = true)
        {
            // When caching is disabled or the request is null or invalid, default(T) is returned
            // without touching Redis.
            if (cachingEnabled && connection != null && request != null && request.IsValid())
            {
                IDatabase db = connection.GetDatabase();
                if (db != null)
                {
                    if (db.KeyExists(request.GetCacheKey()))
                    {
                        // The key can expire between KeyExists and StringGet. The null value then
                        // deserializes to null, and default(T) is returned.
                        string serializedString = db.StringGet(request.GetCacheKey());
                        CacheRequest<T> fromCache = this.DeserializeCacheRequest<T>(serializedString);
                        if (fromCache != null)
                        {
                            return fromCache.cacheValue;
                        }
                    }
                }
            }
            return default(T);
        }

        protected override bool OnDeleteCacheData<T>(CacheRequest<T> request)
        {
            bool retVal = false;
            if (connection != null && request != null && request.IsValid())
            {
                IDatabase db = connection.GetDatabase();
                // Only the exact key is deleted; the request's objectIds are not consulted here.
                if (db != null) retVal = db.KeyDelete(request.GetCacheKey());
            }
            return retVal;
        }
    }
}
