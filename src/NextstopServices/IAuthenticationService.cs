using System;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IAuthenticationService
    {
        /// <summary>
        /// This method hashes the new password and updates the hashed password in the database.
        /// </summary>
        /// <param name="driverID">The driver identifier.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="validatePasswordLength">flag indicating whether or not the password length should be validated</param>
        void SetDriverPassword(int driverID, string newPassword, bool validatePasswordLength = true);

        /// <summary>
        /// Creates the driver token.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="appVersion">The application version.</param>
        /// <param name="pushToken">This is the unique token tied to the specific device and can be used for sending data to the mobile app</param>
        /// <returns>The token that can be used for subsequent calls of the NextStop REST service.</returns>
        string CreateDriverToken(int driverId, string plaintextPassword, string deviceType, string appVersion, string pushToken);

        /// <summary>
        /// Creates and validates driver auth.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="appVersion">The application version.</param>
        /// <param name="pushToken">This is the unique token tied to the specific device and can be used for sending data to the mobile app</param>
        /// <param name="token">The token.</param>
        /// <returns>An authenticated entity that might contain a token.</returns>
        AuthenticatedEntity CreateAndValidateDriverAuth(int driverId, string plaintextPassword, string deviceType, string appVersion, string pushToken, string token = null);

        /// <summary>
        /// Validates the driver authentication.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <returns>Returns the driver if authenticated; otherwise exception will be raised.</returns>
        DataAccess.Models.Driver ValidateDriverAuth(int driverId);

        #region Worker Auth

        /// <summary>
        /// Creates the worker token.
        /// </summary>
        /// <param name="workerId">The worker identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <returns>The token that can be used for subsequent calls of the NextStop REST service.</returns>
        string CreateWorkerToken(int workerId, string plaintextPassword);

        /// <summary>
        /// This method hashes the new password and updates the hashed password in the database.
        /// </summary>
        /// <param name="workerId">The worker identifier.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="validatePasswordLength">flag indicating whether or not the password length should be validated</param>
        void SetWorkerPassword(int workerId, string newPassword, bool validatePasswordLength = true);

        /// <summary>
        /// Creates and validates worker auth.
        /// </summary>
        /// <param name="workerId">The worker identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="token">The token.</param>
        /// <returns>An authenticated entity that might contain a token.</returns>
        AuthenticatedEntity CreateAndValidateWorkerAuth(int workerId, string plaintextPassword, string token = null);
        #endregion Worker Auth

        #region Inet Auth
        /// <summary>
        /// Creates the inet user token.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <returns>The token that can be used for subsequent calls of the InternetService REST service.</returns>
        string CreateInternetUserToken(string userId, string plaintextPassword);
        #endregion Inet Auth

        #region XD Auth methods

        /// <summary>
        /// Creates the xd user token.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="appVersion">The application version.</param>
        /// <param name="pushToken">The push token.</param>
        /// <returns>The token that can be used for subsequent calls of the XtraData REST service.</returns>
        string CreateXdUserToken(string userId, string plaintextPassword, string deviceType, string appVersion, string pushToken);

        /// <summary>
        /// Creates the xd user token.
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <returns>The XD User token</returns>
        string CreateXdUserToken(XdUserAuthenticationRequest authRequest);

        /// <summary>
        /// Creates and validates xd user auth.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="token">The token.</param>
        /// <returns>An authenticated entity that might contain a token.</returns>
        AuthenticatedEntity CreateAndValidateXdUserAuth(string userId, string plaintextPassword, string token = null);
        #endregion XD Auth methods

        #region Create Entity Auth objects

        /// <summary>
        /// Creates the xd authentication.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="perms">The permissions.</param>
        /// <returns>Creates an XdUserAuthentication from the values passed into the method as well as the values contained in the database.</returns>
        XdUserAuthentication CreateXdAuthentication(string userId, XdUser perms = null);

        /// <summary>
        /// Creates the worker authentication.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns>Creates an WorkerAuthentication from the values passed into the method as well as the values contained in the database.</returns>
        WorkerAuthentication CreateWorkerAuthentication(int userId);

        /// <summary>
        /// Creates the inet authentication.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="isSuperUser">The value to determine if the user identifier is a super user.</param>
        /// <returns>Creates an InternetUserAuthentication from the values passed into the method as well as the values contained in the database.</returns>
        InternetUserAuthentication CreateInetAuthentication(string userId, bool isSuperUser);

        /// <summary>
        /// Creates the driver authentication.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns>Creates an DriverAuthentication from the values passed into the method as well as the values contained in the database.</returns>
        DriverAuthentication CreateDriverAuthentication(int userId);
        #endregion Create Entity Auth objects

        /// <summary>
        /// This method validates a token and then logs out by removing the token from the appropriate table in the database.
        /// </summary>
        /// <param name="userid">The user identifier.</param>
        /// <param name="tokenHash">The full token hash (no substr applied)</param>
        /// <returns>
        /// 1 - token successfully removed
        /// 0 - no token removed (not valid)
        /// </returns>
        int LogoutToken(string userid, string tokenHash);

        /// <summary>
        /// Determines whether [is password valid optional update] [the specified user].
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="hashedPassword">The hashed password.</param>
        /// <param name="performUpdate">if set to <c>true</c> [perform update].</param>
        /// <returns>
        ///   <c>true</c> if [is password valid optional update] [the specified user]; otherwise, <c>false</c>.
        /// </returns>
        bool IsPasswordValidWithOptionalUpdate(User user, string plaintextPassword, string hashedPassword, bool performUpdate = true);

        /// <summary>
        /// Validates the and generate inet authentication.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="plaintextPassword">The plaintext password.</param>
        /// <param name="token">The token.</param>
        /// <returns>The internet User authentication.</returns>
        AuthenticatedEntity ValidateAndGenerateInetAuth(string username, string plaintextPassword, string token);

        /// <summary>
        /// Determines whether the specified user is authenticated.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="token">The token.</param>
        /// <returns>A flag indicating the token is valid for the specified user ID.</returns>
        bool IsAlive(string userId, string token);

        /// <summary>
        /// Inserts the customer login audit.
        /// </summary>
        /// <param name="syradexId">The SYRADEX identifier.</param>
        /// <param name="inetUser">The inet user information used to create the Audit record.</param>
        /// <param name="serverIp">The server ip.</param>
        /// <param name="clientIp">The client ip.</param>
        void InsertCustomerLoginAudit(short syradexId, InetUser inetUser, string serverIp, string clientIp);
    }
}
