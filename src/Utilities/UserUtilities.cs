/*
 * Resolves a session token to an AuthenticatedEntity by consulting a cache keyed on the token. On
 * a miss, it hashes the token and loads the matching row through a stored procedure. The row is
 * mapped into the entity and, depending on its user type, paired with a user object built by the
 * authentication service. Entries can be evicted with the same base key and token used to read
 * them.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.JSON;
using LordeVan.Utilities.Security;
using System;
using System.Collections.Generic;
using System.Data;

namespace LordeVan.MiddleTier.Utilities
{
    public static class UserUtilities
    {
        public const string BASE_CACHE_KEY = "AuthenticatedEntity";

        /// <summary>
        /// Maps one result row to an entity. The type-specific user object is created after the
        /// common columns are read, because the switch depends on UserType and UserID.
        /// </summary>
        private static AuthenticatedEntity FromDbRow(DataRow row)
        {
            // The byte UserType column is widened to int and looked up as an enum value by its
            // index.
            AuthenticatedEntity ae = new AuthenticatedEntity()
            {
                ExpirationTime = row.GetFromDB<DateTime>("ExpirationTime").Value,
                LoginTime = row.GetFromDB<DateTime>("LoginTime").Value,
                PKID = row.GetFromDB<int>("PKID").Value,
                TokenHash = row.GetFromDB("TokenHash"),
                UserID = row.GetFromDB("UserID"),
                UserType = EnumUtility.GetByIndex<AuthenticationEnums.AUTHENTICATION_TYPES>((int?)row.GetFromDB<byte>("UserType")).Value
            };

            IAuthenticationService nsAuthService = new AuthenticationService();

            switch (ae.UserType)
            {
                case AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER:
                    // Driver and worker ids must convert to an int; a UserID that does not convert
                    // makes Convert.ToInt32 throw.
                    int driverId = Convert.ToInt32(ae.UserID);
                    ae.AuthenticatedUser = nsAuthService.CreateDriverAuthentication(driverId);
                    // The driver user object is built first, then ValidateDriverAuth runs with the
                    // same id.
                    nsAuthService.ValidateDriverAuth(driverId);
                    break;

                case AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER:

                    // Internet users carry extra JSON in AuthenticationData; only its isSuperUser
                    // flag is passed on to build the user object.
                    InternetUserAuthentication pairing =
                        JSONutils.DeserializeJson<InternetUserAuthentication>(row["AuthenticationData"].ToString());
                    ae.AuthenticatedUser = nsAuthService.CreateInetAuthentication(ae.UserID, pairing.isSuperUser);
                    break;

                case AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER:
                    ae.AuthenticatedUser = nsAuthService.CreateXdAuthentication(ae.UserID, null);
                    break;

                case AuthenticationEnums.AUTHENTICATION_TYPES.WORKER:
                    int workerId = Convert.ToInt32(ae.UserID);
                    ae.AuthenticatedUser = nsAuthService.CreateWorkerAuthentication(workerId);
                    break;

                default:
                    // An unrecognised user type still produces an entity, just with no
                    // AuthenticatedUser.
                    ae.AuthenticatedUser = null;
                    break;
            }

            return ae;
        }

        public static AuthenticatedEntity GetAuthenticatedEntityByToken(string token)
        {
            ICacheManager cacheMgr = ConfiguredCacheManager.instance;
            // The cache entry is identified by BASE_CACHE_KEY plus the raw token, and its lifespan
            // comes from the AUTHENTICATED_ENTITY_CACHE_LIFESPAN setting.
            CacheRequest<AuthenticatedEntity> cacheRequest
                = new CacheRequest<AuthenticatedEntity>(
                    baseKey: BASE_CACHE_KEY,
                    id: token)
                {
                    cacheExpirationOffset = CacheUtility.GetCacheLifespan(CacheUtility.LIFESPAN_CONFIG_KEYS.AUTHENTICATED_ENTITY_CACHE_LIFESPAN),
                    cacheRefreshCallbackParams = new object[] { token },
                    cacheRefreshCallback = ((object[] parms) =>
                    {
                        // The token arrives through cacheRefreshCallbackParams rather than the
                        // enclosing variable, and only its hash is sent to the database.
                        var token_ = (string)parms[0];
                        var tokenHash = Crypto.createTokenHash(token_);
                        IdbUtility db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
                        // The dispatcher timeout is sent to the stored procedure along with the
                        // hash.
                        int XdUserTimeout = AuthenticationService.GetXdUserTimeout();
                        List<Parameter> parameters = new List<Parameter>()
                        {
                            new Parameter("@TokenHash", SqlDbType.VarChar, tokenHash, 200),
                            new Parameter("@XdUserTimeout", SqlDbType.Int, XdUserTimeout)
                        };

                        var tokenUserTable = db.FetchSP(SP_GETAUTHENTICATEDUSERBYTOKENHASH, parameters).Tables[0];
                        // Only the first row is used. With no rows, the callback returns null,
                        // which is what the cache manager receives for an unknown token.
                        if(tokenUserTable.Rows.Count > 0)
                        {
                            return FromDbRow(tokenUserTable.Rows[0]);
                        }

                        return null;
                    })
                };

            // The second argument hands the configured caching switch to the cache manager along
            // with the request.
            return cacheMgr.RetrieveCacheDataClone(cacheRequest, CacheUtility.CachingEnabled());
        }

        /// <summary>
        /// Builds a request with the same base key and token as GetAuthenticatedEntityByToken, so
        /// the entry read there is the one deleted.
        /// </summary>
        public static void RemoveAuthenticatedEntityFromCache(string token)
        {
            ICacheManager cacheMgr = ConfiguredCacheManager.instance;
            cacheMgr.DeleteCacheData(
                new CacheRequest<AuthenticatedEntity>(
                    baseKey: BASE_CACHE_KEY,
                    id: token));
        }

        /// <summary>
        /// Names the stored procedure that looks up a user by token hash and dispatcher timeout.
        /// </summary>
        private static string SP_GETAUTHENTICATEDUSERBYTOKENHASH = "spWS_RetrieveTokenUser";
    }
}
