/*
 * Reads and writes parcel assignment records through stored procedures, and checks the caller's
 * rights on each assignment's parent order or stop. Lookups by parcel or by parent first fetch
 * only matching IDs and then pass them to the list-based Get. All reads therefore share one row
 * mapping and one per-row read check, and bulk removals likewise go through the list-based Remove.
 * Create, Edit and Upsert run a similar validation chain and send the fields built by
 * GetParameters. Afterwards, when a parent ID is present, they ask StopAndOrderHelper to reconcile
 * that parent's parcel data. The injected db utility is the only instance state, and it is handed
 * to both the queries and the reconciliation.
 */
using LordeVan.Utilities.Cache;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ParcelAssignmentService : IParcelAssignmentService
    {
        #region Fields

        /// <summary>
        /// Used only by ValidateStatusCodeIsAllowed, to log at debug level when no stored
        /// assignment is found for a non-zero ID.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(ParcelAssignmentService));

        /// <summary>
        /// {0} takes the assignment ID. The single-ID Get and Remove use it, and so do the
        /// output-parameter checks in Edit and Upsert.
        /// </summary>
        public static readonly string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No parcel assignment with ID '{0}' was found";
        public static readonly string ENTITY_OUT_OF_SYNC_ERR_FMT = "The parcel assignment with ID '{0}' has been modified by another user";

        /// <summary>
        /// Set once by a constructor. Every stored procedure call and every ReconcileParcelData
        /// call goes through this instance.
        /// </summary>
        private IdbUtility db;

        #endregion

        #region Const fields

        private const string SP_SELECT_BY_IDS = "spWS_SelectParcelAssignmentsByIds";
        /// <summary>
        /// The two "Ids" procedures return only an ID column. Callers collect those IDs and hand
        /// them to Get or Remove.
        /// </summary>
        private const string SP_SELECT_IDS_BY_PARCEL_ID = "spWS_SelectParcelAssignmentIdsByParcelId";
        private const string SP_SELECT_IDS_BY_PARCEL_PARENT_ID = "spWS_SelectParcelAssignmentIdsByParcelParentId";
        private const string SP_INSERT = "spWS_InsertParcelAssignment";
        private const string SP_UPDATE = "spWS_UpdateParcelAssignment";
        private const string SP_UPSERT = "spWS_UpsertParcelAssignment";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteParcelAssignmentsByIds";

        #endregion

        #region Constructors

        /// <summary>
        /// Builds its own dbUtility from the configured connection string, for callers that do not
        /// inject one.
        /// </summary>
        public ParcelAssignmentService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Stores the given utility without checking it, so a null value only fails at the first
        /// query.
        /// </summary>
        public ParcelAssignmentService(IdbUtility db)
        {
            this.db = db;
        }

        #endregion

        #region IParcelAssignmentService implementation

        /// <summary>
        /// Wraps the ID in a one-element list and reuses the list-based Get. An empty result
        /// becomes EntityDoesNotExistException instead of a null return.
        /// </summary>
        public ParcelAssignment Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            ParcelAssignments assignments = this.Get(new List<int>() { id }, user);
            if (assignments.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return assignments[0];
        }

        /// <summary>
        /// A null list is rejected, but an empty list returns an empty collection without touching
        /// the database. IDs with no matching row are left out without error.
        /// </summary>
        public ParcelAssignments Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            ParcelAssignments parcelAssignments = new ParcelAssignments();
            if (ids.IsNullOrEmpty()) return parcelAssignments;
            // Duplicates are removed so each assignment is fetched and returned once. For example,
            // [5, 5, 7] is sent as [5, 7].
            ids = ids.Distinct().ToList();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The IDs go to the procedure as a table-valued parameter with a single "ID" column.
            DataTable dtIDs = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dtIDs));
            DataTable dtParcelAssignments = db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow row in dtParcelAssignments.Rows)
            {
                ParcelAssignment pa = this.FromDbRow(row, user);
                // The read check runs after mapping, because it needs the parent ID and type taken
                // from the row.
                ParcelUtility.ValidateUserCanReadParcelParent(pa, user);
                parcelAssignments.Add(pa);
            }
            return parcelAssignments;
        }

        /// <summary>
        /// Runs no permission check of its own. Access is enforced row by row inside the list-based
        /// Get.
        /// </summary>
        public ParcelAssignments GetAllForParcel(int parcelId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelID", SqlDbType.Int, parcelId));
            DataTable dtParcelAssignments = db.FetchSP(SP_SELECT_IDS_BY_PARCEL_ID, parameters).GetFirstTable();
            List<int> ids = new List<int>();
            foreach (DataRow row in dtParcelAssignments.Rows)
            {
                // Value assumes the procedure never returns a null ID.
                ids.Add(row.GetFromDB<int>("ID").Value);
            }
            return this.Get(ids, user);
        }

        public ParcelAssignments GetAllForParcelParent(decimal? parcelParentId, TopLevelEnums.TYPE_SELECTOR parentType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // The parent is checked before any query runs, so a caller without read rights gets no
            // data for that parent.
            ParcelUtility.ValidateUserCanReadParcelParent(parcelParentId, parentType, user);
            
            List<SqlParameter> parameters = new List<SqlParameter>();
            // Parent IDs travel as decimal with precision 19 and scale 2, the same shape
            // GetParameters uses for @OrderID.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentID", SqlDbType.Decimal, parcelParentId, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentType", SqlDbType.Bit, parentType));
            DataTable dtParcelAssignments = db.FetchSP(SP_SELECT_IDS_BY_PARCEL_PARENT_ID, parameters).GetFirstTable();
            List<int> ids = new List<int>();
            foreach (DataRow row in dtParcelAssignments.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            return this.Get(ids, user);
        }

        /// <summary>
        /// Validation order matters: parcel-level status codes are allowed first, then both IDs
        /// must be present. Next come the update-rights check, the status-code check and object
        /// validation, and only then is the insert run.
        /// </summary>
        public int Create(ParcelAssignment assignment, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(assignment, "assignment");
            MobileOptionStatusCodeHelper.AllowParcelLevelStatusCodes(user, assignment);
            ValidationUtility.ValidateArgumentNonNull(assignment.parcelId, "parcelId");
            ValidationUtility.ValidateArgumentNonNull(assignment.parcelParentId, "parcelParentId");
            ParcelUtility.ValidateUserCanUpdateParcelParent(assignment, user);
            // A new assignment normally has ID 0, so no stored copy is looked up. Any non-null
            // exceptionId is then checked against the parent's customer.
            this.ValidateStatusCodeIsAllowed(assignment, user);
            ValidationUtility.ValidateObject(assignment);
            List<SqlParameter> parameters = this.GetParameters(assignment, user);
            // The procedure returns the new key through this output parameter. It is read only
            // after FetchSP completes.
            SqlParameter outputIDParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outputIDParam);
            db.FetchSP(SP_INSERT, parameters);
            if (assignment.parcelParentId.HasValue)
            {
                // Reconciliation runs after the insert so the parent sees the new assignment, and
                // updateParent is passed through to it.
                StopAndOrderHelper.ReconcileParcelData(updateParent, assignment.parcelParentId.Value, assignment.parcelParentType, user, false, db, true);
            }
            return (int)outputIDParam.Value;
        }

        /// <summary>
        /// Unlike Create, this does not require parcelId or parcelParentId. skipRowVersionCheck
        /// sends a null row version so the procedure's concurrency check does not block the update.
        /// </summary>
        public void Edit(ParcelAssignment assignment, User user, bool updateParent, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(assignment, "assignment");
            MobileOptionStatusCodeHelper.AllowParcelLevelStatusCodes(user, assignment);
            ParcelUtility.ValidateUserCanUpdateParcelParent(assignment, user);
            this.ValidateStatusCodeIsAllowed(assignment, user);
            ValidationUtility.ValidateObject(assignment);

            // When the helper reports the parcel as deleted, the update is skipped. The parent is
            // still reconciled below.
            bool isParcelDeleted = ParcelUtility.DeleteAccidentalParcelScans(assignment);

            // Proceed with the assignment edit when the parcel is a regular one
            if (!isParcelDeleted)
            {
                List<SqlParameter> parameters = this.GetParameters(assignment, user);
                parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, assignment.id));
                // With skipRowVersionCheck false, the stored rowVersion from FromDbRow goes back
                // to the procedure for comparison.
                parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : assignment.rowVersion));

                SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
                parameters.Add(recordExistsParam);

                SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
                parameters.Add(recordInSyncParam);

                db.FetchSP(SP_UPDATE, parameters);
                // Existence is checked before sync, so a missing row raises the "not found"
                // message rather than the "modified by another user" one.
                SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, assignment.id));
                SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, assignment.id));

            }

            // This runs whether or not the update was skipped, so the parent also reflects a
            // deleted accidental scan.
            if (assignment.parcelParentId.HasValue)
            {
                StopAndOrderHelper.ReconcileParcelData(updateParent, assignment.parcelParentId.Value, assignment.parcelParentType, user, false, db, true);
            }
        }

        /// <summary>
        /// Screens for non-null values on parcelId and parcelParentId and then calls Upsert.
        /// </summary>
        public int Upsert(ParcelAssignment assignment, User user, bool updateParent, bool skipRowVersionCheck = false)
        {
            // This follows the same checks as Create but leaves out ValidateObject. It also adds a
            // row version and the existence and sync outputs like Edit, though without @PKID.
            ValidationUtility.ValidateArgumentNonNull(assignment, "assignment");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            MobileOptionStatusCodeHelper.AllowParcelLevelStatusCodes(user, assignment);
            ValidationUtility.ValidateArgumentNonNull(assignment.parcelId, "parcelId");
            ValidationUtility.ValidateArgumentNonNull(assignment.parcelParentId, "parcelParentId");
            ParcelUtility.ValidateUserCanUpdateParcelParent(assignment, user);
            this.ValidateStatusCodeIsAllowed(assignment, user);

            List<SqlParameter> parameters = this.GetParameters(assignment, user);

            // The resulting key is read from this output after the call, for both an inserted and
            // an existing row.
            SqlParameter outputIDParam = SqlParameterHelper.createSqlParameter("ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(outputIDParam);

            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : assignment.rowVersion));
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParam);

            SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParam);

            db.FetchSP(SP_UPSERT, parameters);

            // The messages format assignment.id, which is 0 for an assignment that has not been
            // saved yet.
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, assignment.id));
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, assignment.id));

            if (assignment.parcelParentId.HasValue)
            {
                StopAndOrderHelper.ReconcileParcelData(updateParent, assignment.parcelParentId.Value, assignment.parcelParentType, user, false, db, true);
            }
            return (int)outputIDParam.Value;
        }

        /// <summary>
        /// Delegates to the list-based Remove. A zero row count becomes
        /// EntityDoesNotExistException.
        /// </summary>
        public int Remove(int id, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            int rowsAffected = this.Remove(new List<int>() { id }, user, updateParent);
            if (rowsAffected == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowsAffected;
        }

        public int Remove(List<int> ids, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            if (ids.IsNullOrEmpty()) return 0;
            List<Tuple<decimal, TopLevelEnums.TYPE_SELECTOR>> parents = new List<Tuple<decimal, TopLevelEnums.TYPE_SELECTOR>>();

            // Duplicates are removed so each assignment is loaded, permission-checked and deleted
            // once.
            ids = ids.Distinct().ToList();
            foreach (int id in ids)
            {
                // Each ID is loaded first, and Get throws for a missing ID. One unknown ID
                // therefore stops the whole batch before anything is deleted.
                ParcelAssignment assignment = this.Get(id, user);
                ParcelUtility.ValidateUserCanUpdateParcelParent(assignment, user);
                if (updateParent)
                {
                    // Parents are recorded before deletion, since the assignments can no longer be
                    // read afterwards. A null parcelParentId makes Value throw
                    // InvalidOperationException.
                    parents.Add(new Tuple<decimal, TopLevelEnums.TYPE_SELECTOR>(assignment.parcelParentId.Value, assignment.parcelParentType));
                }
            }

            List<SqlParameter> parameters = new List<SqlParameter>();
            // The IDs are sent as a one-column table-valued parameter, as in the list-based Get.
            DataTable dtIDs = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dtIDs));
            
            SqlParameter rowCountOuputParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCountOuputParam);

            DataTable dtResult = db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // Parents are not deduplicated, so two removed assignments on the same parent
            // reconcile it twice.
            foreach (Tuple<decimal, TopLevelEnums.TYPE_SELECTOR> p in parents)
                StopAndOrderHelper.ReconcileParcelData(updateParent, p.Item1, p.Item2, user, false, db, true);

            // The count is read from the output parameter after the procedure returns.
            return (int)rowCountOuputParam.Value;
        }

        /// <summary>
        /// Uses the same ID query as GetAllForParcel. The update-rights check happens per
        /// assignment inside Remove.
        /// </summary>
        public int RemoveAllForParcel(int parcelId, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelID", SqlDbType.Int, parcelId));
            DataTable dtParcelAssignments = db.FetchSP(SP_SELECT_IDS_BY_PARCEL_ID, parameters).GetFirstTable();
            List<int> ids = new List<int>();
            foreach (DataRow row in dtParcelAssignments.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }
            return this.Remove(ids, user, updateParent);
        }

        /// <summary>
        /// Unlike GetAllForParcelParent, there is no up-front check on the parent. Rights are
        /// checked per assignment inside Remove.
        /// </summary>
        public int RemoveAllForParcelParent(decimal? parcelParentId, TopLevelEnums.TYPE_SELECTOR parentType, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentID", SqlDbType.Decimal, parcelParentId, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParentType", SqlDbType.Bit, parentType));
            DataTable dtParcelAssignments = db.FetchSP(SP_SELECT_IDS_BY_PARCEL_PARENT_ID, parameters).GetFirstTable();
            List<int> ids = new List<int>();
            foreach (DataRow row in dtParcelAssignments.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }
            return this.Remove(ids, user, updateParent);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a new ParcelAssignment from a database row.
        /// </summary>
        /// <param name="row">The row representing the de-serialized parcel assignment result set.</param>
        /// <returns>A new ParcelAssignment with fields already filled.</returns>
        private ParcelAssignment FromDbRow(DataRow row, User user)
        {
            // ODRType must be present, because Value on the mapped enum throws if the column is
            // null or unmapped. Optional columns stay null when absent.
            ParcelAssignment parcelAssignment = new ParcelAssignment()
            {
                id = row.GetFromDB<int>("PKID").Value,
                parcelParentType = row.GetFromDB<byte>("ODRType").ToIntegerOrNull().GetByIndex<TopLevelEnums.TYPE_SELECTOR>().Value,
                type = row.GetFromDB<byte>("Type").ToIntegerOrNull().GetByIndex<ParcelEnums.PARCEL_ASSIGNMENT_TYPE>(),
                parcelParentId = row.GetFromDB<decimal>("OrderID"),
                parcelId = row.GetFromDB<int>("ParcelID"),
                createdWhen = row.GetFromDB<DateTime>("CreatedWhen"),
                creationType = row.GetFromDB<int>("CreationType").GetByIndex<ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE>(),
                scannedWhen = row.GetFromDB<DateTime>("ScannedWhen"),
                comment = row.GetFromDB("Comment"),
                manualScan = row.GetFromDB<byte>("ManualScan").ToIntegerOrNull().GetByIndex<ParcelEnums.MANUAL_SCAN>(),
                expectedStopScanSeq = row.GetFromDB<int>("ExpectedStopScanSeq"),
                remotePAPKID = row.GetFromDB<int>("RemotePAPKID"),
                remoteExported = row.GetFromDB<bool>("RemoteExported"),
                updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen"),
                updatedBy = row.GetFromDB("UpdatedBy"),
                createdBy = row.GetFromDB("CreatedBy"),
                scannedBy = row.GetFromDB("ScannedBy"),
                rowVersion = row.GetFromDB<byte[]>("RowVersion", null)
            };
            // Users who are neither drivers nor internet users always see the exception fields.
            // Drivers see them only when MobileDisplay allows it, and internet users only when
            // InternetDisplay allows it. A user who is both needs either flag.
            if ((!user.IsDriver && !user.IsInetUser) || (user.IsDriver && row.GetFromDBIfExists("MobileDisplay", true, true)) || (user.IsInetUser && row.GetFromDBIfExists("InternetDisplay", true, true)))
            {
                parcelAssignment.exceptionDesc = row.GetFromDBIfExists<string>("ExceptionDesc");
                parcelAssignment.exceptionId = row.GetFromDB("ExceptionID");
            }
            // The null-conditional Trim leaves a missing zip as null instead of throwing.
            parcelAssignment.originZip = row.GetFromDBIfExists<string>("OriginZip")?.Trim();
            parcelAssignment.destZip = row.GetFromDBIfExists<string>("DestZip")?.Trim();
            return parcelAssignment;
        }

        /// <summary>
        /// Shared by Create, Edit and Upsert. It leaves out the key and the row version, which each
        /// caller adds as needed. Comment is capped at 100, ExceptionID at 10 and Requestor at 50
        /// characters.
        /// </summary>
        private List<SqlParameter> GetParameters(ParcelAssignment parcelAssignment, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ODRType", SqlDbType.TinyInt, parcelAssignment.parcelParentType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Type", SqlDbType.TinyInt, parcelAssignment.type));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, parcelAssignment.parcelParentId, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ParcelID", SqlDbType.Int, parcelAssignment.parcelId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CreationType", SqlDbType.Int, parcelAssignment.creationType));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ScannedWhen", SqlDbType.DateTime, parcelAssignment.scannedWhen));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Comment", SqlDbType.VarChar, parcelAssignment.comment, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ManualScan", SqlDbType.TinyInt, parcelAssignment.manualScan));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ExceptionID", SqlDbType.VarChar, parcelAssignment.exceptionId, 10));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ExpectedStopScanSeq", SqlDbType.Int, parcelAssignment.expectedStopScanSeq));
            // The requestor string comes from the calling user, not from any field on the
            // assignment.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        /// <summary>
        /// The status code is checked against the customer only when exceptionId differs from the
        /// stored value, compared case-insensitively. For example, stored "abc" and new "ABC" skip
        /// the check, while a new assignment with ID 0 is always compared against null.
        /// </summary>
        private void ValidateStatusCodeIsAllowed(ParcelAssignment assignment, User user)
        {
            if (assignment.parcelParentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
            {
                IOnDemandService service = new OnDemandService();
                ParcelAssignment previous = null;
                try
                {
                    // A missing stored record is only logged, and the assignment is then treated
                    // as new.
                    if (assignment.id != 0) previous = service.RetrieveParcelAssignment(assignment.id, user);
                }
                catch (EntityDoesNotExistException ex)
                {
                    ParcelAssignmentService._log.Debug(ex.Message, ex);
                }

                if (!string.Equals(assignment.exceptionId, previous?.exceptionId, StringComparison.OrdinalIgnoreCase))
                {
                    // For on-demand parents the customer comes from the on-demand order identified
                    // by parcelParentId.
                    OnDemandOrder odOrder = service.RetrieveOnDemandOrder(assignment.parcelParentId, user, false);
                    StatusCodeUtility.ValidateStatusCodeIsAllowedForCustomerAndUser(assignment.exceptionId, odOrder.custId, user);
                }
            }
            else
            {
                // This branch covers every parent type other than ON_DEMAND and treats the parent
                // as a route stop.
                IRouteStopService stopService = new RouteStopService();
                ParcelAssignment previous = null;
                try
                {
                    if (assignment.id != 0) previous = stopService.RetreiveParcelAssignment(assignment.id, user);
                }
                catch (EntityDoesNotExistException ex)
                {
                    ParcelAssignmentService._log.Debug(ex.Message, ex);
                }

                if (!string.Equals(assignment.exceptionId, previous?.exceptionId, StringComparison.OrdinalIgnoreCase))
                {
                    // The decimal parent ID is cast to an int stop ID; for example, 12.00 becomes
                    // stop 12. Value throws if parcelParentId is null.
                    RouteStop stop = stopService.GetRouteStop((int)assignment.parcelParentId.Value, user);
                    StatusCodeUtility.ValidateStatusCodeIsAllowedForCustomerAndUser(assignment.exceptionId, stop.custId, user);
                }
            }
        }

        #endregion
    }
}
