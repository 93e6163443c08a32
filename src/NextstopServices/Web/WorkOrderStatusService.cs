using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
	/// <summary>
	/// Routes status-code and status updates by the first letter of the work order id. 'p' and 'd'
	/// go to on-demand orders and 'r' goes to route stops. The rest of the id must parse as a
	/// decimal.
	/// </summary>
	public class WorkOrderStatusService : IWorkOrderStatusService {

		private static readonly ILog _log = LogManager.GetLogger( typeof( WorkOrderStatusService ) );
		protected IdbUtility db;

		private const string SP_SELECT_ROUTE_STOP_COMPLETED = "spWS_RetrieveRouteStopCompletedTime";
		private const string SP_SELECT_ON_DEMAND_ORDER_COMPLETED = "spWS_RetrieveOnDemandDeliveredTime";
		private const string SP_SELECT_ROUTE_STOP_COMPLETED_FOR_DRIVERS = "spWS_RetrieveRouteStopCompletedTimeByPkidAndDriverId";
		private const string SP_SELECT_ON_DEMAND_ORDER_COMPLETED_FOR_DRIVERS = "spWS_RetrieveOnDemandDeliveredTimeByPkidAndDriverId";

		private const string ALREADY_COMPLETED_LOG_FMT = "WO Already Completed Exception >> [PKID, CompletedTime, UpdatedBy, UpdatedWhen] : [{0}, {1}, {2}, {3}] for user '{4}'";
		public const string WORKORDER_INVALID_FMT = "WorkOrderID {0} is not valid";

		public Func<IOnDemandOrderStatusCode> OnDemandStatusCodeFactory;
		public Func<IOrderRouteStopsStatusCode> RouteStatusCodeFactory;

		private static ILog Log {
			get { return _log; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public WorkOrderStatusService()
			: this( new dbUtility( BusinessLogicHelperMethods.GetConnectionString() ) ) { }

		/// <summary>
		/// Constructor to use a DB mock
		/// </summary>
		public WorkOrderStatusService( IdbUtility db ) {			
			this.db = db;
			// The factories are public fields so they can be replaced, for example in tests. Each
			// call builds a new service that shares this instance's db.
			OnDemandStatusCodeFactory = () => new OnDemandOrderStatusCodeDb( this.db );
			RouteStatusCodeFactory = () => new OrderRouteStopStatusCode( this.db );
		}

		/// <summary>
		/// Creates a new Status Code
		/// </summary>
		/// <param name="statusCode">the status code to create</param>
		/// <param name="workOrderID">the work order id to append to the status code</param>
		/// <param name="user">user</param>
		/// <returns>PKID of the created Status Code</returns>
		public int CreateStatusCode( AssignedStatusCode statusCode, string workOrderID, User user ) {
			// Validation runs before indexing, so an id such as "r" is rejected with
			// DataValidationException rather than reaching the switch.
			ValidateWorkOrderDecimal( workOrderID );
			switch ( workOrderID[ 0 ] ) {
				case 'p':
				case 'd':
					var service = this.OnDemandStatusCodeFactory();
					return service.Insert( statusCode, user );
				case 'r':
					var routeService = this.RouteStatusCodeFactory();
					// A route status code falls back to orderId as its orsid. The value is cast to
					// int.
					if ( !statusCode.orsid.HasValue && statusCode.orderId.HasValue )
						statusCode.orsid = (int)statusCode.orderId.Value;
					return routeService.Insert( statusCode, user );
			}
			throw new DataValidationException( string.Format( "'{0}' is not a valid work order id. Work order ids must begin with p, d, or r.", workOrderID ) );
		}

		/// <summary>
		/// Deletes an existing Status Code
		/// </summary>
		/// <param name="workOrderID">the work order ID</param>
		/// <param name="pkid">the PKID of the Status Code to delete</param>
		/// <param name="user">user</param>
		/// <returns>the number of rows deleted</returns>
		public int DeleteStatusCode( string workOrderID, int pkid, User user ) {
			int rowsAffected = 0;
			ValidateWorkOrderDecimal( workOrderID );
			switch ( workOrderID[ 0 ] ) {
				case 'p':
				case 'd':
					decimal orderId;
					// The on-demand delete needs the numeric order id as well as the status code
					// PKID. The route delete needs only the PKID.
					if ( !decimal.TryParse( workOrderID.Substring( 1 ), out orderId ) ) {
						throw new DataValidationException( string.Format( "'{0}' is not a valid order id.", workOrderID ) );
					}
					var service = this.OnDemandStatusCodeFactory();
					rowsAffected = service.Delete( orderId, pkid, user );
					break;
				case 'r':
					var routeService = this.RouteStatusCodeFactory();
					rowsAffected = routeService.Delete( pkid, user );
					break;
				default:
					throw new DataValidationException( string.Format( "'{0}' is not a valid work order id. Work order ids must begin with p, d, or r.", workOrderID ) );
			}
			return rowsAffected;
		}

		/// <summary>
		/// Retreives a status code for the given work order
		/// </summary>
		/// <param name="workOrderID">the work order id</param>
		/// <param name="pkid">the pkid of the status code</param>
		/// <param name="user">the user</param>
		/// <returns>the requested status code</returns>
		public AssignedStatusCode RetreiveStatusCode( string workOrderID, int pkid, User user ) {
			char prefix = workOrderID[ 0 ];
			ValidateWorkOrderDecimal( workOrderID );
			switch ( prefix ) {
				case 'p':
				case 'd':
					var service = this.OnDemandStatusCodeFactory();
					return service.Select( pkid, user );
				case 'r':
					var routeService = this.RouteStatusCodeFactory();
					return routeService.Select( pkid, user );
			}
			throw new DataValidationException( string.Format( "'{0}' is not a valid work order id. Work order ids must begin with p, d, or r.", workOrderID ) );
		}

		/// <summary>
		/// Updates an existing Status Code
		/// </summary>
		/// <param name="statusCode">the status code to update</param>
		/// <param name="workOrderID">the work order ID</param>
		/// <param name="user">user</param>
		public void UpdateStatusCode( AssignedStatusCode statusCode, string workOrderID, User user, bool skipRowVersionCheck = false ) {
			ValidateWorkOrderDecimal( workOrderID );
			switch ( workOrderID[ 0 ] ) {
				case 'p':
				case 'd':
					var service = this.OnDemandStatusCodeFactory();
					service.Update( statusCode, user, skipRowVersionCheck );
					break;
				case 'r':
					var routeService = this.RouteStatusCodeFactory();
					if ( !statusCode.orsid.HasValue && statusCode.orderId.HasValue )
						statusCode.orsid = (int)statusCode.orderId.Value;
					routeService.Update( statusCode, user, skipRowVersionCheck );
					break;
				default:
					throw new DataValidationException( string.Format( "'{0}' is not a valid work order id. Work order ids must begin with p, d, or r.", workOrderID ) );
			}
		}

		/// <summary>
		/// Updates a single driver status.
		/// </summary>
		/// <param name="status">Work Order Status</param>
		/// <param name="user">Web User logged in</param>
		/// <param name="skipRowVersionCheck">Skip row version check</param>
		/// <param name="callingApp" >Calling application</param>
		/// <exception cref="EntityDoesNotExistException"></exception>
		/// <exception cref="DataValidationException"></exception>
		public void UpdateStatus( WorkOrderStatus status, User user, bool skipRowVersionCheck = false, string callingApp = null ) {
			ValidateWorkOrderDecimal( status.workOrderId );
			bool isOnDemand = false;
			IOnDemandService onDemandService = new OnDemandService();
			var odStatus = new OnDemandOrderStatus();
			decimal orderId = decimal.Parse( status.workOrderId.Substring( 1 ) );
			// Only UpdateStatus lowercases the prefix, so "R12" is accepted here. The other
			// methods switch on the raw character and reject it.
			char prefix = status.workOrderId.ToLower()[ 0 ];

			//Pre-fetch and see if the work order is in fact owned by our driver.
			try {
				// The access check runs before the prefix switch. Any prefix other than 'r', valid
				// or not, goes through the on-demand check first.
				if ( prefix == 'r' ) {
					UserAccessChecks.UserCanUpdateRouteStop( ( int ) orderId, user );
				}
				else {
					UserAccessChecks.UserCanUpdateOrder( orderId, user, false );
					isOnDemand = true;
					// Loading the current on-demand status first keeps the fields this request
					// doesn't set when the whole object is written back.
					odStatus = onDemandService.RetrieveOnDemandStatus( orderId, user );
				}
			}
			catch ( EntityDoesNotExistException ex ) {
				_log.Debug( ex.Message, ex );
				// Rethrown with the caller's work order id so the message names the id that was
				// sent rather than the inner lookup's.
				throw new EntityDoesNotExistException( string.Format( "The Work Order ID '{0}' was not found", status.workOrderId ), ex );
			}

			string exceptionMessage;

			bool isDriver = user.IsDriver;

			//Assign the unchanged information to the ODO Status
			odStatus.confirmed = status.confirmedTime;

			string spName;
			string alreadyCompletedExceptionString;
			
			
			//Setup stuff needed for both OnDemandOrders and OrderRouteStops
			switch ( prefix ) {
				case 'p' :
					spName = isDriver ? SP_SELECT_ON_DEMAND_ORDER_COMPLETED_FOR_DRIVERS : SP_SELECT_ON_DEMAND_ORDER_COMPLETED;
					odStatus.atOrigin = status.arrivalTime;
					odStatus.pickedUp = status.completedTime;
					odStatus.rejectedByDriver = status.rejectedTime;
					// A pickup carries no POD comments. Clearing them here means null is what gets
					// copied onto odStatus later.
					status.podComments = null;
					isOnDemand = true;
					alreadyCompletedExceptionString = "OnDemand order already completed";
					break;
				case 'd':
					spName = isDriver ? SP_SELECT_ON_DEMAND_ORDER_COMPLETED_FOR_DRIVERS : SP_SELECT_ON_DEMAND_ORDER_COMPLETED;
					odStatus.atDestination = status.arrivalTime;
					odStatus.delivered = status.completedTime;
					isOnDemand = true;
					alreadyCompletedExceptionString = "OnDemand order already completed";
					break;
				case 'r' :
					spName = isDriver ? SP_SELECT_ROUTE_STOP_COMPLETED_FOR_DRIVERS : SP_SELECT_ROUTE_STOP_COMPLETED;
					alreadyCompletedExceptionString = "Route Stop already completed";
					break;
				default :
					throw new DataValidationException( String.Format( WORKORDER_INVALID_FMT, status.workOrderId ) );
			}

			//Setup some Parameters for database call that is checking to see if the task is already completed.						
			var parameters = new List<Parameter>();
			parameters.Add( new Parameter( "@pkid", SqlDbType.Decimal, status.workOrderId.Substring( 1 ) ) );

			if ( isDriver ) {
				exceptionMessage = string.Format( "The Work Order ID '{0}' was not found for user {1}", status.workOrderId, user.GetIdAsInt() );
				parameters.Add( new Parameter( "@DriverId", SqlDbType.Int, user.GetIdAsInt() ) );
			}
			else {
				exceptionMessage = string.Format( "The Work Order ID '{0}' was not found", status.workOrderId );
			}

			//Make sure the thing hasn't already been completed so we can abort error/return gracefull errors if it has.
			using ( var table = db.FetchSP( spName, parameters ).Tables[ 0 ] ) {
				// The driver procedures also filter by @DriverId. For a driver, an empty result
				// covers both a missing order and one assigned to someone else.
				if ( table.Rows.Count == 0 )
					throw new EntityDoesNotExistException( exceptionMessage );

				// A non-null completion time in column 0 means the work order is already finished.
				// Throwing here aborts before any status update is written.
				if ( table.Rows[ 0 ][ 0 ] is DBNull == false ) {
					// This branch runs only when column 0 is non-null, so completedTime always has
					// a value here. Columns 1 and 2 are read only for the log line.
					DateTime? completedTime = ( table.Rows[ 0 ][ 0 ] is DBNull ) ? null : ( DateTime? )table.Rows[ 0 ][ 0 ];
					string updatedBy = ( table.Rows[ 0 ][ 1 ] is DBNull ) ? null : ( string )table.Rows[ 0 ][ 1 ];
					DateTime? updatedWhen = ( table.Rows[ 0 ][ 2 ] is DBNull ) ? null : ( DateTime? )table.Rows[ 0 ][ 2 ];

					Log.Debug( string.Format( ALREADY_COMPLETED_LOG_FMT, status.workOrderId, completedTime, updatedBy, updatedWhen, user.GetCreatedByUpdatedByString() ) );
					
					throw new SyncException( alreadyCompletedExceptionString );
				}
			}

			//Call it and update these things according to the prefix of the work order id.
			if ( isOnDemand ) {
				odStatus.pod = status.pod;
				odStatus.podComments = status.podComments;
				odStatus.rowVersion = status.rowVersion;
				onDemandService.UpdateOnDemandStatus( odStatus, user, runPrePostProcesses: false,  skipRowVersionCheck: skipRowVersionCheck );
			}
			else {
				IOrderRouteStop routeStopService = new LordeVan.MiddleTier.NextstopServices.Web.Route.OrderRouteStop( db );

				// An explicit decimal-to-int cast truncates toward zero. For example, "r12.9"
				// gives stop 12, and a value outside the int range throws OverflowException.
				int rtPkid = ( int )orderId;
				RouteStop route = routeStopService.Select( rtPkid, user, false, false, false, false, false, false );

				route.pod = status.pod;
				route.podComments = status.podComments;
				route.completedTime = status.completedTime;
				route.completionType = status.completionType;
				route.arrivalTime = status.arrivalTime;
				route.rowVersion = status.rowVersion;
				IRouteStopService stopService = new RouteStopService();
				stopService.UpdateRouteStop( route, user, skipRowVersionCheck, false, false, false, false, false, false, false, false );					
			}
		}

		/// <summary>
		/// Perform a Work Order Status Update for more than one Work Order
		/// </summary>
		/// <param name="statuses">WorkOrderStatuses</param>
		/// <param name="user">Web User logged in</param>
		public void UpdateStatuses( WorkOrderStatuses statuses, User user ) {

			// Only EntityDoesNotExistException is skipped. A SyncException,
			// DataValidationException or any other error ends the loop, and the later statuses are
			// not processed.
			foreach ( WorkOrderStatus status in statuses ) {
				try {
					// The batch always uses the default row-version check and passes no calling
					// application.
					UpdateStatus( status, user );
				}
				catch ( EntityDoesNotExistException ex ) {
					WorkOrderStatusService._log.Warn( string.Format( "Ignoring Work Order Status Update Error for '{0}':{1}", status, ex.Message ) );
					continue;
				}
			}
		}  //UpdateStatuses

		/// <summary>
		/// Checks only that the characters after the first parse as a decimal. The prefix letter is
		/// left to the caller's switch. A one-character id such as "r" fails here, but a null id
		/// throws before any check.
		/// </summary>
		private void ValidateWorkOrderDecimal( string workOrderID ) {
			decimal orderId;
			if ( !decimal.TryParse( workOrderID.Substring( 1 ), out orderId ) ) {
				throw new DataValidationException( string.Format( "'{0}' is not a valid work order id. Work order ids must begin with p, d, or r followed by a decimal.", workOrderID ) );
			}
		}
	}
}
