using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.General;
using System.Collections.Generic;
using System.Data;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Reads and edits user fields through stored procedures. Every public method checks the user's
    /// permission before touching the database.
    /// </summary>
    public class UserFieldService : IUserFieldService
    {
        public const string USER_FIELD_DOES_NOT_EXIST_ERR = "A user field with the id '{0}' was not found for user {1}.";
        public const string USER_FIELD_OUT_OF_SYNC_FMT = "User Field ID '{0}' has been modified by another user";
        public const string INVALID_FIELD_ERR = "Field must be a value from 0 - 12.";
		public const string INVALID_VALUE_ERR = "Value cannot exceed 65 characters.";

        private const string SP_GET_USER_FIELDS = "spWS_GetUserFields";
        private const string SP_GET_ALL_USER_FIELDS = "spWS_GetAllUserFieldIds";
        private const string SP_INSERT_USER_FIELD = "spWS_InsertUserField";
        private const string SP_UPDATE_USER_FIELD = "spWS_UpdateUserField";
        private const string SP_DELETE_USER_FIELDS = "spWS_DeleteUserFields";

        private IdbUtility db;

        #region Services Constructor 
        public UserFieldService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString() )) {}

        public UserFieldService(IdbUtility db)
	    {
            this.db = db;
	    }
        #endregion

        public UserFields GetAllUserFields(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadUserFields(user);

            var ids = new List<int>();
            var userFields = new UserFields();

            // This makes two round trips: first all IDs, then the rows for them. An empty table
            // returns an empty collection.
            using (DataSet results = db.FetchSP(SP_GET_ALL_USER_FIELDS))       // spWS_GetAllUserFieldIds
            {
                DataTable dt = results == null ? null : results.GetFirstTable();

                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // .Value throws if a PKID comes back null.
                        ids.Add(row.GetFromDB<int>("PKID").Value);
                    }

                    if (ids.Count > 0)
                        userFields = GetUserFields(user, ids);
                }
            }

            return userFields;
        }

        public UserFields GetUserFields(User user, List<int> ids)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadUserFields(user);

            // Validate our argument
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // We may have been sent an empty list, in which case there's nothing to do here
            if (ids.IsNullOrEmpty()) return new UserFields();

            // Duplicates are removed so each ID is sent once in the table-valued parameter.
            ids = ids.Distinct().ToList();

            UserFields retUserFields = new UserFields();

            List<SqlParameter> parameters = new List<SqlParameter>();

            // @IdList - The list of IDs to return user fields for (user fields are supplied as a DataTable)
            parameters.Add(SqlParameterHelper.createSqlParameter("@IdList", SqlDbType.Structured, DataTableUtility.ListToDataTable<int>(ids, "Id")));

            using (DataSet results = db.FetchSP(SP_GET_USER_FIELDS, parameters))       // spWS_GetUserFields
            {
                DataTable dt = results == null ? null : results.GetFirstTable();

                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        retUserFields.Add(FromDbRow(row));
                    }
                }
            }

            return retUserFields;
        }

        public UserField GetUserField(User user, int id)
        {
            // Check Permissions - if we don't throw an exception, then we're good to go
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanReadUserFields(user);

            UserFields userFields = GetUserFields(user, new List<int>() {id});

            // Could we find this user field?
            if (userFields.Count == 0)
            {
                // GetUserFields returns an empty set for an unknown ID, so this turns that into a
                // not-found error.
                throw new EntityDoesNotExistException(string.Format(USER_FIELD_DOES_NOT_EXIST_ERR, id, user.GetIdAsString()));
            }

            return userFields[0];
        }

        /// <summary>
        ///     Create a new user field
        /// </summary>
        /// <param name="user">The current user </param>
        /// <param name="userField">The UserField to create</param>
        /// <returns>The ID of the newly created user field</returns>
        public int CreateUserField(User user, UserField userField)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(userField, "userField");

            UserAccessChecks.UserCanCreateUserFields(user);

            // The anchored pattern accepts 0 to 12 only. "13" and "012" both fail.
            ValidationUtility.ValidateRegexMatchAllowNull("^([0-9]|1[0-2])$",
                                                          userField.field.ToString(),
                                                          "field",
                                                          INVALID_FIELD_ERR);

            // Check that our value does not exceed the specified maximum length.
            if (userField.value != null && userField.value.Length > 65)
                throw new DataValidationException(INVALID_VALUE_ERR);

            var parameters = GetUserFieldParameters(userField, true, user);

            SqlParameter idParm = SqlParameterHelper.createSqlParameter("@Id", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParm);

            // The empty using disposes the returned DataSet. The output parameter is read only
            // after execution completes.
            using (db.FetchSP(SP_INSERT_USER_FIELD, parameters))
            {
            }
            // The cast throws if the procedure leaves @Id as DBNull.
            return (int)idParm.Value;
        }

        /// <summary>
        ///     Update a user field
        /// </summary>
        /// <remarks>
        ///     This does an update based on the Id of the user field and any null values are considered the actual value to put
        ///     in the DB
        /// </remarks>
        /// <param name="user">THe current user</param>
        /// <param name="userField">The user field to update</param>
        public void UpdateUserField(User user, UserField userField, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(userField, "userField");

            UserAccessChecks.UserCanUpdateUserFields(user);

            ValidationUtility.ValidateRegexMatchAllowNull("^([0-9]|1[0-2])$",
                                                          userField.field.ToString(),
                                                          "field",
                                                          INVALID_FIELD_ERR);

            // Check that our value does not exceed the specified maximum length.
            if (userField.value != null && userField.value.Length > 65)
                throw new DataValidationException(INVALID_VALUE_ERR);

            // First, confirm our row's existance.  If it does exist, are our details in-synch?
            var parameters = GetUserFieldParameters(userField, false, user);

            // Add our RowVersion.  Don't add RowVersion if we don't want to do our sync check
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary,
                                                                 skipRowVersionCheck ? null : userField.rowVersion));

            // Add our output parameters 
            SqlParameter exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(exists);
            SqlParameter inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(inSync);
            
            // Execute
            db.FetchSP(SP_UPDATE_USER_FIELD, parameters);

            // Did our record exist in the database
            SqlParameterHelper.ValidateSpResult(exists, string.Format(USER_FIELD_DOES_NOT_EXIST_ERR, userField.id, user.GetIdAsString()));

            // Did our record's RowVersion match what we were given?
            SqlParameterHelper.ValidateDataSync(inSync, string.Format(USER_FIELD_OUT_OF_SYNC_FMT, userField.id));
        }

        /// <summary>
        ///     Delete a user field
        /// </summary>
        /// <param name="user">The current user</param>
        /// <param name="id">The id of the user field to remove</param>
        /// <exception cref="EntityDoesNotExistException">Thrown if the user field does not exist</exception>
        public int DeleteUserField(User user, int id)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            UserAccessChecks.UserCanDeleteUserFields(user);

            // Permission is checked again inside DeleteUserFields.
            var deletedRecords = DeleteUserFields(user, new List<int>() {id});

            // Zero rows deleted means the ID did not exist.
            if (deletedRecords == 0)
            {
                throw new EntityDoesNotExistException(string.Format(USER_FIELD_DOES_NOT_EXIST_ERR, id,user.GetIdAsString()));
            }

            return deletedRecords;
        }

        /// <summary>
        ///     Deletes multiple user fields
        /// </summary>
        /// <param name="user">The current user who's making the delete</param>
        /// <param name="ids">The list of user field ID's to delete</param>
        public int DeleteUserFields(User user, List<int> ids)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // An empty list is rejected here, not treated as a no-op.
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(ids, "User Field IDs");

            UserAccessChecks.UserCanDeleteUserFields(user);

            ids = ids.Distinct().ToList();

            var parameters = new List<SqlParameter>();

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            parameters.Add(SqlParameterHelper.createSqlParameter("@IdList", SqlDbType.Structured, DataTableUtility.ListToDataTable<int>(ids, "Id")));

            using (db.FetchSP(SP_DELETE_USER_FIELDS, parameters))
            {
            }

            // The cast throws if @RowCount is left DBNull.
            return (int)rowCount.Value;
        }

        #region Helpers

        private static List<SqlParameter> GetUserFieldParameters(UserField uf, bool isNew,User user)
        {
            var parameters = new List<SqlParameter>();

            // Inserts omit @Id, because the new ID comes back as an output parameter.
            if (!isNew)
            {
                parameters.Add(SqlParameterHelper.createSqlParameter("@Id", SqlDbType.Int, uf.id));
            }
            parameters.Add(SqlParameterHelper.createSqlParameter("@Field", SqlDbType.VarChar, uf.field, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Value", SqlDbType.VarChar, uf.value, 100));

            return parameters;
        }

        #endregion

        private UserField FromDbRow(DataRow row)
        {
            UserField userField = new UserField();

            userField.id = row.GetFromDB<int>("PKID").Value;
            userField.field = row.GetFromDB<byte>("Field");
            userField.value = row.GetFromDB("Value");
            // A null row version maps to null and is sent back as-is on update.
            userField.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);

            return userField;
        }
    }
}
