/*
 * Reports whether an email address is already registered for a given user category by calling a
 * stored procedure. The DISPATCHER type is rejected first, a null address returns false without a
 * database call, and INTERNET_USER is sent as "InternetUser" while other types are sent under
 * their enum names. The answer is true when the first result table has at least one row.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices.Messaging;
using LordeVan.MiddleTier.NextstopServices.XDVesselRouteService;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Supports authorization-related lookups such as checking for existing account email addresses.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        /// <summary>
        /// Always built from the configured connection string when the service is constructed; no
        /// constructor accepts another database utility.
        /// </summary>
        private IdbUtility db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());

        public static readonly string SP_CHECK_FOR_EXISTING_EMAIL_ADDRESS = "spWS_CheckForExistingEmailAddress";

        public static readonly string XD_USER_NO_EMAIL_ERROR = "Invalid type: XD Users do not have associated email addresses";

        
        public bool CheckForExistingEmailAddress(string emailAddress, AuthenticationEnums.AUTHENTICATION_TYPES type)
        {
            // This check runs before the null test, so a null address with the DISPATCHER type
            // still throws.
            if (type == AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER)
                throw new DataValidationException(XD_USER_NO_EMAIL_ERROR);

            // For example INTERNET_USER becomes "InternetUser", while any other type is sent as
            // type.ToString().
            var userType = type == AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER ? "InternetUser" : type.ToString();
            var existingEmailAddress = false;

            if (emailAddress == null)
                return existingEmailAddress;

            var parameters = new List<SqlParameter>
			{
				SqlParameterHelper.createSqlParameter("EmailAddress", SqlDbType.VarChar, emailAddress, 200),
				SqlParameterHelper.createSqlParameter("UserType", SqlDbType.VarChar, userType, 20)
			};

            using (var resultSet = db.FetchSP(SP_CHECK_FOR_EXISTING_EMAIL_ADDRESS, parameters))
            {
                // Both the table count and the row count are tested, so an empty result set gives
                // false rather than an exception.
                if (resultSet.Tables.Count > 0 && resultSet.Tables[0].Rows.Count > 0)
                    existingEmailAddress = true;
            }
            return existingEmailAddress;
        }
    }
}
