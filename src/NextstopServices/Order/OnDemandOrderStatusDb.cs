/*
 * Reads, updates, deletes and batch-confirms on-demand order status records through stored
 * procedures run by the _syradex database helper. The list Select sends the distinct order ids as
 * a table parameter and maps each returned row with FromDbRow; the single-id Select wraps it and
 * throws when nothing comes back. Update first reads the stored record through Select, then sends
 * every field plus output parameters for existence and row-version sync, checks both, and
 * optionally runs wait-time and parcel reconciliation afterwards. ConfirmOrders chains Select and
 * Update for each id, and Delete removes all statuses of one order and returns the affected row
 * count.
 */
using LordeVan.Utilities.CommandCenterEmail;
using LordeVan.Utilities.General;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Logging;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.EntityFramework;
using LordeVan.MiddleTier.NextstopServices.LendingLib;
using LordeVan.MiddleTier.NextstopServices.NextstopDTOs;
using LordeVan.MiddleTier.NextstopServices.OrderUtilityClasses;
using LordeVan.MiddleTier.NextstopServices.Web;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
/// <summary>
/// Database-backed IOnDemandOrderStatus; every method checks the user's access to the order before
/// touching the database.
/// </summary>
public class OnDemandOrderStatusDb: IOnDemandOrderStatus
{
    private static readonly ILog _log = LogManager.GetLogger(typeof(OnDemandOrderStatusDb));
    /// <summary>
    /// Database helper that runs every stored procedure here; fixed by whichever constructor is
    /// used.
    /// </summary>
    private IdbUtility _syradex;
    private const string SP_SELECT_ORDER_STATUSES = "spWS_RetrieveOrderStatusesByOrderIds";
    private const string SP_UPDATE_ORDER_STATUS = "spWS_UpdateOrderStatusStatuses";
    private const string SP_DELETE_ALL_STATUSES_FOR_ORDER = "spWS_DeleteOrderStatusByOrderId";

    private static ILog Log
    {
        get { return _log; }
    }

    /// <summary>
    /// Message thrown by Update when receivedAtDock is changed while the global profile has dock
    /// tracking disabled.
    /// </summary>
    public const string RECIVED_AT_DOCK_ERR = "Recived at dock is not allowed if trackODReceived is not checked in global option";

    /// <summary>
    /// Builds its own dbUtility from the connection string given by BusinessLogicHelperMethods.
    /// </summary>
    public OnDemandOrderStatusDb()
    {
        _syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
    }

    /// <summary>
    /// Takes an externally built database helper, for example a test double, instead of opening the
    /// default connection.
    /// </summary>
    public OnDemandOrderStatusDb(IdbUtility syradex)
    {
        _syradex = syradex;
    }

    public int Delete(decimal? orderId, User user)
    {
        // Turns the nullable id into a plain decimal before it is used as the procedure parameter.
        decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

        // Update access is checked before the delete procedure runs.
        UserAccessChecks.UserCanUpdateOrder(orderId, user);

        List<Parameter> paramList = new List<Parameter>();
        paramList.Add(new Parameter("OrderID", System.Data.SqlDbType.Decimal, validatedOrderId));
        DataSet result = _syradex.FetchSP(SP_DELETE_ALL_STATUSES_FOR_ORDER, paramList);

        // The procedure is expected to return the affected count in the first cell of its first
        // result table; the value is cast straight to int.
        int rowCount = (int) result.Tables[0].Rows[0][0];
        // The not-found message is handed over for the case where the count is not positive, so
        // deleting an order with no status rows is reported as missing.
        SqlParameterHelper.ValidatePositiveRowCount(rowCount, string.Format(OnDemandService.ORDER_STATUS_NOT_FOUND_FMT, orderId) );
        return rowCount;
    }

    /// <summary>
    /// Returns false only when a failure message equals "Instance name not set."; any other failure
    /// is logged per order and leaves the result true.
    /// </summary>
    public bool ConfirmOrders(User user, List<decimal?> orderIDs, DateTime confirmedAt)
    {
        bool status = true;
        // OfType<decimal>() drops null entries, so a list like {5, null, 7} confirms only orders 5
        // and 7.
        foreach (decimal orderId in orderIDs.OfType<decimal>())
        {
            
            try
            {
                // Select reads the stored record including its row version, so the Update below
                // fails its sync check if another writer changed the row in between.
                OnDemandOrderStatus orderStatus = Select(orderId, user);
                orderStatus.confirmed = confirmedAt;
                // Called with default flags, so pre/post processes (completion validations, wait
                // times, parcel reconciliation) run for each confirmed order.
                Update(orderStatus, user);
            }
            catch (EntityDoesNotExistException ex)
            {
                // An order with no status record is skipped and the loop carries on with the next
                // id.
                Log.Warn("Ignoring error: ", ex);
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message, ex);
                // This message is taken as a sign the database is unreachable; the loop still goes
                // on to the remaining ids.
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Equals("Instance name not set."))
                {
                    StringBuilder sb = new StringBuilder("Database is down. Rejecting batch order confirmation. Data: [DriverID, ConfirmationTime, orderIDs]: [");
                    sb.Append(user.GetCreatedByUpdatedByString() + ", ")
                        .Append(confirmedAt.ToString() + ", ")
                        .Append(orderIDs + "]");
                    Log.Warn(sb.ToString(), ex);
                    status = false;
                }
                else
                {
                    StringBuilder sb = new StringBuilder("Error confirming order. Data: [OrderID, DriverID, ConfirmationTime]: [");
                    sb.Append(orderId.ToString() + ", ")
                        .Append(user.GetCreatedByUpdatedByString() + ", ")
                        .Append(confirmedAt.ToString() + "]");
                    Log.Warn(sb.ToString(), ex);
                }
            }
        }
        return status;
    }

    /// <summary>
    /// Maps one result row into an OnDemandOrderStatus; nullable columns become null on DBNull,
    /// while text columns use ToString, which turns DBNull into an empty string.
    /// </summary>
    private OnDemandOrderStatus FromDbRow(DataRow row)
    {
        ISignatureService sigService = new SignatureService();
        OnDemandOrderStatus orderStatus;
        // OrderID, ScannedAtPickup, ScannedAtDelivery and DepotScan are cast directly, so a DBNull
        // in any of them throws an InvalidCastException instead of yielding a default.
        orderStatus = new OnDemandOrderStatus
        {
            orderId = (decimal) row["OrderID"],
            updatedBy = row["UpdatedBy"].ToString(),
            createdBy = row["CreatedBy"].ToString(),
            updatedWhen = row["UpdatedWhen"] is DBNull ? (DateTime?) null : (DateTime?) row["UpdatedWhen"] ,
            createdWhen = row["CreatedWhen"] is DBNull ? (DateTime?) null : (DateTime?) row["CreatedWhen"],
            assignedFleet = row["AssignedFleet"] is DBNull ? (int?) null : (int?) row["AssignedFleet"],
            barcode = row["Barcode"].ToString(),
            ordered = row["Ordered"] is DBNull ? (DateTime?) null : (DateTime?) row["Ordered"],
            changed = row["Changed"] is DBNull ? (DateTime?) null : (DateTime?) row["Changed"],
            dispatched =  row["Dispatched"] is DBNull ? (DateTime?) null : (DateTime?) row["Dispatched"],
            transmitted =   row["Transmitted"] is DBNull ? (DateTime?) null : (DateTime?) row["Transmitted"],
            retransmitted = row["Retransmitted"] is DBNull ? (DateTime?) null : (DateTime?) row["Retransmitted"],
            confirmed =  row["Confirmed"] is DBNull ? (DateTime?) null : (DateTime?) row["Confirmed"],
            received = row["Received"] is DBNull ? (DateTime?) null : (DateTime?) row["Received"],
            atOrigin = row["AtOrigin"] is DBNull ? (DateTime?) null : (DateTime?) row["AtOrigin"],
            scannedAtPickup = (bool)row["ScannedAtPickup"],
            pickedUp = row["PickedUp"] is DBNull ? (DateTime?) null : (DateTime?) row["PickedUp"],
            atDestination = row["AtDestination"] is DBNull ? (DateTime?) null : (DateTime?) row["AtDestination"],
            scannedAtDelivery = (bool)row["ScannedAtDelivery"],
            delivered = row["Delivered"] is DBNull ? (DateTime?) null : (DateTime?) row["Delivered"],
            pod = row["Pod"].ToString(),
            podComments = row["PodComments"].ToString(),
            invoiced = row["Invoiced"] is DBNull ? (DateTime?) null : (DateTime?) row["Invoiced"],
            invoiceNumber = row["InvoiceNumber"] is DBNull ? (decimal?) null : (decimal?) row["InvoiceNumber"],
            paid = row["Paid"] is DBNull ? (DateTime?) null : (DateTime?) row["Paid"],
            paidDocument = row["PaidDocument"].ToString(),
            invoiceBatchID = row["InvoiceBatchID"] is DBNull ? (int?) null : (int?) row["InvoiceBatchID"],
            rejectedByDriver =  row["RejectedByDriver"] is DBNull ? (DateTime?) null : (DateTime?) row["RejectedByDriver"],
            verifiedForBilling = row["VerifiedForBilling"] is DBNull ? (DateTime?) null : (DateTime?) row["VerifiedForBilling"],
            autoDispatchFlag = row["AutoDispatchFlag"] is DBNull ? (bool?) null : (bool?) row["AutoDispatchFlag"],
            depotScan = (byte)row["DepotScan"],
            receivedAtDock =  row["ReceivedAtDock"] is DBNull ? (DateTime?) null : (DateTime?) row["ReceivedAtDock"],
            receivedAtDepot =  row["ReceivedAtDepot"] is DBNull ? (DateTime?) null : (DateTime?) row["ReceivedAtDepot"],
            originZip = row["OriginZip"].ToString(),
            destZip = row["DestZip"].ToString(),
            canceledBy = row.GetFromDB("canceledBy"),
            rowVersion = row.GetFromDB("RowVersion", (byte[])null)
        };

        // rowVersion falls back to null when the column holds no value; Update later passes it to
        // the procedure for the sync check.
        return orderStatus;
    }

    /// <summary>
    /// Order of steps: validate id, check access, run completion validations, reload the stored
    /// record, check dock tracking, write, verify outputs, then optional post-processing.
    /// </summary>
    public void Update(OnDemandOrderStatus orderStatus, User user, bool clearConfirmed = false, bool clearRejected=false,bool skipRowVersionCheck = false, bool runPrePostProcesses = true)
    {
        decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderStatus.orderId);

        UserAccessChecks.UserCanUpdateOrder(orderStatus.orderId, user);
        // Short-circuiting means completion validations are skipped entirely when
        // runPrePostProcesses is false, and recalcWaitTimes is then false.
        bool recalcWaitTimes = runPrePostProcesses && WorkOrderCompletionUtility.OnDemandCompletionValidations(orderStatus, user, validatedOrderId);

        // Reloads the stored record so the incoming receivedAtDock can be compared; this also
        // throws EntityDoesNotExistException when the order has no status row.
        OnDemandOrderStatus currentStatusObject = this.Select(validatedOrderId, user);

        IProfileService profileService = new ProfileService();
        GlobalProfile gblProfile = profileService.GetGlobalProfile(true);

        // Any difference is rejected, including setting or clearing the value; with tracking
        // disabled, a stored null and an incoming timestamp throw, while identical values pass.
        if (!gblProfile.isReceivedAtDockTrackingEnabled && orderStatus.receivedAtDock !=  currentStatusObject.receivedAtDock)
        {
            throw new DataValidationException(RECIVED_AT_DOCK_ERR);
        }

        List<SqlParameter> paramList = new List<SqlParameter>();
        // Every field is sent, so the procedure receives the full record; the trailing numbers on
        // VarChar parameters are their declared sizes.
        paramList.Add(SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, validatedOrderId));
        paramList.Add(SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(),50));
        paramList.Add(SqlParameterHelper.createSqlParameter("AssignedFleet", SqlDbType.Int, orderStatus.assignedFleet) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Barcode", SqlDbType.VarChar, orderStatus.barcode, 50) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Ordered", SqlDbType.SmallDateTime, orderStatus.ordered) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Changed", SqlDbType.SmallDateTime , orderStatus.changed) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Dispatched", SqlDbType.SmallDateTime, orderStatus.dispatched) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Transmitted", SqlDbType.SmallDateTime, orderStatus.transmitted) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Retransmitted", SqlDbType.SmallDateTime, orderStatus.retransmitted) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Confirmed", SqlDbType.SmallDateTime, orderStatus.confirmed) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Received", SqlDbType.SmallDateTime, orderStatus.received) );
        paramList.Add(SqlParameterHelper.createSqlParameter("AtOrigin", SqlDbType.SmallDateTime, orderStatus.atOrigin) );
        paramList.Add(SqlParameterHelper.createSqlParameter("ScannedAtPickup", SqlDbType.Bit, orderStatus.scannedAtPickup) );
        paramList.Add(SqlParameterHelper.createSqlParameter("PickedUp", SqlDbType.SmallDateTime, orderStatus.pickedUp) );
        paramList.Add(SqlParameterHelper.createSqlParameter("AtDestination", SqlDbType.SmallDateTime, orderStatus.atDestination) );
        paramList.Add(SqlParameterHelper.createSqlParameter("ScannedAtDelivery", SqlDbType.Bit, orderStatus.scannedAtDelivery) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Delivered", SqlDbType.SmallDateTime, orderStatus.delivered) );
        // The clear flags are sent as 0 or 1 bytes for the bit parameters.
        paramList.Add(SqlParameterHelper.createSqlParameter("ClearConfirmed", SqlDbType.Bit, (byte)( clearConfirmed ? 1 : 0 ) ) );
        paramList.Add(SqlParameterHelper.createSqlParameter("ClearRejected", SqlDbType.Bit, (byte)( clearRejected ? 1 : 0 ) ) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Pod", SqlDbType.VarChar, orderStatus.pod, 50) );
        paramList.Add(SqlParameterHelper.createSqlParameter("PodComments", SqlDbType.VarChar, orderStatus.podComments, 150) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Invoiced", SqlDbType.SmallDateTime, orderStatus.invoiced) );
        paramList.Add(SqlParameterHelper.createSqlParameter("InvoiceNumber", SqlDbType.Decimal, orderStatus.invoiceNumber) );
        paramList.Add(SqlParameterHelper.createSqlParameter("Paid", SqlDbType.SmallDateTime, orderStatus.paid) );
        paramList.Add(SqlParameterHelper.createSqlParameter("PaidDocument", SqlDbType.VarChar, orderStatus.paidDocument, 50) );
        paramList.Add(SqlParameterHelper.createSqlParameter("InvoiceBatchID", SqlDbType.Int, orderStatus.invoiceBatchID) );
        paramList.Add(SqlParameterHelper.createSqlParameter("RejectedByDriver", SqlDbType.SmallDateTime, orderStatus.rejectedByDriver) );
        paramList.Add(SqlParameterHelper.createSqlParameter("VerifiedForBilling", SqlDbType.DateTime, orderStatus.verifiedForBilling) );
        paramList.Add(SqlParameterHelper.createSqlParameter("AutoDispatchFlag", SqlDbType.Bit, orderStatus.autoDispatchFlag) );
        paramList.Add(SqlParameterHelper.createSqlParameter("DepotScan", SqlDbType.TinyInt, orderStatus.depotScan) );
        paramList.Add(SqlParameterHelper.createSqlParameter("ReceivedAtDock", SqlDbType.SmallDateTime, orderStatus.receivedAtDock) );
        paramList.Add(SqlParameterHelper.createSqlParameter("ReceivedAtDepot", SqlDbType.SmallDateTime, orderStatus.receivedAtDepot) );
        // Passing null skips the row-version comparison; otherwise the version read earlier lets
        // the procedure detect a concurrent change.
        paramList.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : orderStatus.rowVersion));
        // Output parameters are filled by the procedure and read after the call through these
        // references.
        var recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
        paramList.Add(recordExistsParam);
        var recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
        paramList.Add(recordInSyncParam);

        // DriverID is added only for driver users, so for other users the procedure gets no such
        // parameter.
        if (user.IsDriver)
        {
            paramList.Add(SqlParameterHelper.createSqlParameter("DriverID", SqlDbType.Int, user.GetDriverUserID()));
        }
        paramList.Add(SqlParameterHelper.createSqlParameter("RequestorIsDispatcher",SqlDbType.Bit, user.IsXdUser) );

        // The returned DataSet is not used; the outcome is judged only from the two output
        // parameters.
        _syradex.FetchSP(SP_UPDATE_ORDER_STATUS, paramList);

        // Existence is checked before sync, so a missing record is reported as not found rather
        // than out of sync.
        SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(OnDemandService.ORDER_STATUS_NOT_FOUND_FMT, validatedOrderId));
        SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(OnDemandService.ORDER_STATUS_OUT_OF_SYNC_FMT, validatedOrderId));
        // With runPrePostProcesses false the write is final here: no wait-time calculation and no
        // parcel reconciliation.
        if (!runPrePostProcesses) return;

        IRatingService ratingService = new RatingService();
        
        // Pickup wait time is recalculated only when the incoming status has both an at-origin and
        // a picked-up time.
        if( orderStatus.atOrigin!=null  && orderStatus.pickedUp!=null )
            ratingService.CalculateWaitTime(orderStatus.orderId, OrderEnums.ORDER_LEG_ACTION_TYPE.PICKUP, user);

        // Delivery wait time likewise needs both at-destination and delivered times in the
        // incoming status.
        if( orderStatus.atDestination!=null  && orderStatus.delivered!=null )
            ratingService.CalculateWaitTime(orderStatus.orderId, OrderEnums.ORDER_LEG_ACTION_TYPE.DELIVERY, user);
       
        // Reconciles parcel data for the on-demand order, passing along whether the completion
        // validations asked for wait times to be recalculated.
        StopAndOrderHelper.ReconcileParcelData(true, validatedOrderId, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, user, recalcWaitTimes, null , true);
    }

    /// <summary>
    /// Single-id lookup built on the list overload; throws EntityDoesNotExistException when no row
    /// is returned, which ConfirmOrders catches to skip the order.
    /// </summary>
    public OnDemandOrderStatus Select(decimal? orderId, User user)
    {
        decimal validatedOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
        List<OnDemandOrderStatus> orderStatusList = Select(new List<decimal>(){ validatedOrderId }, user);

        if (orderStatusList.Count == 0)
        {
            throw new EntityDoesNotExistException(string.Format(OnDemandService.ORDER_STATUS_NOT_FOUND_FMT, validatedOrderId));
        }

        return orderStatusList[0];
    }

    /// <summary>
    /// Returns statuses in the order the procedure yields rows, not the order of the input ids; ids
    /// with no record are simply absent from the result.
    /// </summary>
    public List<OnDemandOrderStatus> Select(List<decimal> orderIds, User user)
    {
        ValidationUtility.ValidateArgumentNonNull(orderIds, "orderIds");
        var statuses = new List<OnDemandOrderStatus>();
        // An empty list returns at once without checking access or calling the database.
        if (orderIds.Count == 0)
        {
            return statuses;
        }

        // Duplicates are removed first, so {3, 3, 4} sends two ids and checks access twice.
        orderIds = orderIds.Distinct().ToList();
        // Read access for every id is checked before the query runs.
        orderIds.ForEach(orderIdVal => UserAccessChecks.UserCanReadOrder(orderIdVal, user));

        // The ids become a one-column table named ID, sent as a structured (table-valued)
        // parameter.
        DataTable orderIdsTable = DataTableUtility.ListToDataTable(orderIds, "ID");
        List<Parameter> paramList = new List<Parameter>() { new Parameter("OrderIDs", SqlDbType.Structured, orderIdsTable) };

        // The using block disposes the result table after all rows have been mapped.
        using (DataTable results = _syradex.FetchSP(SP_SELECT_ORDER_STATUSES, paramList).Tables[0])
        {
            foreach (DataRow row in results.Rows)
            {
                statuses.Add(FromDbRow(row));
            }
        }

        return statuses;
    }
}
}
