/*
 * Reads, creates, updates and deletes credit card type records through stored procedures on an
 * injected or connection-string-built IdbUtility, with a user permission check in each public
 * method. Reads funnel through GetCreditCardTypes, which sends the requested ids as a table-valued
 * parameter and maps each row with FromDbRow. GetAllCreditCardTypes first collects every id and
 * then calls it, and GetCreditCardType wraps it for a single id. Inserts and updates share
 * GetParameters for the description and disabled flag, and read their outcome from output
 * parameters after the call. Deletes can first refuse types still in use, depending on the global
 * profile's processing method.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.Payments
{
    public class CreditCardTypeService : ICreditCardTypeService
    {
        // interfaces
        private IdbUtility db;

        //stored procs
        private const string SP_GET_CREDIT_CARD_TYPES_BY_DISABLED = "spWS_GetCreditCardTypesByDisabled";
        private const string SP_GET_CREDIT_CARD_TYPES_BY_IDS = "spWS_GetCreditCardTypes";
        private const string SP_GET_ALL_CREDIT_CARD_TYPES = "spWS_GetAllCreditCardTypes";
        private const string SP_INSERT_CREDIT_CARD_TYPES = "spWS_InsertCreditCardType";
        private const string SP_UPDATE_CREDIT_CARD_TYPES = "spWS_UpdateCreditCardType";
        private const string SP_DELETE_CREDIT_CARD_TYPES_BY_IDS = "spWS_DeleteCreditCardTypes";
        private const string SP_GET_CREDIT_CARD_TYPE_IN_USE = "spWS_GetCreditCardTypeInUse";

        // error messages
        public const string CREDIT_CARD_TYPE_DOES_NOT_EXIST_ERR = "A credit card type with the id '{0}' was not found for user {1}.";
        /// <summary>
        /// Format argument {0} is the type id; used when the update's sync flag reports that the
        /// record changed since it was read.
        /// </summary>
        public const string CREDIT_CARD_TYPE_OUT_OF_SYNC_FMT = "Credit Card Type ID '{0}' has been modified by another user";

        public const string INVALID_DESCRIPTION_ERR = "Description cannot exceed 50 characters.";
        /// <summary>
        /// Filled with the comma-joined in-use ids by ValidateCreditCardTypeInUse; passing
        /// bypassValidation true to the delete methods skips that check.
        /// </summary>
        public const string CREDIT_CARD_TYPE_IN_USE_WARNING = "The following credit card types are associated with historical records: {0}. Deleting them can negatively impact customers using the legacy PayPal PayFlow Pro integration. If you would like to delete anyway, set bypassValidation to 'true'.";

        // log stuff
        private static readonly ILog _log = LogManager.GetLogger(typeof(CreditCardTypeService));
        private static ILog Log
        {
            get
            {
                return _log;
            }
        }

        // lock object for creates
        private static readonly Object insertLockObject = new Object();

        public CreditCardTypeService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public CreditCardTypeService(IdbUtility db)
        {
            this.db = db;
        }

        public CreditCardTypes GetAllCreditCardTypes(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadCreditCardTypes(user);

            List<int> ids = new List<int>();
            CreditCardTypes creditCardTypes = new CreditCardTypes();
            using (DataSet ds = db.FetchSP(SP_GET_ALL_CREDIT_CARD_TYPES))
            {
                DataTable data = ds?.GetFirstTable();
                if (data != null)
                {
                    foreach (DataRow row in data.Rows)
                    {
                        // Only the ids are collected here; TypeID is read as a required value, and
                        // the full records come from GetCreditCardTypes below.
                        ids.Add(row.GetFromDB<int>("TypeID").Value);
                    }
                    // With no ids, the empty list created above is returned and no second query
                    // runs.
                    if (ids.Count > 0)
                        creditCardTypes = GetCreditCardTypes(ids, user);
                }
            }

            return creditCardTypes;
        }

        public CreditCardTypes GetCreditCardTypes(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadCreditCardTypes(user);
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            // A null list was already rejected above, so this only returns early for an empty
            // list, without calling the database.
            if (ids.IsNullOrEmpty()) return new CreditCardTypes();

            CreditCardTypes creditCardTypes = new CreditCardTypes();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The ids are packed into a one-column table with column TypeID and sent as a
            // structured (table-valued) parameter, so any number of ids goes in one call.
            parameters.Add(SqlParameterHelper.createSqlParameter("@IdList", SqlDbType.Structured, DataTableUtility.ListToDataTable(ids, "TypeID")));

            using (DataSet ds = db.FetchSP(SP_GET_CREDIT_CARD_TYPES_BY_IDS, parameters))
            {
                DataTable data = ds?.GetFirstTable();
                if(data != null)
                {
                    foreach(DataRow row in data.Rows)
                    {
                        creditCardTypes.Add(FromDbRow(row));
                    }
                }
            }
                return creditCardTypes;
        }

        public CreditCardType GetCreditCardType(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadCreditCardTypes(user);

            CreditCardTypes creditCardTypes = GetCreditCardTypes(new List<int> { id }, user);
            // An empty result means the id matched no record; this becomes
            // EntityDoesNotExistException carrying the id and the user's id.
            if(creditCardTypes.Count == 0)
            {
                throw new EntityDoesNotExistException(
                    string.Format(CREDIT_CARD_TYPE_DOES_NOT_EXIST_ERR, id, user.GetIdAsString()));
            }

            return creditCardTypes[0];
        }

        public int CreateCreditCardType(CreditCardType creditCardType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(creditCardType, nameof(creditCardType));
            UserAccessChecks.UserCanCreateCreditCardTypes(user);
            // Object validation runs after the permission check, so an unauthorized user is
            // refused before the type's content is examined.
            ValidationUtility.ValidateObject(creditCardType);

            List<SqlParameter> parameters = GetParameters(creditCardType);

            // The new key comes back through this output parameter rather than a result set, so
            // the parameter object is kept to read its Value after the call.
            SqlParameter ID_PARAM = SqlParameterHelper.createSqlParameter("@Id", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(ID_PARAM);

            // The insert procedure runs under the static lock, so two inserts from this process
            // never overlap.
            lock (insertLockObject)
            {
                db.FetchSP(SP_INSERT_CREDIT_CARD_TYPES, parameters);
            }

            return (int)ID_PARAM.Value;
        }

        public void UpdateCreditCardType(CreditCardType creditCardType, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(creditCardType, nameof(creditCardType));
            UserAccessChecks.UserCanUpdateCreditCardTypes(user);
            ValidationUtility.ValidateObject(creditCardType);

            List<SqlParameter> parameters = GetParameters(creditCardType);
            parameters.Add(SqlParameterHelper.createSqlParameter("@Id", SqlDbType.Int, creditCardType.id));
            // When skipRowVersionCheck is true, null is sent in place of the caller's rowVersion;
            // otherwise the version held by the object is passed with the update.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : creditCardType.rowVersion));

            SqlParameter RECORD_EXISTS_PARM = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(RECORD_EXISTS_PARM);

            SqlParameter RECORD_IN_SYNC_PARM = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(RECORD_IN_SYNC_PARM);


            db.FetchSP(SP_UPDATE_CREDIT_CARD_TYPES, parameters);

            // The two output flags are checked in this order. Existence comes first with the
            // not-found message, then sync with the out-of-sync message.
            RECORD_EXISTS_PARM.ValidateSpResult(string.Format(CREDIT_CARD_TYPE_DOES_NOT_EXIST_ERR,
                creditCardType.id, user.GetIdAsString()));
            RECORD_IN_SYNC_PARM.ValidateDataSync(string.Format(CREDIT_CARD_TYPE_OUT_OF_SYNC_FMT,
                creditCardType.id));
        }

        public int DeleteCreditCardTypes(List<int> ids, User user, bool bypassValidation = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(ids, "Credit Card Type IDs");
            // Duplicates are removed before the in-use check and the delete, so ids [3, 3, 5]
            // become [3, 5] and each id is queried once.
            ids = ids.Distinct().ToList();
            UserAccessChecks.UserCanDeleteCreditCardTypes(user);

            // The in-use check runs before anything is deleted, so when it throws, no row is
            // removed.
            if (!bypassValidation)
                ValidateCreditCardTypeInUse(ids);

            List<SqlParameter> sqlParams = new List<SqlParameter>();

            SqlParameter countParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            sqlParams.Add(countParam);
            sqlParams.Add(SqlParameterHelper.createSqlParameter("@IdList", SqlDbType.Structured, DataTableUtility.ListToDataTable(ids, "Id")));

            db.FetchSP(SP_DELETE_CREDIT_CARD_TYPES_BY_IDS, sqlParams);

            // @RowCount reports how many rows the procedure deleted; DeleteCreditCardType treats 0
            // as not found.
            return (int)countParam.Value;
        }

        public int DeleteCreditCardType(int id, User user, bool bypassValidation = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanDeleteCreditCardTypes(user);

            // A single id goes through the list version. A count of 0 means nothing with that id
            // was deleted, and that is reported as EntityDoesNotExistException.
            int count = DeleteCreditCardTypes(new List<int> { id }, user, bypassValidation);
            if(count == 0)
            {
                throw new EntityDoesNotExistException(
                    string.Format(CREDIT_CARD_TYPE_DOES_NOT_EXIST_ERR, id, user.GetIdAsString()));
            }

            return count;
        }

        /// <summary>
        /// Maps one row. TypeID and Disabled are read as required values, Type fills description,
        /// and RowVersion is given null as its fallback.
        /// </summary>
        private CreditCardType FromDbRow(DataRow row)
        {
            CreditCardType creditCardType = null;
            if (row != null)
            {
                creditCardType = new CreditCardType()
                {
                    id = row.GetFromDB<int>("TypeID").Value,
                    description = row.GetFromDB("Type"),
                    isDisabled = row.GetFromDB<bool>("Disabled").Value,
                    rowVersion = row.GetFromDB<byte[]>("RowVersion", null)
                };
            }

            return creditCardType;
        }

        private List<SqlParameter> GetParameters(CreditCardType creditCardType)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.VarChar, creditCardType.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Disabled", SqlDbType.Bit, creditCardType.isDisabled));

            return parameters;
        }

        
        /// <summary>
        /// Checks only when the global profile selects the processing method tested below;
        /// otherwise it returns without querying. Each id is looked up with its own procedure call,
        /// and a non-zero InUse marks it, with a missing value read as 0. All in-use ids are
        /// gathered before a single DataValidationException lists them, for example "4, 7".
        /// </summary>
        private void ValidateCreditCardTypeInUse(List<int> ids)
        {
            IProfileService ProfileSvc = new ProfileService();
            GlobalProfile profile = ProfileSvc.GetGlobalProfile(true);
            if (profile.creditCardProcessingMethod == ProfileEnums.CREDIT_CARD_PROCESSING_METHOD.PAYPAL)
            {
                List<int> idsInUse = new List<int>();

                foreach (int id in ids)
                {
                    List<SqlParameter> sqlParams = new List<SqlParameter>
                    { SqlParameterHelper.createSqlParameter("@CreditCardType", SqlDbType.Int, id) };
                    using (DataSet ds = db.FetchSP(SP_GET_CREDIT_CARD_TYPE_IN_USE, sqlParams))
                    {
                        DataTable data = ds?.GetFirstTable();
                        if (data != null)
                        {
                            DataRow row = data.Rows[0];
                            bool inUse = Convert.ToBoolean(row.GetFromDB<int>("InUse", 0));
                            if (inUse)
                                idsInUse.Add(id);
                        }
                    }
                }

                if (!idsInUse.IsNullOrEmpty())
                {
                    throw new DataValidationException(string.Format(CREDIT_CARD_TYPE_IN_USE_WARNING, string.Join(", ", idsInUse)));
                }
            }
        }
    }
}
