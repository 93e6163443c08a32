/*
 * Reads, writes and deletes key/value data attached to an entity identified by an ID and a Type,
 * stored as JSON text through stored procedures. Every public method except
 * DoesAdditionalDataExist first runs an access check. That check maps the type onto order or
 * route-stop permission checks; a parcel is resolved to its parent and checked as that parent.
 * Dictionaries are serialized to JSON on the way in and parsed back from the MiscData and
 * MiscDataEditable columns on the way out. The create path writes only MiscData, while the upsert
 * path writes only MiscDataEditable and uses a row version with output flags to report missing or
 * concurrently changed records.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class AdditionalDataService : IAdditionalDataService
    {
        /// <summary>
        /// Built from the configured connection string by the parameterless constructor, or
        /// supplied by the caller through the other constructor.
        /// </summary>
        private IdbUtility db;

        private const string SP_GET_ADDITIONAL_DATA = "spWS_GetAdditionalData";
        private const string SP_UPSERT_ADDITIONAL_DATA = "spWS_UpsertAdditionalData";
        private const string SP_DELETE_ADDITIONAL_DATA = "spWS_DeleteAdditionalData";
        private const string SP_CREATE_ADDITIONAL_DATA_READONLY = "spWS_CreateReadOnlyAdditionalData";

        /// <summary>
        /// Public format string: {0} receives the entity ID and {1} the Type enum value.
        /// </summary>
        public const string INCOMPLETE_REQUEST = "No AdditionalData found for PKID:{0} with Type:{1}";
        private const string ADDITIONAL_DATA_OUT_OF_SYNC_FMT = "Additional data ID '{0}' and type '{1}' has been modified by another user";
        public const string MISC_DATA_MUST_BE_NULL = "Only MiscDataEditable may be updated, MiscData should be null";
        private const string MISC_DATA_EDITABLE_MUST_BE_NULL = "MiscDataEditable must be null when creating additional data";
        private const string MISC_DATA_CANNOT_BE_NULL = "MiscData may not be null when creating additional data";

        public AdditionalDataService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public AdditionalDataService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Uses the entry's own type and id, so the permission checked always follows the object
        /// being written.
        /// </summary>
        private void AccessCheckForAdditionalData(AdditionalData additionalData, User user, bool readOnlyPermission = false)
        {
            AccessCheckForAdditionalData(additionalData.type, additionalData.id, user, readOnlyPermission);
        }

        /// <summary>
        /// For any Type value other than OnDemand, RouteStop and Parcel, the switch matches no case
        /// and no check runs; readOnlyPermission selects the read check when true and the update
        /// check when false.
        /// </summary>
        private void AccessCheckForAdditionalData(AdditionalData.Type entryType, decimal pkid, User user, bool readOnlyPermission = false)
        {
            switch (entryType)
            {
                case AdditionalData.Type.OnDemand:
                {
                    if (readOnlyPermission)
                    {
                        UserAccessChecks.UserCanReadOrder(pkid, user);
                    }
                    else
                    {
                        UserAccessChecks.UserCanUpdateOrder(pkid, user);
                    }
                    break;
                }
                case AdditionalData.Type.RouteStop:
                {
                    if (readOnlyPermission)
                    {
                        // The explicit decimal-to-int cast drops any fractional part (12.7 becomes
                        // 12) and throws OverflowException for IDs outside the int range.
                        UserAccessChecks.UserCanReadRouteStop((int) pkid, user);
                    }
                    else
                    {
                        UserAccessChecks.UserCanUpdateRouteStop((int) pkid, user);
                    }
                    break;
                }
                case AdditionalData.Type.Parcel:
                {
                    AdditionalData.Type parentType;
                    // The parent type is always OnDemand or RouteStop, so the recursive call below
                    // ends after one step; if the parcel has no parent ID, no check runs at all.
                    var parent = GetParentForParcel((int) pkid, out parentType);
                    if (parent != null)
                        AccessCheckForAdditionalData(parentType, parent.Value, user, readOnlyPermission);

                    break;
                }
            }
        }

        /// <summary>
        /// Loads the parcel with an elevated XD user, so the lookup does not depend on the caller's
        /// rights; the caller is checked afterwards against the parent. A new OnDemandService is
        /// created on every call, and any parent type other than ON_DEMAND maps to RouteStop.
        /// </summary>
        private decimal? GetParentForParcel(int parcelId, out AdditionalData.Type parentType)
        {
            var onDemandService = new OnDemandService();
            var parcel = onDemandService.RetrieveOnDemandParcel(parcelId, User.CreateXdUser("super-user").ElevatePrivilege());
            parentType = parcel.parentType == Enums.TopLevelEnums.TYPE_SELECTOR.ON_DEMAND
                ? AdditionalData.Type.OnDemand
                : AdditionalData.Type.RouteStop;
            return parcel.parentId;
        }

        /// <summary>
        /// This method is only called by order/parcel consolidation functionality and is not verified in 
        /// terms of VB6 parity. Use UpsertAdditionalData() instead.
        ///
        /// <see cref="ParcelConsolidation.ConsolidateOrderParcels" />
        /// </summary>
        /// <param name="additionalData"></param>
        /// <param name="user"></param>
        [System.Obsolete("This method is only called by order/parcel consolidation functionality and is not verified in terms of VB6 parity. Use UpsertAdditionalData() instead.")]
        public void CreateReadOnlyAdditionalData(AdditionalData additionalData, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(additionalData, nameof(additionalData));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Uses the update permission, since readOnlyPermission keeps its default of false.
            AccessCheckForAdditionalData(additionalData, user);

            // incompatible with this stored procedure
            if (additionalData.miscData == null || additionalData.miscDataEditable != null)
            {
                // MiscData is tested first, so when MiscData is null and MiscDataEditable is also
                // set, the MiscData message is the one reported.
                var errorMessage = additionalData.miscData == null
                    ? MISC_DATA_CANNOT_BE_NULL
                    : MISC_DATA_EDITABLE_MUST_BE_NULL;
                
                throw new DataValidationException(errorMessage);
            }

            var parameters = new List<SqlParameter>();
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@PKID", SqlDbType.Int, additionalData.id
                )
            );
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@Type", SqlDbType.Int, (int) additionalData.type
                )
            );
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@MiscData", SqlDbType.VarChar, ConvertDictionaryToJson(additionalData.miscData)
                )
            );

            // The returned data is disposed immediately; the call is made only for its effect on
            // the database.
            using (var sp = db.FetchSP(SP_CREATE_ADDITIONAL_DATA_READONLY, parameters)) { }
        }

        /// <summary>
        /// Check to see if additional data record exists
        /// </summary>
        /// <param name="pkid">ID of parent record</param>
        /// <param name="type">Type of parent record</param>
        /// <returns>true if exists otherwise false</returns>
        public bool DoesAdditionalDataExist(decimal pkid, AdditionalData.Type type)
        {
            // Takes no user and runs no access check, unlike the other lookups.
            var exists = false;
            var parameters = new List<Parameter>
            {
                new Parameter("@PKID", SqlDbType.VarChar, pkid),
                new Parameter("@Type", SqlDbType.Int, (int)type)
            };

            using (var dt = db.FetchSP(SP_GET_ADDITIONAL_DATA, parameters).Tables[0])
            {
                // The null-conditional chain makes a null table or row collection compare as
                // false, so the method returns false instead of throwing in that case.
                if (dt?.Rows?.Count > 0)
                {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// Get's AdditionalData for given ID and Type
        /// </summary>
        /// <param name="pkid">Related Entity ID</param>
        /// <param name="type">Related Entity Type</param>
        /// <param name="user">Current user context</param>
        /// <param name="bypassErrorIfNotFound">Internal use, DO NOT OVERRIDE</param>
        /// <returns>AdditionalData object given ID and type. Throws exception if doesn't exist</returns>
        public AdditionalData GetAdditionalData(decimal pkid, AdditionalData.Type type, User user, bool bypassErrorIfNotFound = false)
        {
            // Passes true, so only read permission on the order or route stop is needed.
            AccessCheckForAdditionalData(type, pkid, user, true);

            AdditionalData additionalData = null;
            var parameters = new List<Parameter>
            {
                new Parameter("@PKID", SqlDbType.VarChar, pkid),
                new Parameter("@Type", SqlDbType.Int, (int)type)
            };

            using (var dt = db.FetchSP(SP_GET_ADDITIONAL_DATA, parameters).Tables[0])
            {
                if (dt?.Rows?.Count > 0)
                {
                    // Only the first row is used, even if the procedure returns several.
                    var dr = dt.Rows[0];
                    additionalData = FillAdditionalDataFromDataRow(dr);
                }
                else
                {
                    // With bypassErrorIfNotFound set, a missing record leaves additionalData null
                    // and null is returned.
                    if (!bypassErrorIfNotFound)
                        throw new EntityDoesNotExistException(string.Format(INCOMPLETE_REQUEST, pkid, type));
                }
            }
            return additionalData;
        }

        public AdditionalData GetAdditionalDataIfExists(decimal pkid, AdditionalData.Type type, User user)
        {
            // Gives callers a null result instead of EntityDoesNotExistException when no record
            // exists.
            return GetAdditionalData(pkid, type, user, true);
        } 

        /// <summary>
        /// Upserts additional data object into the DB
        /// </summary>
        /// <param name="additionalData">AdditionalData object</param>
        /// <param name="user">User Object</param>
        public void UpsertAdditionalData(AdditionalData additionalData, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(additionalData, nameof(additionalData));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Requires update permission on the owning order or route stop, or on a parcel's
            // parent.
            AccessCheckForAdditionalData(additionalData, user);

            // incompatible with this stored procedure
            if (additionalData.miscData != null) throw new DataValidationException(MISC_DATA_MUST_BE_NULL);

            var parameters = new List<SqlParameter>();
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@PKID", SqlDbType.Decimal, additionalData.id, 19, 2
                )
            );
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@Type", SqlDbType.Int, (int) additionalData.type
                )
            );
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@MiscDataEditable", SqlDbType.VarChar, ConvertDictionaryToJson(additionalData.miscDataEditable)
                )
            );
            parameters.Add(
                SqlParameterHelper.createSqlParameter(
                    "@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : additionalData.rowVersion
                )
            );

            // These two output flags are filled by the procedure and read only after FetchSP
            // returns.
            var recordExistsParameter = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParameter);

            var recordInSyncParameter = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParameter);

            db.FetchSP(SP_UPSERT_ADDITIONAL_DATA, parameters);

            // Existence is validated before sync, so a missing record is reported with the
            // not-found message rather than as a conflicting edit.
            SqlParameterHelper.ValidateSpResult(recordExistsParameter,
                string.Format(INCOMPLETE_REQUEST, 
                    additionalData.id, additionalData.type)
            );

            SqlParameterHelper.ValidateDataSync(recordInSyncParameter,
                string.Format(ADDITIONAL_DATA_OUT_OF_SYNC_FMT, 
                    additionalData.id, additionalData.type)
            );
        }

        /// <summary>
        /// Deletes entry in AdditionalData table given ID and type
        /// </summary>
        /// <param name="pkid">Related Entity ID</param>
        /// <param name="type">Related Entity Type</param>
        /// <param name="user">Current user context</param>
        /// <param name="skipValidation">Internal use, DO NOT OVERRIDE</param>
        /// <returns>Row count of deleted rows</returns>
        public int DeleteAdditionalData(decimal pkid, AdditionalData.Type type, User user, bool skipValidation = false)
        {
            // Deletion requires the update permission, the same as writing.
            AccessCheckForAdditionalData(type, pkid, user);

            var rowCount = SqlParameterHelper.createSqlParameter("RowCount", SqlDbType.Int, ParameterDirection.Output);
            var parameters = new List<SqlParameter>
            {
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, pkid),
                SqlParameterHelper.createSqlParameter("@Type", SqlDbType.VarChar, (int) type),
                rowCount
            };

            db.FetchSP(SP_DELETE_ADDITIONAL_DATA, parameters);
            // When skipValidation is true, the row count is returned without passing through
            // ValidateSpRowsResult.
            if (!skipValidation) SqlParameterHelper.ValidateSpRowsResult(rowCount, string.Format(INCOMPLETE_REQUEST, pkid, type));
            // The output parameter's value is unboxed to int after the procedure has set it.
            return (int)rowCount.Value;
        }

        /// <summary>
        /// Populates a AdditionalData object using a DataRow
        /// </summary>
        /// <param name="row">DataRow</param>
        /// <returns>A AdditionalData object populated using the DataRow</returns>
        private AdditionalData FillAdditionalDataFromDataRow(DataRow row)
        {
            var additionalData = new AdditionalData();
            additionalData.id = System.Convert.ToDecimal(row["PKID"]);
            additionalData.type = (AdditionalData.Type) System.Convert.ToInt32(row["Type"]);
            // A DBNull column yields a null dictionary; otherwise JSON such as {"a":"1"} yields a
            // dictionary with key "a" mapped to "1".
            additionalData.miscData = (row["MiscData"] is System.DBNull)
                ? null
                : ConvertJsonToDictionary(System.Convert.ToString(row["MiscData"]));
            additionalData.miscDataEditable = (row["MiscDataEditable"] is System.DBNull)
                ? null
                : ConvertJsonToDictionary(System.Convert.ToString(row["MiscDataEditable"]));
            // The row version is kept on the object so that a later UpsertAdditionalData can send
            // it back for the sync check.
            additionalData.rowVersion = row.GetFromDB<byte[]>("RowVersion");

            return additionalData;
        }

        /// <summary>
        /// Convert string containing json to dictionary object
        /// </summary>
        /// <param name="json">json string</param>
        /// <returns>dictionary created from json string</returns>
        private Dictionary<string, string> ConvertJsonToDictionary(string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }

        /// <summary>
        /// Converts Dictionary object to json text string
        /// </summary>
        /// <param name="dictionary">Dictionary Object</param>
        /// <returns>string containing json serialized object, null if source was null</returns>
        private string ConvertDictionaryToJson(Dictionary<string, string> dictionary)
        {
            // Returning null here lets the SQL parameter carry a null value instead of serialized
            // text.
            if (dictionary == null) return null;
            return JsonConvert.SerializeObject(dictionary);
        }
    }
}
