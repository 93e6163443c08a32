/*
 * Reads, creates, updates and deletes parcel rows through stored procedures, and checks the
 * caller's rights on each parcel's parent on-demand order or route stop before acting. Reads go
 * through the list overload of Get, which sends the IDs as a table parameter, maps each row with
 * FromDbRow and checks read access per parcel; the single-ID Get, GetAllForParent, Edit and Remove
 * build on it. Create and Edit share GetParameters and the same upsert procedure, and Edit adds
 * the PKID and row version. After a write, ReconcileParcelData is called for the parent so its
 * totals are recalculated.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.Utilities;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static LordeVan.MiddleTier.Enums.ParcelEnums;
using static LordeVan.MiddleTier.Enums.TopLevelEnums;
using Csh = LordeVan.Utilities.General.SqlParameterHelper;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ParcelService : IParcelService
    {
        #region Log4Net
        private static readonly ILog _log = LogManager.GetLogger(typeof(ParcelService));
        #endregion

        #region Properties
        /// <summary>
        /// Every call on this instance uses this handle, and it is also passed to
        /// ReconcileParcelData so recalculation goes through the same connection settings.
        /// </summary>
        IdbUtility db;
        #endregion

        #region Constants
        private const string SP_SELECT_BY_IDS              = "spWS_SelectParcelsByIds";
        private const string SP_SELECT_IDS_BY_PARENT_ID    = "spWS_SelectParcelIdsByParentId";
        private const string SP_UPSERT                     = "spWS_UpsertParcel";
        private const string SP_DELETE_BY_IDS              = "spWS_DeleteParcelsByIds";
        private const string SP_GET_ORDER_CONSOLIDATED     = "spWS_GetOrderConsolidated";
        /// <summary>
        /// The {0} in each of these public formats is filled with the parcel ID in the thrown
        /// message.
        /// </summary>
        public static readonly string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No parcel with ID '{0}' was found";
        public static readonly string ENTITY_OUT_OF_SYNC_ERR_FMT    = "The parcel with ID '{0}' has been modified by another user";
        public static readonly string NO_ID_ERR = "ID is requred to update a parcel";
        #endregion

        #region Constructors
        /// <summary>
        /// The parameterless constructor builds its handle from the configured connection string;
        /// the other overload accepts any IdbUtility implementation.
        /// </summary>
        public ParcelService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }
        public ParcelService(IdbUtility db)
        {
            this.db = db;
        }
        #endregion

        #region Public APIs

        #region Fetch

        /// <summary>
        /// Gets parcel by ID
        /// </summary>
        public Parcel Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // An empty result becomes EntityDoesNotExistException instead of a null return, so
            // Edit and Remove can use the parcel this returns without checking it.
            var parcels = Get(new List<int> { id }, user);
            if (parcels.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return parcels[0];
        }

        /// <summary>
        /// Gets a list of parcels by ID
        /// </summary>
        public Parcels Get(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            // Null was rejected above, so this only short-circuits an empty list and returns an
            // empty collection without a database call.
            if (ids.IsNullOrEmpty()) return new Parcels();

            Parcels parcels = new Parcels();
            List<SqlParameter> args = new List<SqlParameter>();

            // Build the IDs DataTable from the id list
            var idsTable = DataTableUtility.ListToDataTable(ids, "ID");
            // The IDs go as a structured (table-valued) parameter with a single "ID" column, so
            // any number of IDs takes one round trip.
            args.Add(Csh.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));
            var dt = db.FetchSP(SP_SELECT_BY_IDS, args).GetFirstTable();

            // Add the rows to an Parcels list
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var parcel = FromDbRow(row);
                    // Read access to the parent is checked for every returned parcel before it is
                    // added, so callers of this overload get the same check as direct fetches.
                    ParcelUtility.ValidateUserCanReadParcelParent(parcel, user);
                    parcels.Add(parcel);
                }
            }
            return parcels;
        }
        /// <summary>
        /// Takes two round trips: the first procedure returns only the parcel IDs for the parent,
        /// then Get reloads the full rows so that the mapping and the per-parcel read check match a
        /// direct fetch.
        /// </summary>
        public Parcels GetAllForParent(decimal? parentId, TYPE_SELECTOR parentType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            ParcelUtility.ValidateUserCanReadParcelParent(parentId, parentType, user);

            List<SqlParameter> args = new List<SqlParameter>();
            // The parent ID is sent as decimal with precision 19 and scale 2, the same type
            // FromDbRow reads back from the OrderID column.
            args.Add(Csh.createSqlParameter("@ParentID", SqlDbType.Decimal, parentId, 19, 2));
            args.Add(Csh.createSqlParameter("@ParentType", SqlDbType.Bit, parentType));

            var idsTable = db.FetchSP(SP_SELECT_IDS_BY_PARENT_ID, args).GetFirstTable();

            var parcelIds = new List<int>();

            foreach (DataRow row in idsTable.Rows)
            {
                // Calling .Value assumes the procedure never returns a null ID.
                parcelIds.Add(row.GetFromDB<int>("ID").Value);
            }

            return Get(parcelIds, user);
        }
        #endregion

        #region Insert
        /// <summary>
        /// Creates a single parcel
        /// </summary>
        public int Create(Parcel parcel, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(parcel, nameof(parcel));
            // All validation runs before any parameter is built, so a rejected parcel never
            // reaches the upsert procedure.
            ValidationUtility.ValidateObject(parcel);

            ParcelUtility.ValidateMasterBarcodePermission(user, parcel, true);
            ParcelUtility.ValidateOverageStatus(user, parcel);
            ParcelUtility.ValidateUserCanUpdateParcelParent(parcel, user);
            ValidateParcelTypeIsAvailable(parcel, user);
            ParcelUtility.ValidateRefrigeration(user, parcel);

            List<SqlParameter> args = GetParameters(parcel, user);
            // Add parcel-specific parameters
            args.Add(Csh.createSqlParameter("@RowVersion", SqlDbType.Binary, parcel.rowVersion));
            // Both Create and Edit register these two output parameters; Create reads the new ID
            // from the first cell of the first result set, not from these outputs.
            var RecordExistsParam = Csh.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            args.Add(RecordExistsParam);
            var RecordInSyncParam = Csh.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            args.Add(RecordInSyncParam);

            // Add parcel to the db
            int newParcelId = (int)db.FetchSP(SP_UPSERT, args).Tables[0].Rows[0][0];

            // Recalculate order totals
            if (parcel.parentId.HasValue && parcel.parentType.HasValue && (parcel.parentType == TYPE_SELECTOR.ROUTE_STOP || user.HasElevatedPrivileges || user.OnDemandOrderIsAllowed(parcel.parentId.Value).canUpdate))
            {
                // This call runs only when the parcel has both a parent ID and type, and then only
                // for a route-stop parent, a user with elevated privileges, or a user whose
                // on-demand access to that parent reports canUpdate; otherwise the row is saved
                // without recalculation.
                StopAndOrderHelper.ReconcileParcelData(updateParent, parcel.parentId.Value, parcel.parentType.Value, user, false, db, true);
            }
            return newParcelId;
        }

        /// <summary>
        /// Constructs a database parameter set from a Parcel object.
        /// </summary>
        private List<SqlParameter> GetParameters(Parcel parcel, User user)
        {
            // The sizes here are column lengths for the string parameters; a size of -1 is the
            // ADO.NET convention for varchar(max). The requestor string comes from the user, not
            // from the parcel, so a parcel cannot set who is recorded as making the change.
            List<SqlParameter> args = new List<SqlParameter>();
            args.Add(Csh.createSqlParameter("@OrderID", SqlDbType.Decimal, parcel.parentId, 19, 2));
            args.Add(Csh.createSqlParameter("@Type", SqlDbType.TinyInt, parcel.parentType));
            args.Add(Csh.createSqlParameter("@ParcelType", SqlDbType.TinyInt, parcel.type));
            args.Add(Csh.createSqlParameter("@ParcelLength", SqlDbType.SmallInt, parcel.length));
            args.Add(Csh.createSqlParameter("@ParcelWidth", SqlDbType.SmallInt, parcel.width));
            args.Add(Csh.createSqlParameter("@ParcelHeight", SqlDbType.SmallInt, parcel.height));
            args.Add(Csh.createSqlParameter("@Weight", SqlDbType.Int, parcel.weight));
            args.Add(Csh.createSqlParameter("@Pieces", SqlDbType.Int, parcel.pieces));
            args.Add(Csh.createSqlParameter("@Description", SqlDbType.VarChar, parcel.description, 100));
            args.Add(Csh.createSqlParameter("@Reference", SqlDbType.VarChar, parcel.reference, 100));
            args.Add(Csh.createSqlParameter("@Reference2", SqlDbType.VarChar, parcel.reference2, -1));
            args.Add(Csh.createSqlParameter("@DimWtDenominator", SqlDbType.Int, parcel.dimWtDenominator));
            args.Add(Csh.createSqlParameter("@Comment", SqlDbType.VarChar, parcel.comment, 2000));
            args.Add(Csh.createSqlParameter("@CustomerParcelID", SqlDbType.VarChar, parcel.customerParcelId, 50));
            args.Add(Csh.createSqlParameter("@CustomerMasterParcelID", SqlDbType.VarChar, parcel.customerMasterParcelId, 50));
            args.Add(Csh.createSqlParameter("@CustomerReference1", SqlDbType.VarChar, parcel.customerReference1, -1));
            args.Add(Csh.createSqlParameter("@CustomerReference2", SqlDbType.VarChar, parcel.customerReference2, 50));
            args.Add(Csh.createSqlParameter("@RemotePPKID", SqlDbType.Int, parcel.remotePpkid));
            args.Add(Csh.createSqlParameter("@RemoteExported", SqlDbType.Bit, parcel.remoteExported));
            args.Add(Csh.createSqlParameter("@ConsolidationBarcode", SqlDbType.VarChar, parcel.consolidatedBarcode, 50));
            args.Add(Csh.createSqlParameter("@Refrigeration", SqlDbType.Int, parcel.refrigeration));
            args.Add(Csh.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return args;
        }
        #endregion

        #region Update

        /// <summary>
        /// Preconditions: non-null user and parcel, a non-zero ID and a parent ID. The parcel must
        /// already exist, because Get below throws for a missing ID before anything is written.
        /// </summary>
        public void Edit(Parcel parcel, User user, bool updateParent, bool skipRowVersionCheck = false)
        {
            // Validate input
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(parcel, nameof(parcel));
            ValidationUtility.ValidatePropertyNonNull(parcel.id, nameof(parcel.id));
            if (parcel.id == 0) throw new DataValidationException(NO_ID_ERR);
            ValidationUtility.ValidatePropertyNonNull(parcel.parentId, nameof(parcel.parentId));
            ValidationUtility.ValidateObject(parcel);

            ParcelUtility.ValidateMasterBarcodePermission(user, parcel, false);
            ParcelUtility.ValidateOverageStatus(user, parcel);
            ParcelUtility.ValidateRefrigeration(user, parcel);

            ParcelUtility.ValidateUserCanUpdateParcelParent(parcel, user);

            // Check for type change and validate new type is available, if necessary
            var existingParcel = Get(parcel.id, user);
            // Loading the stored parcel also applies the read check. Types are compared as
            // nullable ints: a stored 3 edited to 5 triggers the availability check, while null to
            // null or 3 to 3 skips it.
            if (existingParcel.type.ToNullableInt() != parcel.type.ToNullableInt()) ValidateParcelTypeIsAvailable(parcel, user);

            // The same parameter set as Create is reused; only @PKID, @RowVersion and the two
            // outputs below are added.
            var args = GetParameters( parcel, user);
            
            // Add parcel-specific parameters
            args.Add(Csh.createSqlParameter("@PKID", SqlDbType.Int, parcel.id));
            // The skipRowVersionCheck flag changes only this value: when it is true, null is sent
            // here in place of the row version the parcel was loaded with.
            args.Add(Csh.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : parcel.rowVersion));
            var RecordExistsParam = Csh.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            args.Add(RecordExistsParam);
            var RecordInSyncParam = Csh.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            args.Add(RecordInSyncParam);
            
            db.FetchSP(SP_UPSERT, args);
            
            // Check SP output values for record-not-found or not-in-sync errors
            RecordExistsParam.ValidateSpResult(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, parcel.id));
            // RecordExists is checked before RecordInSync, so a missing row is reported as not
            // found and never as modified by another user.
            RecordInSyncParam.ValidateDataSync(string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, parcel.id));

            // Recalculate order totals
            if (parcel.parentId.HasValue && parcel.parentType.HasValue)
            {
                // Unlike Create, Edit reconciles whenever parent ID and type are present, with no
                // extra privilege test beyond the parent update check done earlier.
                StopAndOrderHelper.ReconcileParcelData(updateParent, parcel.parentId.Value, parcel.parentType.Value, user, false, db, true);
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// A zero row count from the list overload becomes EntityDoesNotExistException, so a
        /// successful call always returns at least 1.
        /// </summary>
        public int Remove(int id, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            var rowsAffected = Remove(new List<int>() { id }, user, updateParent);
            if (rowsAffected == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowsAffected;
        }
        public int Remove(List<int> ids, User user, bool updateParent)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            if (ids.IsNullOrEmpty()) return 0;

            // Duplicates are removed so each parcel is loaded and checked once; for example, [7,
            // 7, 9] becomes [7, 9] and the returned count covers two deletions.
            ids = ids.Distinct().ToList();

            List<Tuple<decimal, TYPE_SELECTOR>> parcelParentData = new List<Tuple<decimal, TYPE_SELECTOR>>();
            foreach (var id in ids)
            {
                // Each parcel is loaded before the delete, so an unknown ID throws before any row
                // is removed, and its parent data is read while the row still exists.
                var parcel = Get(id, user);
                ParcelUtility.ValidateUserCanUpdateParcelParent(parcel, user);
                
                    if (updateParent)
                { 
                    // Parent data is collected only when updateParent is true, so with false no
                    // reconciliation runs after the delete. The .Value calls expect every stored
                    // parcel to have a parent ID and type.
                    parcelParentData.Add(new Tuple<decimal, TYPE_SELECTOR>(parcel.parentId.Value, parcel.parentType.Value));
                }
            }

            List<SqlParameter> args = new List<SqlParameter>();

            // Build the IDs DataTable from the id list
            var idsTable = DataTableUtility.ListToDataTable(ids, "ID");
            args.Add(Csh.createSqlParameter("@IDList", SqlDbType.Structured, idsTable));

            // The deleted-row count comes from this output parameter, not from the result table.
            var rowCountParam = Csh.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            args.Add(rowCountParam);

            db.FetchSP(SP_DELETE_BY_IDS, args).GetFirstTable();

            // ReconcileParcelData runs once per collected entry; two deleted parcels on the same
            // order add two entries, so that order is reconciled twice.
            foreach (var parcelParentItem in parcelParentData)
                StopAndOrderHelper.ReconcileParcelData(updateParent, parcelParentItem.Item1, parcelParentItem.Item2, user, false, db, true);

            return (int)rowCountParam.Value;
        }

        /// <summary>
        /// Checks update rights on the parent itself, then loads its parcels with their read checks
        /// and deletes them with parent reconciliation enabled. A parent with no parcels produces
        /// an empty ID list, and Remove returns 0 without a database call.
        /// </summary>
        public int RemoveAllForParent(decimal? parentId, TYPE_SELECTOR parentType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            ParcelUtility.ValidateUserCanUpdateParcelParent(parentId, parentType, user);

            var parcels = GetAllForParent(parentId, parentType, user);
            var parcelIds = parcels?.Select(x => x.id).ToList();

            var itemCount = Remove(parcelIds, user, true);

            return itemCount;
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up an order ID by the consolidation text, checks that the user may update that
        /// order, and creates every parcel with an ID of 0 or less under it as an on-demand order
        /// parcel, storing the new ID back on the parcel. Parcels with a positive ID are left
        /// unchanged. Misc data on a new parcel is also saved as read-only additional data. The
        /// method returns 0 when no order matches the text.
        /// </summary>
        [Obsolete("Order/parcel consolidation functionality is not being called from any service and is not verified in terms of VB6 parity.")]
        public decimal ConsolidateOrderParcels(Parcels parcels, string consolidationText, User user)
        {
            int orderId = 0;
            IOnDemandService service = new OnDemandService();
            IAdditionalDataService adService = new AdditionalDataService();
            List<SqlParameter> consolidateArgs = new List<SqlParameter>();
            consolidateArgs.Add(Csh.createSqlParameter("@ConsolidationText", SqlDbType.VarChar, consolidationText, -1));
            var consolidateTable = db.FetchSP(SP_GET_ORDER_CONSOLIDATED, consolidateArgs).GetFirstTable();
            
            if (consolidateTable.Rows.Count > 0)
            {
                orderId = (int)consolidateTable.Rows[0][0];
                UserAccessChecks.UserCanUpdateOrder(orderId, user, false);

                foreach (var parcel in parcels)
                {
                    if (parcel.id <= 0)
                    {
                        parcel.parentId = orderId;
                        parcel.createdBy = user.GetCreatedByUpdatedByString();
                        parcel.id = service.CreateOnDemandOrderParcel(parcel, user);
                        if (parcel.additionalParcelData != null && parcel.additionalParcelData.miscData != null)
                        {
                            AdditionalData ad = AdditionalDataFactory.ConstructAdditionalDataForReadOnlyCreate(parcel.id, AdditionalData.Type.Parcel, parcel.additionalParcelData.miscData);
                            adService.CreateReadOnlyAdditionalData(ad, user);
                        }
                    }
                }
            }
            return orderId;
        }
        /// <summary>
        /// Resolves the customer from the parent: the on-demand order for ON_DEMAND and the route
        /// stop for ROUTE_STOP. For any other parent type custId stays null and the availability
        /// check is skipped. The route-stop branch casts the decimal parent ID to int.
        /// </summary>
        private static void ValidateParcelTypeIsAvailable(Parcel parcel, User user)
        {
            int? custId = null;
            if (parcel.parentType == TYPE_SELECTOR.ON_DEMAND)
            {
                IOnDemandService onDemandService = new OnDemandService();
                OnDemandOrder order = onDemandService.RetrieveOnDemandOrder(parcel.parentId, user, false);
                custId = order.custId;
            }
            else if (parcel.parentType == TYPE_SELECTOR.ROUTE_STOP)
            {
                IRouteStopService service = new RouteStopService();
                RouteStop stop = service.GetRouteStop((int)parcel.parentId.Value, user);
                custId = stop.custId;
            }

            // Validate parcel type if it has a selected value and a cust ID
            if (custId.HasValue) ParcelUtility.ValidateParcelTypeIsAvailable(parcel.type, custId.Value);
        }

        /// <summary>
        /// Maps one result row to a Parcel. The Type byte goes through a nullable int to
        /// TYPE_SELECTOR by index, Refrigeration maps to PARCEL_REFRIGERATION_TYPE by index, and
        /// RowVersion defaults to null. The PKID .Value assumes every row has a key.
        /// </summary>
        private Parcel FromDbRow(DataRow row)
        {
            var parcel = new Parcel();

            parcel.id = row.GetFromDB<int>("PKID").Value;
            parcel.parentType = row.GetFromDB<byte>("Type").ToNullableInt().GetByIndex<TYPE_SELECTOR>();
            parcel.parentId = row.GetFromDB<decimal>("OrderID");
            parcel.type = row.GetFromDB<byte>("ParcelType");
            parcel.typeDescription = row.GetFromDB("TypeDesc");
            parcel.length = row.GetFromDB<short>("ParcelLength");
            parcel.width = row.GetFromDB<short>("ParcelWidth");
            parcel.height = row.GetFromDB<short>("ParcelHeight");
            parcel.weight = row.GetFromDB<int>("Weight");
            parcel.pieces = row.GetFromDB<int>("Pieces");
            parcel.description = row.GetFromDB("Description");
            parcel.reference = row.GetFromDB("Reference");
            parcel.reference2 = row.GetFromDB("Reference2");
            parcel.dimWtDenominator = row.GetFromDB<int>("DimWtDenominator");
            parcel.comment = row.GetFromDB("Comment");
            parcel.customerParcelId = row.GetFromDB("CustomerParcelID");
            parcel.customerMasterParcelId = row.GetFromDB("CustomerMasterParcelID");
            parcel.customerReference1 = row.GetFromDB("CustomerReference1");
            parcel.customerReference2 = row.GetFromDB("CustomerReference2");
            parcel.remotePpkid = row.GetFromDB<int>("RemotePPKID");
            parcel.remoteExported = row.GetFromDB<bool>("RemoteExported");
            parcel.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            parcel.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            parcel.consolidatedBarcode = row.GetFromDB("ConsolidationBarcode");
            parcel.updatedBy = row.GetFromDB("UpdatedBy");
            parcel.createdBy = row.GetFromDB("CreatedBy");
            parcel.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            parcel.refrigeration = row.GetFromDB<int>("Refrigeration").GetByIndex<PARCEL_REFRIGERATION_TYPE>();

            return parcel;
        }
        #endregion
    }
}
