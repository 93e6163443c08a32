/*
 * Saves, loads and deletes per-user grid layout JSON keyed by the user's ID string, user type and
 * a page ID, and lists web pages, all through stored procedures on an IdbUtility. Get, upsert and
 * delete build the same three key parameters from the User, so a layout saved for a user and page
 * is found and removed by the same key. Each public method first requires a non-null user;
 * GetAllWebPages uses the user for nothing else.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using System.Data;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Models.GridLayouts;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomizationService : ICustomizationService
    {
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;
        static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(CustomizationService));

        private const string SP_GET_CUSTOMGRIDLAYOUT_BY_ID = "spWS_RetrieveGridLayout";
        private const string SP_UPSERT_CUSTOMGRIDLAYOUT = "spWS_UpsertGridLayout";
        private const string SP_DELETE_CUSTOMGRIDLAYOUT = "spWS_DeleteGridLayout";
        private const string SP_GET_ALL_WEBPAGES = "spWS_RetrieveWebPages";

        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No custom grid layout with user id '{0}', user type id '{1}', and page id '{2}' was found";

        /// <summary>
        /// Chains to the injectable constructor with a dbUtility built from the configured
        /// connection string.
        /// </summary>
        public CustomizationService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public CustomizationService(LordeVan.Utilities.General.Interfaces.IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns GridJson from the first row, or null when the DataSet is null or has no first
        /// row.
        /// </summary>
        public string GetCustomGridLayoutById(User user, CustomGridLayoutEnums.PAGE_ID pageId)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            string gridLayoutJson = null;

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The user ID is sent as a string of at most 50 characters, together with the user
            // type, as part of the lookup key.
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserTypeID", SqlDbType.Int, user.GetUserType()));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageID", SqlDbType.Int, pageId));

            using (DataSet ds = db.FetchSP(SP_GET_CUSTOMGRIDLAYOUT_BY_ID, parameters))
            {
                DataRow row = ds?.GetFirstRow();
                gridLayoutJson = row?.GetFromDB("GridJson");
            }
            return gridLayoutJson;
            
        }

        /// <summary>
        /// Nothing is read back; success is assumed unless FetchSP throws.
        /// </summary>
        public void UpsertCustomGridLayout(User user, CustomGridLayoutEnums.PAGE_ID pageId, String gridJson)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = GetParameters(user, pageId, gridJson);

            db.FetchSP(SP_UPSERT_CUSTOMGRIDLAYOUT, parameters);

        }

        public int DeleteCustomGridLayout(User user, CustomGridLayoutEnums.PAGE_ID pageId)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                rowCount,
                SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50),
                SqlParameterHelper.createSqlParameter("@UserTypeID", SqlDbType.Int, user.GetUserType()),
                SqlParameterHelper.createSqlParameter("@PageID", SqlDbType.Int, pageId)
            };

            var ds = db.FetchSP(SP_DELETE_CUSTOMGRIDLAYOUT, parameters);

            SqlParameterHelper.ValidateSpRowsResult(rowCount, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, user.GetIdAsString(), user.GetUserType(), pageId));
            // The cast assumes the procedure set @RowCount.
            return (Int32)rowCount.Value;
        }

        private List<SqlParameter> GetParameters(User user, CustomGridLayoutEnums.PAGE_ID pageId, String gridJson)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, user.GetIdAsString(), 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserTypeID", SqlDbType.Int, user.GetUserType()));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageID", SqlDbType.Int, pageId));
            // Length -1 is the ADO.NET convention for varchar(max), so large layouts are not cut
            // to a fixed size.
            parameters.Add(SqlParameterHelper.createSqlParameter("@GridJson", SqlDbType.VarChar, gridJson, -1));
            // @Requestor is the same user ID string as @UserID.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetIdAsString(), 50));            

            return parameters;
        }

        /// <summary>
        /// The procedure takes no parameters. A null DataSet or missing first table yields an empty
        /// WebPages collection.
        /// </summary>
        public WebPages GetAllWebPages(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            WebPages webPages = new WebPages();
            using (DataSet ds = db.FetchSP(SP_GET_ALL_WEBPAGES))
            {
                DataTable dt = ds?.GetFirstTable();
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        webPages.Add(WebPageFromDbRow(dr));
                    }
                }
            }
            return webPages;
        }

        private WebPage WebPageFromDbRow(DataRow row)
        {
            WebPage webPage = new WebPage();

            // .Value assumes PKID is never NULL.
            webPage.id = row.GetFromDB<int>("PKID").Value;
            webPage.description = row.GetFromDB("Description");

            return webPage;
        }
    }
}
