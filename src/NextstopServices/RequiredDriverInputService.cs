/*
 * Reads, writes and deletes required driver input records, each keyed by a parent ID and a type,
 * by calling stored procedures through an injected database utility. The paged Get first runs a
 * search procedure for one page of IDs plus a total count, then loads those IDs through the
 * list-based Get, which maps each row with FromDbRow and parses its JSON payload. Upsert validates
 * every input entry, copies each into an all-string JsonRdiStringData record, serializes the list
 * into one JSON string, and then checks two output flags for a missing record and a row-version
 * conflict. Both Remove overloads go through the list-based delete, which returns a row count from
 * an output parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CSV.Downloads;
using CSV.Schema;
using CSV.Schema.Attributes;
using CsvHelper.Configuration;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Enumerations;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess.Validators;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Enums.Extensions;
using LordeVan.MiddleTier.Utilities;
using log4net;
using Newtonsoft.Json;
using LordeVan.MiddleTier.BusinessLogic;
using System.Data.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class RequiredDriverInputService : IRequiredDriverInputService
    {
        /// <summary>
        /// Every database call goes through this utility; it is set only by the constructors.
        /// </summary>
        private IdbUtility db;

        // SP Constants
        private const string SP_GET_IDS_BY_SEARCH = "spWS_SelectRequiredDriverInputIdsBySearch";

        /// <summary>
        /// Loads full records for a table-valued list of parent IDs; the single, list and paged Get
        /// methods all end up here.
        /// </summary>
        private const string SP_GET_RDI_BY_IDS = "spWS_GetRequiredDriverInput";

        public const string SP_UPSERT_RDI = "spWS_UpsertRequiredDriverInput";

        private const string SP_DELETE_RDI_BY_IDS = "spWS_DeleteRequiredDriverInput";

        // Error Messages
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No required driver input with ID '{0}' was found";

        /// <summary>
        /// Used with the RecordInSync output flag of the upsert procedure when the stored row
        /// version differs from the one supplied.
        /// </summary>
        private const string ENTITY_OUT_OF_SYNC_FMT = "The required driver input with ID '{0}' has been modified by another user";

        public const string VALUE_MUST_MATCH_REGEX_FMT = "The required driver input value entered does not match the expected pattern. Entered: {0}. Expected pattern: {1}.";

        public const string INVALID_RDI_TYPE_FMT = "Invalid required driver input field type. Found: {0}";

        public const string UPDATED_BY_MUST_BE_POPULATED = "UpdatedBy must not be null if updatedWhen contains a value";

        // Log4Net
        private static readonly ILog _log = LogManager.GetLogger(typeof(RequiredDriverInputService));
        
        /// <summary>
        /// The parameterless constructor builds a concrete dbUtility from
        /// BusinessLogicHelperMethods' connection string; the other constructor lets callers supply
        /// any IdbUtility instead.
        /// </summary>
        public RequiredDriverInputService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public RequiredDriverInputService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Makes two round trips: the search procedure returns only the IDs for the requested page
        /// and fills TotalCount, then the ID-list Get loads those records. The returned count is
        /// the total of all matches, not the size of the page.
        /// </summary>
        public PaginatedRequiredDriverInputContainers Get(User user, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, int pageNum = 0, int pageSize = 0, RequiredDriverInputEnums.SEARCH_COLUMN? sortColumn = RequiredDriverInputEnums.SEARCH_COLUMN.ID, 
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, RequiredDriverInputEnums.SEARCH_COLUMN? searchColumn = RequiredDriverInputEnums.SEARCH_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            //Create List of SqlParameters
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.Int, (int)type));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));
            // Output parameter; it can only be read after FetchSP has run the procedure.
            SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCountParam);

            List<decimal> ids = new List<decimal>();
            DataTable searchTable = db.FetchSP(SP_GET_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow row in searchTable.Rows)
            {
                // Only the ID column of the search result is used; the full data comes from the
                // second query.
                ids.Add(row.GetFromDB<decimal>("ID").Value);
            }

            // A DBNull total, for example when nothing was written to the output, is reported as
            // 0.
            int totalCount = totalCountParam.Value is DBNull ? 0 : (int)totalCountParam.Value;
            // The same sort column and direction are passed again so the detail procedure can
            // return the page's rows in the order the search chose.
            RequiredDriverInputContainers requiredDriverInputContainers = Get(ids, type, user, sortColumn, sortDirection);

            return new PaginatedRequiredDriverInputContainers() { requiredDriverInputContainers = requiredDriverInputContainers, totalCount = totalCount };
        }

        /// <summary>
        /// Wraps the list-based Get with a one-element list and returns null when no row comes
        /// back, otherwise the first container.
        /// </summary>
        public RequiredDriverInputContainer Get(decimal parentId, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            
            RequiredDriverInputContainers requiredDriverInputs = Get(new List<decimal>() { parentId }, type, user, RequiredDriverInputEnums.SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            if (requiredDriverInputs.Count < 1) return null;
            return requiredDriverInputs[0];
        }

        /// <summary>
        /// Returns one container per row that the detail procedure returns, so IDs with no stored
        /// record are simply absent rather than reported.
        /// </summary>
        public RequiredDriverInputContainers Get(List<decimal> parentIds, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user,
            RequiredDriverInputEnums.SEARCH_COLUMN? sortColumn = RequiredDriverInputEnums.SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING )
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(parentIds, "parentIds");

            // An empty list returns an empty collection without touching the database.
            if (parentIds.IsNullOrEmpty()) return new RequiredDriverInputContainers();
            // Duplicates are removed before the list becomes a table-valued parameter, so [5, 5,
            // 7] is sent as [5, 7].
            parentIds = parentIds.Distinct().ToList();

            RequiredDriverInputContainers requiredDriverInputContainers = new RequiredDriverInputContainers();

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The IDs become a one-column DataTable named ID, passed as the structured @IDList
            // parameter.
            DataTable idList = DataTableUtility.ListToDataTable(parentIds, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.Int, (int)type));
            
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection));

            DataTable dr = db.FetchSP(SP_GET_RDI_BY_IDS, parameters).GetFirstTable();

            foreach (DataRow row in dr.Rows)
            {
                requiredDriverInputContainers.Add(FromDbRow(row));
            }

            return requiredDriverInputContainers;
        }

        /// <summary>
        /// Writes the whole entry list for one parent ID and type as a single JSON string; the row
        /// version carried in the container lets the procedure detect a concurrent change unless
        /// skipRowVersionCheck is true.
        /// </summary>
        public void Upsert(RequiredDriverInputContainer requiredDriverInput, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidatePropertyNonNull(requiredDriverInput, "requiredDriverInput");
            ValidationUtility.ValidatePropertyNonNull(requiredDriverInput.parentId, "parentId");
            ValidationUtility.ValidatePropertyNonNull(user, "user");


            // Create empty string if no json provided
            string jsonData = string.Empty;

            // If json provided, serialize it and add to DB
            if (!requiredDriverInput.requiredDriverInputs.IsNullOrEmpty())
            {
                // Validation runs before anything is serialized, so one invalid entry throws
                // before the database is called.
                ValidateRequiredDriverInputs(requiredDriverInput.requiredDriverInputs);
                List<JsonRdiStringData> data = new List<JsonRdiStringData>();

                requiredDriverInput.requiredDriverInputs?.ForEach(rdi => data.Add(new JsonRdiStringData(rdi)));
                jsonData = JsonConvert.SerializeObject(data);
            }

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The parent ID is sent as a decimal with precision 19 and scale 2.
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Decimal, requiredDriverInput.parentId, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.Int, requiredDriverInput.type));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RequiredDriverInput", SqlDbType.VarChar, jsonData, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, requiredDriverInput.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // The procedure reports through these bit outputs whether the record existed and
            // whether its row version matched.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPSERT_RDI, parameters);

            // Existence is checked before synchronization, so a missing record produces the
            // not-found message.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, requiredDriverInput.parentId));
            SqlParameterHelper.ValidateSpResult(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_FMT, requiredDriverInput.parentId));
        }

        /// <summary>
        /// Single-ID form of Remove; it returns the row count reported by the delete procedure.
        /// </summary>
        public int Remove(decimal parentId, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            
            int removeCount = Remove(new List<decimal>() { parentId }, type, user);

            return removeCount;
        }
        
        /// <summary>
        /// Unlike Get, the IDs are not de-duplicated before they are sent.
        /// </summary>
        public int Remove(List<decimal> parentIds, RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(parentIds, "parentIds");

            // An empty list returns 0 without a database call.
            if (parentIds.IsNullOrEmpty()) return 0;

            List<SqlParameter> parameters = new List<SqlParameter>();
            DataTable idList = DataTableUtility.ListToDataTable(parentIds, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.Int, type));
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            db.FetchSP(SP_DELETE_RDI_BY_IDS, parameters);

            // The count comes from the @RowCount output, which is set by the delete procedure.
            return (int)rowCount.Value;
        }

        #region Private Methods
        /// <summary>
        /// Maps one result row to a container: PKID becomes parentId, the integer Type is turned
        /// into the enum by index, and RowVersion defaults to null. A payload that cannot be parsed
        /// leaves requiredDriverInputs null but the container is still returned.
        /// </summary>
        private RequiredDriverInputContainer FromDbRow(DataRow row)
        {
            RequiredDriverInputContainer requiredDriverInput = new RequiredDriverInputContainer();
            requiredDriverInput.parentId = row.GetFromDB<decimal>("PKID").Value;
            requiredDriverInput.type = EnumUtility.GetByIndex<RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE>(row.GetFromDB<int>("Type")).Value;
            requiredDriverInput.rowVersion = row.GetFromDB("RowVersion", (byte[])null);
            try
            {
                string jsonData = row.GetFromDB("RequiredDriverInput");
                // After spaces are removed, a payload such as {"value": ,"label":"x"} contains
                // ":," (a key with no value). It is then swapped for a non-JSON string so that
                // deserialization throws and the catch block handles it.
                if (jsonData.Replace(" ", string.Empty).Contains(":,"))
                {
                    jsonData = "BAD VALUE";
                }
                requiredDriverInput.requiredDriverInputs = JsonConvert.DeserializeObject<RequiredDriverInputs>(jsonData);
            }
            catch (Exception e)
            {
                // Logs the raw column value together with the exception, then clears the entries,
                // so callers see null rather than a partial list.
                _log.Warn("Json data invalid: " + row["RequiredDriverInput"]?.ToString(), e);
                requiredDriverInput.requiredDriverInputs = null;
            }

            return requiredDriverInput;
        }
        
        /// <summary>
        /// Checks each entry; the first failure throws through ValidationUtility or
        /// DataValidationException and stops the whole upsert.
        /// </summary>
        private void ValidateRequiredDriverInputs(RequiredDriverInputs rdis)
        {
            foreach (RequiredDriverInput rdi in rdis)
            {
                // Event and field types are checked only when they are set; a null type is
                // allowed.
                if (rdi.eventType.HasValue) ValidationUtility.ValidateEnumExists(rdi.eventType.Value, "event type");
                if (rdi.fieldType.HasValue) ValidationUtility.ValidateEnumExists(rdi.fieldType.Value, "field type");
                // A non-empty updatedWhen must parse as a DateTime, and it then requires updatedBy
                // to be non-null.
                if (!string.IsNullOrEmpty(rdi.updatedWhen))
                {
                    ValidationUtility.ValidateIs<DateTime>(rdi.updatedWhen, "updatedWhen");
                    ValidationUtility.ValidateArgumentNonNull(rdi.updatedBy, "updatedBy", UPDATED_BY_MUST_BE_POPULATED);
                }
                // The value is type-checked only when both it and fieldType are present; an empty
                // value skips the switch.
                if (!string.IsNullOrEmpty(rdi.value) && rdi.fieldType.HasValue)
                {
                    switch (rdi.fieldType)
                    {
                        case RequiredDriverInputEnums.FIELD_TYPE.NUMERIC:
                            ValidationUtility.ValidateIsNumeric(rdi.value, "value");
                            break;
                        case RequiredDriverInputEnums.FIELD_TYPE.TOGGLE:
                            string val = rdi.value;
                            // Toggle values accept 1 and 0 as aliases, so "1" becomes "true" and
                            // passes the bool check, while "yes" fails.
                            if (val == "1") val = "true";
                            if (val == "0") val = "false";
                            ValidationUtility.ValidateIs<bool>(val, "value");
                            break;
                        case RequiredDriverInputEnums.FIELD_TYPE.TEXT:
                            // The error message includes both the entered value and the pattern it
                            // had to match.
                            string rdErrMsg = string.Format(VALUE_MUST_MATCH_REGEX_FMT, rdi.value, rdi.regex);
                            ValidationUtility.ValidateRegexMatchAllowNull(rdi.regex, rdi.value, "value", rdErrMsg);
                            break;
                        // Any field type other than NUMERIC, TOGGLE and TEXT is rejected, even
                        // though ValidateEnumExists accepted it above.
                        default:
                            throw new LordeVan.Utilities.General.Exceptions.DataValidationException(string.Format(INVALID_RDI_TYPE_FMT, rdi.fieldType));
                    }
                    
                }
            }
        }

        /// <summary>
        /// The serialized form of one entry, with every property a string. Enum fields are written
        /// as the text of their byte value, so a fieldType whose underlying value is 2 is stored as
        /// "2", and a missing type is stored as an empty string.
        /// </summary>
        internal class JsonRdiStringData
        {
            public JsonRdiStringData(RequiredDriverInput rdi)
            {
                label = rdi.label; regex = rdi.regex; value = rdi.value; 
                eventType = rdi.eventType.HasValue ? ((byte)rdi.eventType).ToString() : string.Empty;
                fieldType = rdi.fieldType.HasValue ? ((byte)rdi.fieldType).ToString() : string.Empty;
                updatedBy = rdi.updatedBy; updatedWhen = rdi.updatedWhen;
            }
            public string label { get; set; }
            public string eventType { get; set; }
            public string fieldType { get; set; }
            public string value { get; set; }
            public string regex { get; set; }
            public string updatedBy { get; set; }
            public string updatedWhen { get; set; }
        }

        #endregion
    }
}
