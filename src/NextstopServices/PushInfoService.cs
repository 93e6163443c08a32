/*
 * Stores and reads a user's web push subscriptions (endpoint URL plus the p256dh and auth keys)
 * through two stored procedures. Both public methods validate the user and run an access check
 * before touching the database. GetPushInfo maps each row of the first result table into a
 * PushInfo via FromDbRow. UpsertPushInfo builds its parameters with GetParameters and sends them
 * to the upsert procedure. All database work goes through the IdbUtility held in db.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class PushInfoService : IPushInfoService
    {
        private IdbUtility db;

        private const string SP_GET_PUSHINFO = "spWS_RetrievePushInfo";
        private const string SP_UPSERT_PUSHINFO = "spWS_UpsertPushInfo";

        /// <summary>
        /// Builds a dbUtility from the configured connection string and delegates to the injecting
        /// constructor.
        /// </summary>
        public PushInfoService() :
            this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { }

        /// <summary>
        /// Takes the database helper from the caller, so a substitute IdbUtility can be supplied.
        /// </summary>
        public PushInfoService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Looks up subscriptions by user id and user type and returns an empty PushInfos when no
        /// data set or table comes back.
        /// </summary>
        public PushInfos GetPushInfo(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadPushInfo(user);

            PushInfos pushInfos = new PushInfos();

            List<SqlParameter> parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString()),
                SqlParameterHelper.createSqlParameter("@UserTypeId", SqlDbType.Int, user.GetUserType())
            };

            using (DataSet data = db.FetchSP(SP_GET_PUSHINFO, parameters))
            {
                // The null-conditional covers FetchSP returning null, leaving table null so the
                // loop is skipped.
                DataTable table = data?.GetFirstTable();

                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        pushInfos.Add(FromDbRow(row));
                    }
                }
            }

            return pushInfos;
        }

        public void UpsertPushInfo(User user, PushInfo pushInfo)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanUpdatePushInfo(user);
            // The user is validated and access-checked before pushInfo is examined.
            ValidationUtility.ValidateArgumentNonNull(pushInfo, "pushInfo");

            // For an inet user whose id is guestuser9999, the method returns without writing
            // anything.
            if (user.IsInetUser && user.GetIdAsString() == "guestuser9999")
                return;

            List<SqlParameter> parameters = GetParameters(user, pushInfo);
            db.FetchSP(SP_UPSERT_PUSHINFO, parameters);
        }

        private PushInfo FromDbRow(DataRow row)
        {
            PushInfo pushInfo = new PushInfo();

            // 0 is passed as the fallback for PKID.
            pushInfo.id = row.GetFromDB<int>("PKID", 0);
            pushInfo.endpoint = row.GetFromDB("Endpoint");
            pushInfo.p256dh = row.GetFromDB("p256dh");
            pushInfo.auth = row.GetFromDB("Auth");

            pushInfo.createdBy = row.GetFromDB("CreatedBy");
            pushInfo.createdWhen = row.GetFromDB<System.DateTime>("CreatedWhen");
            pushInfo.updatedBy = row.GetFromDB("UpdatedBy");
            pushInfo.updatedWhen = row.GetFromDB<System.DateTime>("UpdatedWhen");
            return pushInfo;
        }

        private List<SqlParameter> GetParameters(User user, PushInfo pushInfo)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            // Each string parameter carries an explicit size (50, 500, 150, 50, 50) alongside its
            // value.
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserTypeID", SqlDbType.Int, user.GetUserType()));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Endpoint", SqlDbType.VarChar, pushInfo.endpoint, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@p256dh", SqlDbType.VarChar, pushInfo.p256dh, 150));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Auth", SqlDbType.VarChar, pushInfo.auth, 50));
            // The requestor value comes from the user rather than from pushInfo.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        private static readonly ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
