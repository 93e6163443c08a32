/*
 * Lists database tables, and the columns of one table, for building advanced finds. Each call
 * first requires a non-null user and runs the advanced-find permission check, then calls a stored
 * procedure through the injected database utility and collects the "name" field of every row in
 * its first result table. The parameterless constructor builds that utility from the configured
 * connection string; the other accepts any IdbUtility.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class FindService : IFindService
    {
        private IdbUtility db;
        private const string SP_LIST_TABLES = "spWS_ListTables";
        private const string SP_LIST_COLUMNS = "spWS_ListColumns";

        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No columns corresponding to Table '{0}' was found";

        public FindService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public FindService(IdbUtility db)
        {
            this.db = db;
        }

        public List<string> GetTables(User user, bool includeViews = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanCreateAdvancedFinds(user);

            List<string> tables = new List<string>();
            List<SqlParameter> parameters = new List<SqlParameter>();

            // The boolean is sent to the procedure as a bit, 1 or 0.
            parameters.Add(SqlParameterHelper.createSqlParameter("@IncludeViews", SqlDbType.Bit, includeViews ? 1 : 0));

            DataTable dt = db.FetchSP(SP_LIST_TABLES, parameters).GetFirstTable();

            foreach(DataRow dr in dt.Rows)
            {
                tables.Add(dr.GetFromDB("name"));
            }

            return tables;
        }

        public List<string> GetColumns(string tableName, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(tableName, nameof(tableName));
            UserAccessChecks.UserCanCreateAdvancedFinds(user);

            // "*" is seeded first, so any returned list starts with the wildcard before the real
            // column names.
            List<string> columns = new List<string> { "*" };
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@TableName", SqlDbType.VarChar, tableName, 50));

            DataTable dt = db.FetchSP(SP_LIST_COLUMNS, parameters).GetFirstTable();

            foreach (DataRow dr in dt.Rows)
            {
                columns.Add(dr.GetFromDB("name"));
            }

            // A count of 1 means only the seeded "*" is present and the procedure returned no
            // rows. An unknown table name is then reported as EntityDoesNotExistException rather
            // than returned as an empty list.
            if (columns.Count == 1)
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, tableName));

            return columns;
        }
    }
}
