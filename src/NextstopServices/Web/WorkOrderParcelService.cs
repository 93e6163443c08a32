/*
 * Sends parcel create, read, update and delete requests for a work order to either the on-demand
 * service or the route-stop service. Each public method builds a WorkOrderTypeSelector and passes
 * it the work order id and two delegates: one for the on-demand service and one for the route-stop
 * service. The delegates call the factory fields, so a service is built only inside the delegate
 * that runs. The default factories share the db utility given to the constructor. The retrieval
 * methods also parse the part of the id after its first character as the numeric order id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataServices.Web;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.Telerik;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.Utilities;
using ExpressMapper.Services;
using Microsoft.VisualBasic.CompilerServices;
using PARCEL_ASSIGNMENT_CREATION_TYPE = LordeVan.MiddleTier.Enums.ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    /// <summary>
    /// Implements IWorkOrderParcelService by dispatching each call on the work order id rather than
    /// holding parcel logic of its own.
    /// </summary>
    public class WorkOrderParcelService : IWorkOrderParcelService
    {
        /// <summary>
        /// The factory fields are public, so callers can replace them to supply other service
        /// instances. By default, each call builds a new service.
        /// </summary>
        public Func<IOnDemandService> onDemandServiceFactory;
        public Func<IRouteStopService> routeStopServiceFactory;
        private IdbUtility db;

        /// <summary>
        /// The parameterless constructor builds a dbUtility from the business-logic connection
        /// string and passes it to the injecting constructor.
        /// </summary>
        public WorkOrderParcelService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public WorkOrderParcelService(IdbUtility db)
        {
            this.db = db;

            // Both lambdas capture the db parameter, so services built by the default factories
            // use the same db utility as this instance.
            onDemandServiceFactory = () => new OnDemandService(db);
            routeStopServiceFactory = () => new RouteStopService(db);
        }

        /// <summary>
        /// Attempt to create a new OnDemand or Route Stop Parcel . User for Parcel Assignment and Ownership Change is passed as parameter if present. 
        /// </summary>
        /// <param name="workOrderParcel"></param>
        /// <param name="workOrderID"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public int CreateParcel(Parcel workOrderParcel, string workOrderID, User user, PARCEL_ASSIGNMENT_CREATION_TYPE? creationType = PARCEL_ASSIGNMENT_CREATION_TYPE.BASIC_PARCEL_CREATION)
        {
            WorkOrderTypeSelector<int> typeSelector = new WorkOrderTypeSelector<int>();
            // The creation type is checked before dispatch, with null treated as
            // BASIC_PARCEL_CREATION. The on-demand branch ignores the creation type, and the route
            // branch receives the value as passed, which may be null.
            ParcelUtility.CheckCreationType(creationType ?? PARCEL_ASSIGNMENT_CREATION_TYPE.BASIC_PARCEL_CREATION);
            return typeSelector.performAction(workOrderID,
                () => onDemandServiceFactory().CreateOnDemandOrderParcel(workOrderParcel, user),
                () => routeStopServiceFactory().CreateRouteParcel(workOrderParcel, user, creationType)
               );
        }

        /// <summary>
        /// Attempt to create new OnDemand or Route Stop Parcels . User for Parcel Assignment and Ownership Change is passed as parameter if present. 
        /// </summary>
        /// <param name="workOrderParcels"></param>
        /// <param name="workOrderID"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public List<int> CreateParcels(Parcels workOrderParcels, string workOrderID, User user, PARCEL_ASSIGNMENT_CREATION_TYPE? creationType = PARCEL_ASSIGNMENT_CREATION_TYPE.BASIC_PARCEL_CREATION)
        {
            WorkOrderTypeSelector<List<int>> typeSelector = new WorkOrderTypeSelector<List<int>>();
            // Same checks as CreateParcel. Here the whole Parcels collection goes to the chosen
            // service in one call, and the list of ints it returns is passed back.
            ParcelUtility.CheckCreationType(creationType ?? PARCEL_ASSIGNMENT_CREATION_TYPE.BASIC_PARCEL_CREATION);
            return typeSelector.performAction(
                workOrderID,
                () => onDemandServiceFactory().CreateOnDemandOrderParcels(workOrderParcels, user),
                () => routeStopServiceFactory().CreateRouteParcels(workOrderParcels, user, creationType)
            );
        }

        /// <summary>
        /// Removes a specific OnDemand or Route Stop parcel from the given params
        /// </summary>
        /// <param name="workOrderID"></param>
        /// <param name="pkid"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public int DeleteParcel(string workOrderID, int pkid, User user)
        {
            // Uses the non-generic selector, yet its result is still returned as this method's
            // int.
            WorkOrderTypeSelector typeSelector = new WorkOrderTypeSelector();
            return typeSelector.performAction(workOrderID,
                () => onDemandServiceFactory().DeleteOnDemandParcel(pkid, user),
                () => routeStopServiceFactory().DeleteRouteParcel(pkid, user)
                );
        }

        /// <summary>
        /// Gets the parcel specified by parcel id
        /// </summary>
        /// <param name="workOrderId"></param>
        /// <param name="pkid"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public Parcel RetrieveParcel(string workOrderId, int pkid, User user, bool returnAllParcelAssigns = false)
        {
            decimal orderId;
            // Substring(1) drops the prefix letter, so "r1234" parses to 1234. A non-numeric
            // remainder raises DataValidationException. An empty string fails inside Substring
            // before the parse is reached.
            if (!decimal.TryParse(workOrderId.Substring(1), out orderId))
            {
                throw new DataValidationException(($"Unable to process the work order id {workOrderId}. Work order ids must be a 'p','d', or 'r' followed by a number."));
            }

            WorkOrderTypeSelector<Parcel> typeSelector = new WorkOrderTypeSelector<Parcel>();
            var parcel = typeSelector.performAction(workOrderId,
                () => onDemandServiceFactory().RetrieveOnDemandParcel(pkid, user),
                () => routeStopServiceFactory().GetParcel(pkid, user)
            );

            // Returns null when no parcel is found or when none of its assignments has this order
            // as parent. For example, "d55" yields the parcel only if some assignment has
            // parcelParentId 55.
            if (parcel == null || !parcel.assignments.Any(a => a.parcelParentId == orderId))
                return null;

            // Remove parcel assigns unrelated to the queried work order ID.
            if (!returnAllParcelAssigns)
                parcel.assignments = WorkOrderHelperFunctions.pruneParcelAssignments(parcel.assignments, workOrderId);

            return parcel;
        }

        /// <summary>
        /// Gets all parcel Data assigned to a given parent order
        /// </summary>
        /// <param name="workOrderID"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public Parcels RetrieveParcels(string workOrderID, User user)
        {
            decimal orderID;
            // The lookup service is created before the id is validated and is used only by the
            // route branch.
            IParcelLookupService parcelSvc = new ParcelLookupService();
            if (!decimal.TryParse(workOrderID.Substring(1), out orderID))
            {
                throw new DataValidationException(($"Unable to process the work order id {workOrderID}. Work order ids must be a 'p','d', or 'r' followed by a number."));
            }

            WorkOrderTypeSelector<Parcels> typeSelector = new WorkOrderTypeSelector<Parcels>();
            return typeSelector.performAction(workOrderID,
                () => onDemandServiceFactory().RetrieveOnDemandParcels(orderID, user),
                () => parcelSvc.GetParcelsFromRouteStops(new List<int> { (int)orderID }, user, false)
            );
        }

        /// <summary>
        /// Updates an existing parcel given the correct params
        /// </summary>
        /// <param name="workOrderParcel"></param>
        /// <param name="workOrderID"></param>
        /// <param name="user"></param>
        /// <param name="skipRowVersionCheck"></param>
        public void UpdateParcel(Parcel workOrderParcel, string workOrderID, User user, bool skipRowVersionCheck = false)
        {
            WorkOrderTypeSelector typeSelector = new WorkOrderTypeSelector();
            // The pieces/weight permission check runs before dispatch, so it applies to on-demand
            // and route parcels alike.
            ParcelUtility.CheckPiecesWeightPermission(user, workOrderParcel);
            typeSelector.performAction(workOrderID,
            () => onDemandServiceFactory().UpdateOnDemandParcel(workOrderParcel, user, skipRowVersionCheck),
                () => routeStopServiceFactory().UpdateRouteParcel(workOrderParcel, user, skipRowVersionCheck)
                );
        }

        public void UpdateParcels(Parcels workOrderParcels, string workOrderID, User user)
        {
            WorkOrderTypeSelector typeSelector = new WorkOrderTypeSelector();
            typeSelector.performAction(workOrderID,
                () =>
                {
                    // One on-demand service instance is reused, and the parcels are updated one at
                    // a time, always passing false for the row-version skip flag. The route branch
                    // instead updates the whole collection in a single call, also with false.
                    var s = onDemandServiceFactory();
                    workOrderParcels.ForEach(p => s.UpdateOnDemandParcel(p, user, false));
                },
                () => routeStopServiceFactory().UpdateRouteParcels(workOrderParcels, user, false)
            );
        }
    }
}
