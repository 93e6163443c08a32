/*
 * Signs in drivers, workers, internet users and XD users, and each sign-in follows the same path.
 * The account is loaded with an elevated user, and an unknown ID becomes the generic
 * invalid-credentials error. A locked-out account is refused, then the password goes through
 * IsPasswordValidWithOptionalUpdate and the attempt is recorded as failed or succeeded.
 * InsertToken then stores the token's hash with an expiry and the serialized authentication data,
 * and hands back the plain token. The CreateAndValidate methods first try to reuse a live token
 * through GetLiveEntity, and otherwise sign in and build an AuthenticatedEntity in memory with
 * NewEntity. When a legacy clear-text password matches, it is re-hashed with scrypt through
 * StoreHashedPassword, which picks the store by user type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Authentication;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Security;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.Utilities;
using log4net;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Sign-in of drivers, workers, internet users and XD users: password checks (with re-hashing of passwords still
    /// stored the old way), tokens (only their hash is stored), log-out, password changes and the customer login audit.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// One logger shared by all instances; when a not-found exception is turned into the
        /// generic sign-in error, its detail is kept only at Debug level.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(AuthenticationService));

        private static ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Used for every stored procedure call here and passed on to DriverService,
        /// HumanResourceService and InetUserService; XdUserService and ProfileService are created
        /// without it.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Procedures run through db.FetchSP; the hashed-password ones take the scrypt hash plus
        /// the user's ID.
        /// </summary>
        private const string SP_INSERT_TOKEN = "spWS_InsertToken";
        private const string SP_DELETE_TOKEN = "spWS_DeleteToken";
        private const string SP_RECORD_LOGIN_ATTEMPT = "spWS_RecordLoginAttempt";
        private const string SP_SET_DRIVER_HASHED_PW = "spWS_UpdateDriverHashedPassword";
        private const string SP_SET_WORKER_HASHED_PW = "spWS_UpdateWorkerHashedPassword";
        private const string SP_SET_XD_USER_HASHED_PW = "spWS_UpdateXdUserHashedPassword";
        private const string SP_SET_INET_USER_HASHED_ADDITIONAL_PW = "spWS_UpdateInetUserHashedAdditionalPassword";

        // AppSettings keys (minutes)
        public const string XD_USER_TIMEOUT_KEY = "XdUserTimeout";
        /// <summary>
        /// Read with AppSettingsUtility.GetValue, with the matching DEFAULT_ constant as fallback:
        /// 1440 minutes is 24 hours for drivers, and 480 is 8 hours for workers and XD users.
        /// </summary>
        public const string DRIVER_TOKEN_TIMEOUT_KEY = "DriverTokenTimeout";
        public const string WORKER_TOKEN_TIMEOUT_KEY = "WorkerTokenTimeout";
        public const int DEFAULT_XD_USER_TIMEOUT = 480;
        public const int DEFAULT_DRIVER_TOKEN_TIMEOUT = 1440;
        public const int DEFAULT_WORKER_TOKEN_TIMEOUT = 480;
        /// <summary>
        /// Used only when the global profile's inetSessionTimeout is zero or negative.
        /// </summary>
        public const int DEFAULT_INET_SESSION_TIMEOUT = 60;

        /// <summary>
        /// Enforced only when a password setter is called with validatePasswordLength true;
        /// re-hashing a legacy password passes false, so an old password shorter than this is still
        /// stored hashed.
        /// </summary>
        public const int MIN_PASSWORD_LENGTH = 6;
        /// <summary>
        /// A stored value starting with this is treated as scrypt encoding; anything else is
        /// treated as a password kept in clear.
        /// </summary>
        private const string SCRYPT_HASH_PREFIX = "$s";

        /// <summary>
        /// The same text is used for an unknown user and for a wrong password, so the caller cannot
        /// tell which check failed.
        /// </summary>
        public const string INVALID_CREDENTIALS = "The user ID or password is not valid";
        public const string USER_LOCKED_OUT_FMT = "User {0} is locked out after too many failed sign-in attempts; try again later";
        public const string DRIVER_NOT_ACTIVE_FMT = "Driver {0} is not active";
        public const string PASSWORD_TOO_SHORT_FMT = "The password must be at least {0} characters long";
        public const string PASSWORD_REQUIRED = "A password is required";

        /// <summary>
        /// Builds its own dbUtility from the business-logic connection string; the other
        /// constructor lets the caller supply the database access.
        /// </summary>
        public AuthenticationService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public AuthenticationService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Minutes of inactivity after which an XD user's token is no longer accepted.
        /// </summary>
        public static int GetXdUserTimeout()
        {
            return AppSettingsUtility.GetValue(XD_USER_TIMEOUT_KEY, DEFAULT_XD_USER_TIMEOUT);
        }

        #region Driver

        /// <summary>
        /// Null or empty passwords throw DataValidationException, and so do passwords shorter than
        /// MIN_PASSWORD_LENGTH unless validatePasswordLength is false; otherwise the scrypt hash is
        /// written through the driver procedure.
        /// </summary>
        public void SetDriverPassword(int driverID, string newPassword, bool validatePasswordLength = true)
        {
            ValidateNewPassword(newPassword, validatePasswordLength);

            var parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@HASHED_PW", SqlDbType.VarChar, Crypto.ScryptHash(newPassword), 200),
                SqlParameterHelper.createSqlParameter("@DRIVER_ID", SqlDbType.Int, driverID)
            };
            db.FetchSP(SP_SET_DRIVER_HASHED_PW, parameters);
        }

        /// <summary>
        /// ValidateDriverAuth runs first, so an unknown or inactive driver is refused before any
        /// password check and no login attempt is recorded for it; a locked-out driver is likewise
        /// refused without a recorded attempt.
        /// </summary>
        public string CreateDriverToken(int driverId, string plaintextPassword, string deviceType, string appVersion, string pushToken)
        {
            LordeVan.MiddleTier.DataAccess.Models.Driver driver = ValidateDriverAuth(driverId);
            string userId = driverId.ToString();

            ValidateNotLockedOut(driver, userId);
            // Besides checking, this call re-hashes a password still stored in clear when it
            // matches.
            if (!IsPasswordValidWithOptionalUpdate(User.CreateDriverUser(driverId), plaintextPassword, driver.hashedPassword))
            {
                RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER, false);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }
            // Success is recorded before the token row is written, so a failing token insert still
            // leaves a successful attempt on record.
            RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER, true);

            // Device type, app version and push token travel inside the JSON authentication data
            // stored with the token.
            DriverAuthentication auth = CreateDriverAuthentication(driverId);
            auth.DeviceType = deviceType;
            auth.AppVersion = appVersion;
            auth.PushToken = pushToken;

            // Item1 is the plain token for the caller; only its hash reaches the database.
            return InsertToken(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER, auth,
                AppSettingsUtility.GetValue(DRIVER_TOKEN_TIMEOUT_KEY, DEFAULT_DRIVER_TOKEN_TIMEOUT)).Item1;
        }

        /// <summary>
        /// A live driver token for this ID is reused, but the driver is still reloaded and checked,
        /// so a driver who has become inactive is refused even with a valid token; otherwise a full
        /// password sign-in runs.
        /// </summary>
        public AuthenticatedEntity CreateAndValidateDriverAuth(int driverId, string plaintextPassword, string deviceType, string appVersion, string pushToken, string token = null)
        {
            AuthenticatedEntity existing = GetLiveEntity(driverId.ToString(), token, AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER);
            if (existing != null)
            {
                ValidateDriverAuth(driverId);
                return existing;
            }

            string newToken = CreateDriverToken(driverId, plaintextPassword, deviceType, appVersion, pushToken);
            // The returned entity holds a fresh DriverAuthentication with only DriverID set, and
            // its expiry is computed again from the current time.
            return NewEntity(driverId.ToString(), AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER, newToken,
                CreateDriverAuthentication(driverId), AppSettingsUtility.GetValue(DRIVER_TOKEN_TIMEOUT_KEY, DEFAULT_DRIVER_TOKEN_TIMEOUT));
        }

        public LordeVan.MiddleTier.DataAccess.Models.Driver ValidateDriverAuth(int driverId)
        {
            LordeVan.MiddleTier.NextstopServices.Driver.IDriverService driverService = new LordeVan.MiddleTier.NextstopServices.Driver.DriverService(db);
            LordeVan.MiddleTier.DataAccess.Models.Driver driver;
            try
            {
                // Runs the lookup as the driver itself with elevated privilege, since no signed-in
                // user exists yet.
                driver = driverService.Get(driverId, User.CreateDriverUser(driverId).ElevatePrivilege());
            }
            catch (EntityDoesNotExistException e)
            {
                Log.Debug(e.Message, e);
                // Unknown driver IDs give the generic message; the not-found detail goes only to
                // the debug log.
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }

            // Any status other than ACTIVE is refused, and this message names the driver ID.
            if (driver.status != DriverEnums.STATUS.ACTIVE)
                throw new AuthenticationException(string.Format(DRIVER_NOT_ACTIVE_FMT, driverId));

            return driver;
        }

        public DriverAuthentication CreateDriverAuthentication(int userId)
        {
            return new DriverAuthentication { DriverID = userId };
        }

        #endregion

        #region Worker

        /// <summary>
        /// Same sequence as the driver sign-in, but with no active-status check and no device
        /// details in the stored authentication data.
        /// </summary>
        public string CreateWorkerToken(int workerId, string plaintextPassword)
        {
            IHumanResourceService hrService = new HumanResourceService(db);
            HumanResource worker;
            try
            {
                worker = hrService.Get(workerId, User.CreateWorkerUser(workerId).ElevatePrivilege());
            }
            catch (EntityDoesNotExistException e)
            {
                Log.Debug(e.Message, e);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }

            string userId = workerId.ToString();
            ValidateNotLockedOut(worker, userId);
            if (!IsPasswordValidWithOptionalUpdate(User.CreateWorkerUser(workerId), plaintextPassword, worker.hashedPassword))
            {
                RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.WORKER, false);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }
            RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.WORKER, true);

            return InsertToken(userId, AuthenticationEnums.AUTHENTICATION_TYPES.WORKER, CreateWorkerAuthentication(workerId),
                AppSettingsUtility.GetValue(WORKER_TOKEN_TIMEOUT_KEY, DEFAULT_WORKER_TOKEN_TIMEOUT)).Item1;
        }

        /// <summary>
        /// Same rules as SetDriverPassword, but written through the worker procedure.
        /// </summary>
        public void SetWorkerPassword(int workerId, string newPassword, bool validatePasswordLength = true)
        {
            ValidateNewPassword(newPassword, validatePasswordLength);

            var parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@HASHED_PW", SqlDbType.VarChar, Crypto.ScryptHash(newPassword), 500),
                SqlParameterHelper.createSqlParameter("@WORKER_ID", SqlDbType.Int, workerId)
            };
            db.FetchSP(SP_SET_WORKER_HASHED_PW, parameters);
        }

        /// <summary>
        /// Unlike the driver path, a live worker token is returned without reloading the worker.
        /// </summary>
        public AuthenticatedEntity CreateAndValidateWorkerAuth(int workerId, string plaintextPassword, string token = null)
        {
            AuthenticatedEntity existing = GetLiveEntity(workerId.ToString(), token, AuthenticationEnums.AUTHENTICATION_TYPES.WORKER);
            if (existing != null) return existing;

            string newToken = CreateWorkerToken(workerId, plaintextPassword);
            return NewEntity(workerId.ToString(), AuthenticationEnums.AUTHENTICATION_TYPES.WORKER, newToken,
                CreateWorkerAuthentication(workerId), AppSettingsUtility.GetValue(WORKER_TOKEN_TIMEOUT_KEY, DEFAULT_WORKER_TOKEN_TIMEOUT));
        }

        public WorkerAuthentication CreateWorkerAuthentication(int userId)
        {
            return new WorkerAuthentication { workerId = userId };
        }

        #endregion

        #region Internet user

        /// <summary>
        /// A null userId throws before any lookup; an unknown user becomes the generic
        /// invalid-credentials error inside GetInetUser.
        /// </summary>
        public string CreateInternetUserToken(string userId, string plaintextPassword)
        {
            ValidationUtility.ValidateArgumentNonNull(userId, nameof(userId));
            InetUser inetUser = GetInetUser(userId);
            // A null account passes this check, but GetInetUser throws rather than return null
            // here.
            ValidateNotLockedOut(inetUser, userId);

            // The main password, or the additional (survey) password
            bool valid = IsPasswordValidWithOptionalUpdate(User.CreateInetUser(userId, false), plaintextPassword, inetUser.hashedPassword)
                || (inetUser.hashedAdditionalPassword != null
                    && IsPasswordValidWithOptionalUpdate(User.CreateInetUser(userId, false), plaintextPassword, inetUser.hashedAdditionalPassword));

            // valid is true when the main password matches; otherwise it is true only if an
            // additional password exists and matches. Either match can re-hash that stored value
            // if it was in clear.
            if (!valid)
            {
                RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER, false);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }
            RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER, true);

            // Unlike drivers and workers, the lifetime comes from the global profile rather than
            // app settings.
            return InsertToken(userId, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER, CreateInetAuthentication(userId, false), GetInetSessionTimeout()).Item1;
        }

        /// <summary>
        /// Nothing in this class passes true for isSuperUser.
        /// </summary>
        public InternetUserAuthentication CreateInetAuthentication(string userId, bool isSuperUser)
        {
            return new InternetUserAuthentication { UserID = userId, isSuperUser = isSuperUser };
        }

        /// <summary>
        /// A live internet-user token is returned as it is, without reloading the user or checking
        /// lock-out.
        /// </summary>
        public AuthenticatedEntity ValidateAndGenerateInetAuth(string username, string plaintextPassword, string token)
        {
            AuthenticatedEntity existing = GetLiveEntity(username, token, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER);
            if (existing != null)
            {
                return existing;
            }

            string newToken = CreateInternetUserToken(username, plaintextPassword);
            return NewEntity(username, AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER, newToken,
                CreateInetAuthentication(username, false), GetInetSessionTimeout());
        }

        /// <summary>
        /// Passes the login details to the licensing service through its proxy; a null inetUser
        /// throws, and the other arguments are passed unchecked.
        /// </summary>
        public void InsertCustomerLoginAudit(short syradexId, InetUser inetUser, string serverIp, string clientIp)
        {
            ValidationUtility.ValidateArgumentNonNull(inetUser, nameof(inetUser));

            ILicensingServiceProxy proxy = new LicensingServiceProxy();
            proxy.InsertCustomerLoginAudit(new CustomerLogin(syradexId, inetUser, serverIp, clientIp));
        }

        /// <summary>
        /// Loads the user through the permission-bypassing call, since no signed-in user exists
        /// yet; a missing user becomes the generic sign-in error.
        /// </summary>
        private InetUser GetInetUser(string userId)
        {
            try
            {
                IInetUserService inetUserService = new InetUserService(db);
                return inetUserService.GetBypassPermissionChecks(userId);
            }
            catch (EntityDoesNotExistException e)
            {
                Log.Debug(e.Message, e);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }
        }

        /// <summary>
        /// Example: a profile value of 0 or -5 gives 60 minutes, and 30 gives 30.
        /// </summary>
        private int GetInetSessionTimeout()
        {
            IProfileService profileService = new ProfileService();
            int timeout = profileService.GetGlobalProfile(true).inetSessionTimeout;
            return timeout > 0 ? timeout : DEFAULT_INET_SESSION_TIMEOUT;
        }

        #endregion

        #region XD user

        /// <summary>
        /// XD users are recorded and stored under the DISPATCHER authentication type.
        /// </summary>
        public string CreateXdUserToken(string userId, string plaintextPassword, string deviceType, string appVersion, string pushToken)
        {
            ValidationUtility.ValidateArgumentNonNull(userId, nameof(userId));
            XdUser xdUser = GetXdUser(userId);
            ValidateNotLockedOut(xdUser, userId);
            if (!IsPasswordValidWithOptionalUpdate(User.CreateXdUser(userId), plaintextPassword, xdUser.hashedPassword))
            {
                RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER, false);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }
            RecordLoginAttempt(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER, true);

            // Passing the loaded user avoids a second lookup inside CreateXdAuthentication.
            XdUserAuthentication auth = CreateXdAuthentication(userId, xdUser);
            auth.deviceType = deviceType;
            auth.appVersion = appVersion;
            auth.pushToken = pushToken;

            return InsertToken(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER, auth, GetXdUserTimeout()).Item1;
        }

        /// <summary>
        /// Unpacks the request into the five-argument overload; a null request throws first.
        /// </summary>
        public string CreateXdUserToken(XdUserAuthenticationRequest authRequest)
        {
            ValidationUtility.ValidateArgumentNonNull(authRequest, nameof(authRequest));
            return CreateXdUserToken(authRequest.userID, authRequest.password, authRequest.deviceType, authRequest.appVersion, authRequest.pushToken);
        }

        /// <summary>
        /// A new token is created without device details, and NewEntity's authentication data comes
        /// from CreateXdAuthentication(userId), which loads the XD user again.
        /// </summary>
        public AuthenticatedEntity CreateAndValidateXdUserAuth(string userId, string plaintextPassword, string token = null)
        {
            AuthenticatedEntity existing = GetLiveEntity(userId, token, AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER);
            if (existing != null)
            {
                return existing;
            }

            string newToken = CreateXdUserToken(userId, plaintextPassword, null, null, null);
            return NewEntity(userId, AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER, newToken, CreateXdAuthentication(userId), GetXdUserTimeout());
        }

        /// <summary>
        /// Loads the user when none is given. A null permissions map becomes an empty dictionary,
        /// and isSuperUser is always false here.
        /// </summary>
        public XdUserAuthentication CreateXdAuthentication(string userId, XdUser perms = null)
        {
            perms = perms ?? GetXdUser(userId);
            return new XdUserAuthentication
            {
                userID = userId,
                permissions = perms.permissions ?? new Dictionary<string, bool>(),
                isSuperUser = false
            };
        }

        /// <summary>
        /// The lookup runs as the XD user itself with elevated privilege; a missing user becomes
        /// the generic sign-in error.
        /// </summary>
        private XdUser GetXdUser(string userId)
        {
            try
            {
                IXdUserService xdService = new XdUserService();
                return xdService.Get(userId, User.CreateXdUser(userId).ElevatePrivilege(), false);
            }
            catch (EntityDoesNotExistException e)
            {
                Log.Debug(e.Message, e);
                throw new AuthenticationException(INVALID_CREDENTIALS);
            }
        }

        #endregion

        #region Tokens and passwords

        /// <summary>
        /// Takes the stored token hash, not the plain token. It returns 1 when the procedure
        /// reports at least one deleted row and 0 otherwise. An empty user ID or hash returns 0
        /// with no database call.
        /// </summary>
        public int LogoutToken(string userid, string tokenHash)
        {
            if (string.IsNullOrEmpty(userid) || string.IsNullOrEmpty(tokenHash)) return 0;

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            var parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userid, 50),
                SqlParameterHelper.createSqlParameter("@TokenHash", SqlDbType.VarChar, tokenHash, 200),
                rowCount
            };
            db.FetchSP(SP_DELETE_TOKEN, parameters);

            // A null or DBNull output counts as 0 rows; for example, 3 reported rows still yield 1
            // below.
            int rows = rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
            return rows > 0 ? 1 : 0;
        }

        /// <summary>
        /// Looks the token up through UserUtilities. The user ID is compared ignoring case, and the
        /// expiry is compared with the current UTC time. The authentication type is not checked
        /// here; GetLiveEntity does that.
        /// </summary>
        public bool IsAlive(string userId, string token)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token)) return false;

            AuthenticatedEntity entity = UserUtilities.GetAuthenticatedEntityByToken(token);
            return entity != null
                && string.Equals(entity.UserID, userId, StringComparison.OrdinalIgnoreCase)
                && entity.ExpirationTime > DateTime.UtcNow;
        }

        /// <summary>
        /// Checks a password against its stored scrypt hash. A password still stored in clear (from before hashing)
        /// is accepted when equal, and then, when asked, stored hashed.
        /// </summary>
        public bool IsPasswordValidWithOptionalUpdate(User user, string plaintextPassword, string hashedPassword, bool performUpdate = true)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // A null user throws; an empty password or empty stored value returns false. A
            // scrypt-encoded value is checked with ScryptCheck, while any other value must equal
            // the typed password exactly, case included.
            if (string.IsNullOrEmpty(plaintextPassword) || string.IsNullOrEmpty(hashedPassword)) return false;

            // Hashed passwords are in the scrypt encoding ("$s2$N$r$p$salt$key"): never compared as text
            if (hashedPassword.StartsWith(SCRYPT_HASH_PREFIX, StringComparison.Ordinal))
                return Crypto.ScryptCheck(plaintextPassword, hashedPassword);

            // A password stored before hashing was introduced
            if (!string.Equals(plaintextPassword, hashedPassword, StringComparison.Ordinal)) return false;

            // Re-hashing runs only after a clear-text match; if the store throws, the exception
            // leaves this method and the sign-in fails.
            if (performUpdate) StoreHashedPassword(user, plaintextPassword, hashedPassword);

            return true;
        }

        /// <summary>
        /// Chooses where the new scrypt hash goes from the user's type; storedPassword is the old
        /// clear value and decides which internet-user password is replaced.
        /// </summary>
        private void StoreHashedPassword(User user, string plaintextPassword, string storedPassword)
        {
            switch (user.GetUserType())
            {
                case User.UserType.Driver:
                    // false skips the length rule, so a short legacy password still gets hashed.
                    SetDriverPassword(user.GetDriverUserID(), plaintextPassword, false);
                    break;
                case User.UserType.Worker:
                    SetWorkerPassword(user.GetWorkerUserID(), plaintextPassword, false);
                    break;
                case User.UserType.Inet:
                    string inetUserId = user.GetInetUserID();
                    InetUser inetUser = GetInetUser(inetUserId);
                    // The additional password is replaced only when the stored value matches it
                    // and not the main password. For example, with the main password already
                    // hashed and the additional one in clear, a match on the additional one lands
                    // here; if both hold the same clear value, the main one is updated instead.
                    if (string.Equals(inetUser.hashedAdditionalPassword, storedPassword, StringComparison.Ordinal)
                        && !string.Equals(inetUser.hashedPassword, storedPassword, StringComparison.Ordinal))
                    {
                        db.FetchSP(SP_SET_INET_USER_HASHED_ADDITIONAL_PW, new List<SqlParameter>
                        {
                            SqlParameterHelper.createSqlParameter("@HASHED_PW", SqlDbType.VarChar, Crypto.ScryptHash(plaintextPassword), 200),
                            SqlParameterHelper.createSqlParameter("@USER_ID", SqlDbType.VarChar, inetUserId, 50)
                        });
                    }
                    else
                    {
                        new InetUserService(db).SetPassword(inetUserId, plaintextPassword);
                    }
                    break;
                case User.UserType.Dispatcher:
                    db.FetchSP(SP_SET_XD_USER_HASHED_PW, new List<SqlParameter>
                    {
                        SqlParameterHelper.createSqlParameter("@HASHED_PW", SqlDbType.VarChar, Crypto.ScryptHash(plaintextPassword), 200),
                        SqlParameterHelper.createSqlParameter("@USER_ID", SqlDbType.VarChar, user.GetXdUserID(), 50)
                    });
                    break;
                default:
                    // For any other user type nothing is stored, the password stays in clear and
                    // the check still returns true.
                    Log.Warn($"No password store for user type {user.GetUserType()}; password of {user.GetIdAsString()} left as is");
                    break;
            }
        }

        /// <summary>
        /// Null or empty always fails; the length rule applies only when asked.
        /// </summary>
        private static void ValidateNewPassword(string newPassword, bool validatePasswordLength)
        {
            if (string.IsNullOrEmpty(newPassword))
                throw new DataValidationException(PASSWORD_REQUIRED);

            if (validatePasswordLength && newPassword.Length < MIN_PASSWORD_LENGTH)
                throw new DataValidationException(string.Format(PASSWORD_TOO_SHORT_FMT, MIN_PASSWORD_LENGTH));
        }

        /// <summary>
        /// A null account passes; isLockedOut is given the local current time.
        /// </summary>
        private static void ValidateNotLockedOut(UserBase account, string userId)
        {
            if (account != null && account.isLockedOut(DateTime.Now))
                throw new AuthenticationException(string.Format(USER_LOCKED_OUT_FMT, userId));
        }

        /// <summary>
        /// The user type is stored as the enum's byte value, one row per attempt, success or
        /// failure.
        /// </summary>
        private void RecordLoginAttempt(string userId, AuthenticationEnums.AUTHENTICATION_TYPES userType, bool succeeded)
        {
            var parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50),
                SqlParameterHelper.createSqlParameter("@UserType", SqlDbType.TinyInt, (byte)userType),
                SqlParameterHelper.createSqlParameter("@Succeeded", SqlDbType.Bit, succeeded)
            };
            db.FetchSP(SP_RECORD_LOGIN_ATTEMPT, parameters);
        }

        /// <summary>
        /// Creates a token for the user and stores its hash; returns the token and its expiration time (UTC).
        /// </summary>
        private Tuple<string, DateTime> InsertToken(string userId, AuthenticationEnums.AUTHENTICATION_TYPES userType, IUserAuthentication authentication, int lifespanMinutes)
        {
            // Example: a 480-minute lifespan starting at 09:00 UTC gives an expiry of 17:00 UTC,
            // returned with the plain token.
            string token = Crypto.createToken();
            DateTime expiration = DateTime.UtcNow.AddMinutes(lifespanMinutes);

            SqlParameter pkid = SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, ParameterDirection.Output);
            // Only the token's hash is sent; the authentication object is serialized to JSON with
            // Newtonsoft.Json.
            var parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@TokenHash", SqlDbType.VarChar, Crypto.createTokenHash(token), 200),
                SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50),
                SqlParameterHelper.createSqlParameter("@UserType", SqlDbType.TinyInt, (byte)userType),
                SqlParameterHelper.createSqlParameter("@LoginTime", SqlDbType.DateTime, DateTime.UtcNow),
                SqlParameterHelper.createSqlParameter("@ExpirationTime", SqlDbType.DateTime, expiration),
                SqlParameterHelper.createSqlParameter("@AuthenticationData", SqlDbType.VarChar, JsonConvert.SerializeObject(authentication), -1),
                pkid
            };
            db.FetchSP(SP_INSERT_TOKEN, parameters);

            return new Tuple<string, DateTime>(token, expiration);
        }

        /// <summary>
        /// Returns null when no token is given, when IsAlive rejects it, or when the stored entity
        /// is for another authentication type; the token is looked up twice along the way.
        /// </summary>
        private AuthenticatedEntity GetLiveEntity(string userId, string token, AuthenticationEnums.AUTHENTICATION_TYPES userType)
        {
            if (string.IsNullOrEmpty(token) || !IsAlive(userId, token)) return null;

            AuthenticatedEntity entity = UserUtilities.GetAuthenticatedEntityByToken(token);
            return entity != null && entity.UserType == userType ? entity : null;
        }

        private static AuthenticatedEntity NewEntity(string userId, AuthenticationEnums.AUTHENTICATION_TYPES userType, string token, object authenticatedUser, int lifespanMinutes)
        {
            // One timestamp serves both fields, so the expiry is exactly lifespanMinutes after
            // LoginTime.
            DateTime now = DateTime.UtcNow;
            return new AuthenticatedEntity
            {
                UserID = userId,
                UserType = userType,
                TokenHash = token, // the new token itself, for the caller to hand out
                AuthenticatedUser = authenticatedUser,
                LoginTime = now,
                ExpirationTime = now.AddMinutes(lifespanMinutes)
            };
        }

        #endregion
    }
}
