using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
	/// <summary>
	/// Business layer class designed for logic related to user password resets
	/// </summary>
	public class UserService : IUserService
	{
		// PRIVATE SP NAMES
		private const string SP_GENERATE_PW_RESET_TOKEN = "spWS_GeneratePasswordResetToken";
		private const string SP_GET_USERNAME_AND_TYPE_FROM_PW_RESET_TOKEN = "spWS_GetUsernameFromPasswordResetToken";
		private const string SP_DELETE_PW_RESET_TOKEN = "spWS_DeletePasswordResetToken";

		public const string DUPLICATE_REQUEST_ERROR = "Duplicate requests are not permitted for 20 minutes.";
		public const string PASSWORD_CHANGE_NOT_ALLOWED = "Your account does not have the proper permissions to change the password";
		public const string INVALID_PW_RESET_DATA = "Invalid Token '{0}'";
		private const string USER_TYPE_NOT_DEFINED = "User type not defined. Request another password reset token. If this repeats, contact support.";
		private const string MUTLIPLE_USERS_FOUND = "Multiple users found with the same email address.";

		/// <summary>
		/// {0} is the user ID, {1} the site base URL, {2} the token and {3} a line break. The path
		/// follows {1} directly, so the base URL must end with a slash.
		/// </summary>
		private const string PASSWORD_RESET_EMAIL_BODY = "To reset the password for {0}, click the link below. "
						+ "If you did not request to reset your password, please contact our customer service line. {3} "
						+ "{1}rapidship/#/reset;userId={0};token={2}";
		private const string RECOVERY_BOT_NAME = "Password Recovery Bot";
		private const string RECOVERY_EMAIL_SUBJECT = "Password Recovery";

		public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No {0} user found for ID '{1}'";
		// PRIVATE MEMBERS

		// See Comment inside of Enums.UserType for why we are not using UserType.Dispatcher here.
		public const string XD_USERS_CANNOT_USE_THIS_FEATURE = "Dispatcher users currently do not have the option to reset their passwords";

		private IdbUtility db;
		private static ILog log = LogManager.GetLogger(typeof(UserService));

		public UserService()
		{
			this.db = new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
		}

		public void SendPasswordResetEmail(string emailAddress, string ipAddress, User.UserType userType)
		{
			var messageService = new MessageService();
			var profileService = new ProfileService();
			// The searches below run as this elevated internal user, not as the person requesting
			// the reset.
			var user = LordeVan.MiddleTier.DataAccess.Models.User.CreateXdUser("SendPasswordResetEmail", false).ElevatePrivilege();
			var globalProfile = profileService.GetGlobalProfile(true);
			// This stays empty when no account matches, and that picks the branch after the
			// switch.
			var userId = string.Empty;

			switch (userType)
			{
				case User.UserType.Dispatcher:
					throw new NotImplementedException(XD_USERS_CANNOT_USE_THIS_FEATURE);
				case User.UserType.Driver:
					var driverService = new DriverService();
					var getDriver = driverService.Get(
												user,
												searchColumn: LordeVan.MiddleTier.Enums.DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.SECONDARY_EMAIL,
												searchCriteria: emailAddress);

					// The search result is filtered again to exact, case-insensitive matches. Only
					// those count toward the single-account rule below.
					var driver = getDriver.drivers.FindAll(x => x.secondaryEmail.Equals(emailAddress, StringComparison.InvariantCultureIgnoreCase));

					// More than one match throws rather than picking one, because the reset link
					// carries a single user ID.
					if (driver.Count > 1)
						throw new DataValidationException(MUTLIPLE_USERS_FOUND);

					if (driver.Count == 1)
					{
						var appropriateDriver = driver[0];
						var driverUser = LordeVan.MiddleTier.DataAccess.Models.User.CreateDriverUser(appropriateDriver.id);
						// The permission check runs before userId is set. When it throws, no token
						// is recorded and no email is sent.
						UserAccessChecks.UserCanChangePassword(driverUser, PASSWORD_CHANGE_NOT_ALLOWED);
						userId = appropriateDriver.id.ToString();
					}
					break;
				case User.UserType.Inet:
					var inetUserService = new InetUserService();
					var getInetUsers = inetUserService.SearchInetUsers(user, searchColumn: LordeVan.MiddleTier.Enums.InetUserEnums.INET_USER_SEARCH_COLUMN.EMAIL, searchText: emailAddress);
					var inetUser = getInetUsers.inetUsers.FindAll(x => x.email.Equals(emailAddress, StringComparison.InvariantCultureIgnoreCase));
					if(inetUser.Count > 1)
						throw new DataValidationException(MUTLIPLE_USERS_FOUND);

					if(inetUser.Count == 1)
					{
						var appropriateInetUser = inetUser[0];
						var inetUserNextstop = LordeVan.MiddleTier.DataAccess.Models.User.CreateInetUser(appropriateInetUser.id);
						UserAccessChecks.UserCanChangePassword(inetUserNextstop, PASSWORD_CHANGE_NOT_ALLOWED);
						userId = appropriateInetUser.id;
					}
					break;
				case User.UserType.Worker:
					var humanResourceService = new HumanResourceService();
					var getHumanResources = humanResourceService.Get(user, searchColumn: LordeVan.MiddleTier.Enums.HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.EMAIL1, searchText: emailAddress);
					var workers = getHumanResources.humanResources.FindAll(x => x.address.email.Equals(emailAddress, StringComparison.InvariantCultureIgnoreCase));
					var secondaryWorkers = humanResourceService.Get(user, searchColumn: LordeVan.MiddleTier.Enums.HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.EMAIL2, searchText: emailAddress);

					// A worker can match on either email column. Grouping by id keeps one entry
					// per worker, so one person with the address in both columns counts once and
					// does not trigger MUTLIPLE_USERS_FOUND.
					var unionWorkers = workers.Union(secondaryWorkers.humanResources.FindAll(x => x.email2.Equals(emailAddress, StringComparison.InvariantCultureIgnoreCase))).GroupBy(x => x.id).Select(g => g.First()).ToList();
					if (unionWorkers.Count > 1)
						throw new DataValidationException(MUTLIPLE_USERS_FOUND);

					if (unionWorkers.Count == 1)
					{
						var worker = unionWorkers[0];
						var workeruser = LordeVan.MiddleTier.DataAccess.Models.User.CreateWorkerUser(worker.id);
						UserAccessChecks.UserCanChangePassword(workeruser, PASSWORD_CHANGE_NOT_ALLOWED);
						userId = worker.id.ToString();
					}
					break;
			}
			// Note: Per design doc "When user requests a password reset, you will always return 200, 
			// How you handle the actual reset in case there is no match does not really matter because the desire would 
			// be for the hacker to not know whether your email address was valid or not."
			// Thus, if we cannot find a user then we should not throw an excepton back and instead send back a success

			if (string.IsNullOrEmpty(userId))
			{
				// No account matched, so the request is still recorded, with token "0" and the
				// email address in the user ID slot. Unknown addresses go through the same
				// duplicate check, and no email is sent.
				ValidateRequestAndInsertToken(ipAddress, "0", emailAddress, userType);
			}
			else
			{
				// Generate the token and create the db entry.
				var token = Crypto.createToken();

				// Prepare the email body.
				var emailBody = string.Format(PASSWORD_RESET_EMAIL_BODY, userId, globalProfile.webSitesBaseUrl, token, Environment.NewLine);

				// The token is recorded before the email is queued, so a duplicate request throws
				// here and no second email goes out.
				ValidateRequestAndInsertToken(ipAddress, token, userId, userType);
				messageService.createOutgoingEmail(RECOVERY_BOT_NAME, emailAddress, RECOVERY_EMAIL_SUBJECT, emailBody, "", globalProfile.dispatchEmail);
			}
		}

		public void ForgotPasswordReset(string passwordResetToken, string newPassword)
		{
			// Only the token is checked here. newPassword is passed on without validation.
			LordeVan.MiddleTier.Utilities.ValidationUtility.ValidateStringNonNullNonEmpty(passwordResetToken, "passwordResetToken");

			AuthenticationService authService = new AuthenticationService();

			// USE SP TO DELETE THE PW RESET TOKEN HERE BELOW

			// First, we need to find the token that we sent to the user in the forgot password request
			var args = new List<SqlParameter> {
				SqlParameterHelper.createSqlParameter("@Token", SqlDbType.VarChar, passwordResetToken, 200),
			};

			// Load in the whole row by selecting by passwordResetToken
			DataTable table = db.FetchSP(SP_GET_USERNAME_AND_TYPE_FROM_PW_RESET_TOKEN, args).GetFirstTable();
			LordeVan.MiddleTier.DataAccess.Models.User user;

			// Check if more than 0 rows are found
			if (table.Rows.Count > 0)
			{
				DataRow row = table.Rows[0];
				string userId = row.GetFromDB("Username");
				// A stored number with no matching UserType comes back null and is reported as a
				// validation error.
				var userType = LordeVan.Utilities.General.EnumUtility.GetByIndex<LordeVan.MiddleTier.DataAccess.Models.User.UserType>(row.GetFromDB<int>("UserType"));
				if (userType == null)
					throw new DataValidationException(USER_TYPE_NOT_DEFINED);
				// Make sure on your behalf there is an username returned
				if (!string.IsNullOrEmpty(userId))
				{
					switch (userType.Value)
					{
						case User.UserType.Dispatcher:
							throw new NotImplementedException(XD_USERS_CANNOT_USE_THIS_FEATURE);
						case User.UserType.Driver:
							// Driver and worker IDs were stored as the text of an int, so they are
							// parsed back. Inet IDs are strings and are used as stored.
							var driverId = Int32.Parse(userId);
							user = LordeVan.MiddleTier.DataAccess.Models.User.CreateDriverUser(driverId);
							UserAccessChecks.UserCanChangePassword(user, PASSWORD_CHANGE_NOT_ALLOWED);
							authService.SetDriverPassword(driverId, newPassword, false);
							break;
						case User.UserType.Inet:
							user = LordeVan.MiddleTier.DataAccess.Models.User.CreateInetUser(userId);
							UserAccessChecks.UserCanChangePassword(user, PASSWORD_CHANGE_NOT_ALLOWED);
							var inetUserService = new InetUserService();
							inetUserService.SetPassword(userId, newPassword);
							break;
						case User.UserType.Worker:
							var workerId = Int32.Parse(userId);
							user = LordeVan.MiddleTier.DataAccess.Models.User.CreateWorkerUser(workerId);
							UserAccessChecks.UserCanChangePassword(user, PASSWORD_CHANGE_NOT_ALLOWED);
							authService.SetWorkerPassword(workerId, newPassword, true);
							break;
					}

					var args2 = new List<SqlParameter> {
						SqlParameterHelper.createSqlParameter("@Token", SqlDbType.VarChar, passwordResetToken, 200),
					};

					// The token is deleted only after the password call returns. If that call
					// throws, the token stays and can be used again.
					db.FetchSP(SP_DELETE_PW_RESET_TOKEN, args2);
				}
			}
			else
			{
				// No row means the token was never issued or was already deleted by an earlier
				// reset.
				throw new EntityDoesNotExistException(string.Format(INVALID_PW_RESET_DATA, passwordResetToken));
			}

		}



		/// <summary>
		/// Records a reset request and throws DataValidationException when the procedure reports a
		/// duplicate. Anonymous requests are neither recorded nor checked.
		/// </summary>
		private void ValidateRequestAndInsertToken(string ipAddress, string resetToken, string userid, User.UserType userType)
		{
			// We only need to track requests on the front end web html pages, not the backend.
			// The front end requests use the anonymous user type.
			if (userType == User.UserType.Anonymous)
				return;

			// Careful. I think it is possible to remove UserType.Dispatcher from the switch statement and
			// tell people that this only works for .html pages (Driver, Inet(wso), and Worker), but
			// I'm not 100% sure that it will work. If this comment is not here and people complain in the
			// future then we should try that. It's possible older .htm pages (like portal) might be able to 
			// send in pw reset requests but html back end pages (Driver, Inet, Worker) can too. The choice
			// is Dispatcher; if we can do without it that would be great!
			if (userType == User.UserType.Dispatcher)
				throw new NotImplementedException(XD_USERS_CANNOT_USE_THIS_FEATURE);

			var args = new List<SqlParameter> {
				SqlParameterHelper.createSqlParameter("@ipAddress", SqlDbType.VarChar, ipAddress, 20),
				SqlParameterHelper.createSqlParameter("@Token", SqlDbType.VarChar, resetToken, 200),
				SqlParameterHelper.createSqlParameter("@UserId", SqlDbType.VarChar, userid, 200),
				SqlParameterHelper.createSqlParameter("@UserType",SqlDbType.Int, (int)userType, 200)
			};
			var outputArg = SqlParameterHelper.createSqlParameter("@RequestIsDuplicate", SqlDbType.Bit, ParameterDirection.Output);
			args.Add(outputArg);
			db.FetchSP(SP_GENERATE_PW_RESET_TOKEN, args);
			// The cast assumes the procedure always sets this output. A DBNull value would fail
			// the cast.
			var requestIsDuplicate = (bool)outputArg.Value;

			if(requestIsDuplicate)
				throw new DataValidationException(DUPLICATE_REQUEST_ERROR);
		}

	}
}
