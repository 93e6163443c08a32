using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.OrderEnums;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.MiddleTier.Utilities;
using log4net;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    public static class StopAndOrderHelper
    {
        #region Constants

        public const String SP_RECONCILE_PARCEL_DATA = "spWS_UpdateParentParcelData";

        public const String SP_GET_SCANNED_PIECES_WEIGHT = "spWS_GetScannedPiecesWeight";

        public const String PARCEL_RECONCILIATION_ERR_MSG = "Unable to update the parent with parcel data";

        public const String UPDATE_ROUTE_RATE_ERR_MSG = "Unable to update route rate information";

        public const String USER_OBJ_NOT_NULL_ERR_MSG = "The user object cannot be null";

        public const String DB_UTIL_OBJ_NOT_NULL_ERR_MSG = "The DbUtility object cannot be null";

        public const String RE_RATE_ERR_MSG = "An error occurred while attempting to automatically rerate.";

        private const String EXISTING_PIECES = "StopLevelPieces";

        private const String EXISTING_WEIGHT = "StopLevelWeight";

        private const String SCANNED_PIECES = "ScannedPieces";

        private const String SCANNED_WEIGHT = "ScannedWeight";

        #endregion

        #region Fields

        public static readonly RateOrderFlags flags = null;

        /// <summary>
        /// This is the shared database instance, created when the type is first used. It is the
        /// fallback whenever a caller passes no IdbUtility.
        /// </summary>
        private static IdbUtility syradex = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());

        /// <summary>
        /// These are the only values accepted for piecesOrWeight in CalculatePiecesAndWeight.
        /// </summary>
        private static IList<STANDARD_ORDER_ITEM> piecesWeightList = new List<STANDARD_ORDER_ITEM>
        {
            STANDARD_ORDER_ITEM.PIECES,
            STANDARD_ORDER_ITEM.WEIGHT
        };

        private static readonly ILog _log = LogManager.GetLogger(typeof(StopAndOrderHelper));
        #endregion

        #region Properties
        private static ILog Log { get { return _log; } }
        #endregion

        static StopAndOrderHelper()
        {
            // A static readonly field may be assigned only here or at its declaration. This one
            // instance is shared by every on-demand rerate, so changing a property on it changes
            // it for all callers. It rates driver pay and recalculates base, items and surcharges,
            // but not distance, time windows or locked orders.
            flags = new RateOrderFlags()
            {
                allowReratingLocked = false,
                isRecurringOrder = false,
                rateDistance = false,
                applyDistanceOverrides = false,
                rateDriverPay = true,
                rateDriverPayWithOverrides = false,
                recalculateBase = true,
                recalculateItems = true,
                recalculateSurcharges = true,
                updateTimeWindows = false
            };
        }

        #region Parcel Reconciliation

        /// <summary>
        /// Convenience function to wrap reconcile and rerate with top-level try/catch logic. only applies if driver updates
        /// are allowed
        /// </summary>
        /// <param name="updateParent">Whether the new parcel piece and weight should override what's on the work order, dependent on profile setting</param>
        /// <param name="parentId">The ID of the parent work order for the parcel</param>
        /// <param name="parentType">The type of parent for the parcel</param>
        /// <param name="user">The user making the change</param>
        /// <param name="syradex">The DbUtility instance</param>
        public static void ReconcileParcelData(bool updateParent, decimal? parentId,
            TopLevelEnums.TYPE_SELECTOR parentType, User user, bool allowIfDriver, IdbUtility syradex = null, bool piecesOrWeightsChanged = true)
        {
            try
            {
                if (user == null)
                    throw new NoNullAllowedException(USER_OBJ_NOT_NULL_ERR_MSG);

                // Drivers pass through only when allowIfDriver is true. Non-drivers are always
                // reconciled.
                if (allowIfDriver || !user.IsDriver)
                    StopAndOrderHelper.ReconcileParcelData(updateParent, parentId, parentType, user, syradex, piecesOrWeightsChanged);
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message, ex);
                Log.Error(RE_RATE_ERR_MSG, ex);
                throw;
            }
        }

        /// <summary>
        /// Reconciles data on a parcel assignment with its parent work order (on-demand order or route stop).
        /// </summary>
        /// <param name="updateParent">Whether the new parcel piece and weight should override what's on the work order, dependent on profile setting</param>
        /// <param name="parentId">The ID of the parent work order for the parcel</param>
        /// <param name="parentType">The type of parent for the parcel</param>
        /// <param name="user">The user making the change</param>
        /// <param name="syradex">The DbUtility instance</param>
        private static void ReconcileParcelData(bool updateParent, decimal? parentId,
            TopLevelEnums.TYPE_SELECTOR parentType, User user, IdbUtility syradex = null, bool piecesOrWeightsChanged = true)
        {
            try
            {
                if (user == null)
                    throw new NoNullAllowedException(USER_OBJ_NOT_NULL_ERR_MSG);

                // When no instance is given, fall back to the shared instance so the procedure and
                // the rerate use the same connection settings.
                if (syradex == null) syradex = StopAndOrderHelper.syradex;

                if (updateParent && CanUpdateParcelParent(parentId, parentType, user))
                {
                    bool complete = false;
                    int action = 2;
                    bool p = false, w = false;

                    var parameters = new List<Parameter>()
                    {
                        new Parameter("@ParentID", SqlDbType.Decimal, parentId),
                        new Parameter("@ParentType", SqlDbType.Bit, parentType),
                        new Parameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50)
                    };
                    // DriverID is sent only when the user is a driver.
                    if (user.IsDriver)
                    {
                        parameters.Add(new Parameter("@DriverID", SqlDbType.Int, user.GetDriverUserID()));
                    }

                    try
                    {
                        using (var ds = syradex.FetchSP(SP_RECONCILE_PARCEL_DATA, parameters))
                        {
                            var row = ds?.GetFirstRow();
                            if (!(row is null))
                            {
                                complete = row.GetFromDB("IsComplete", false);
                                action = row.GetFromDB("Action", (byte)2);
                                // A missing PiecesChanged or WeightChanged column counts as
                                // changed (default 1), so the parent is rerated. If the procedure
                                // throws or returns no row, both stay false and no rerate happens.
                                p = row.GetFromDB("PiecesChanged", 1) == 1;
                                w = row.GetFromDB("WeightChanged", 1) == 1;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(ex.Message, ex);
                        Log.Error(PARCEL_RECONCILIATION_ERR_MSG, ex);
                    }

                    // The parent is rerated only when the procedure reports that pieces or weight
                    // changed.
                    if (p || w)
                    {
                        // ros is left null here, so the rerate builds its own RateOrderService on
                        // the same syradex.
                        RerateWorkOrder(parentId, parentType, user, syradex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message, ex);
                Log.Error(RE_RATE_ERR_MSG, ex);
                throw;
            }
        }

        /// <summary>
        /// Types other than on-demand and route stop get all-forbidden, so CanUpdateParcelParent
        /// returns false for them.
        /// </summary>
        private static UserAccessPermissions GetParcelParentPermissions(decimal? parentId, TopLevelEnums.TYPE_SELECTOR parentType, User user)
        {
            if (parentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                return user.OnDemandOrderIsAllowed(parentId);

            else if (parentType == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
            {
                // A route stop needs a non-null ID. It is narrowed to int for the permission
                // lookup.
                var rsId = parentId.GetValueOrThrowException("route stop ID");
                return user.GetRouteStopPermissions((int)rsId);
            }
            else
            {
                return UserAccessPermissions.GetAllForbidden();
            }
        }


        /// <summary>
        /// Determines if the user in question can update the parent of a parcel.
        /// Sets can apply online, off-line, or within the context of office operations.
        /// Applies to updating parcel status codes, adding new ones, or rerating the parent work order.
        /// </summary>
        /// <param name="parentId">The ID of the parcel's parent work order</param>
        /// <param name="parentType">The type of the parcel's parent work order</param>
        /// <param name="user">The user to check permission statuses against</param>
        public static bool CanUpdateParcelParent(decimal? parentId, TopLevelEnums.TYPE_SELECTOR parentType, User user)
        {
            return GetParcelParentPermissions(parentId, parentType, user).canUpdate;
        }


        /// <summary>
        /// Rerates the specified work order, as long as it isn't approved. If the work order is
        /// approved, unapproves it, then reapproves it after rating.
        /// </summary>
        /// <param name="parentId">The ID of the parent work order to rerate</param>
        /// <param name="user">The user making the change</param>
        /// <param name="parentType">The type of the parent work order</param>
        public static void RerateWorkOrder(decimal? parentId, TopLevelEnums.TYPE_SELECTOR parentType, User user,
            bool rerate)
        {
            // With rerate false this returns before any permission or database work.
            if (!rerate)
                return;
            try
            {
                RerateWorkOrder(parentId, parentType, user, null, null);
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message, ex);
                Log.Error(RE_RATE_ERR_MSG, ex);
                throw;
            }
        }

        private static void RerateWorkOrder(decimal? parentId, TopLevelEnums.TYPE_SELECTOR parentType, User user,
            IdbUtility syradex = null, IRateOrderService ros = null)
        {
            // The permission is checked again here, so the public overload cannot rerate a parent
            // the user cannot update. Only after this check are the calls below made with elevated
            // privilege.
            if (!CanUpdateParcelParent(parentId, parentType, user))
                return;

            if (syradex == null) syradex = StopAndOrderHelper.syradex;

            switch (parentType)
            {
                case TopLevelEnums.TYPE_SELECTOR.ON_DEMAND:

                    var svc = new OnDemandService(syradex);
                    ros = ros ?? new RateOrderService(syradex);
                    var pays = new DriverPayService(syradex);

                    // Order retrieval, rating, saving and driver pay persistence run in this
                    // order. The pays come from the same rating result that was saved.
                    var order = svc.RetrieveOnDemandOrder(parentId, user.ElevatePrivilege(), false);
                    var returns = ros.GetRateForOrder(order, user.ElevatePrivilege(), null, false, flags);
                    svc.UpdateOnDemandOrder(returns.order as OnDemandOrder, user.ElevatePrivilege(), false, null, false, false, false, true);
                    pays.PersistOrderDriversItemPays(returns.currentDriverPaysForOrder, returns.historicalDriverPaysForOrder, user.ElevatePrivilege());

                    break;

                case TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP:

                    var rsId = parentId.GetValueOrThrowException("route stop ID");
                    var routeSvc = new RatingService(syradex);
                    var rate = routeSvc.CalculateRouteRate((int)rsId, user.ElevatePrivilege(), true);

                    var ratingDbLayer = new RatingDbLayer(syradex);
                    // A route rate update that touches no rows is only logged. Driver pay is still
                    // recalculated below.
                    if (ratingDbLayer.UpdateRouteRate(rate, user.ElevatePrivilege()) == 0)
                        Log.Error(UPDATE_ROUTE_RATE_ERR_MSG);

                    IRouteStopService rsSvc = new RouteStopService(syradex);
                    // parentId was already checked for null above, so .Value cannot throw here.
                    var stop = rsSvc.GetRouteStop((int)parentId.Value, user.ElevatePrivilege());

                    var paySvc = new DriverPayService(syradex);
                    // Posted route pay is refreshed for the stop's route and post date after the
                    // new rate is stored.
                    paySvc.UpdatePostedRoutePay(stop.routeId, stop.postDate);
                    break;
            }
        }

        #endregion

        #region Scanning


        /// <summary>
        /// Calculates the new pieces and/or weight total for an order or the linked
        /// order of a route stop.
        /// </summary>
        /// <param name="user">The user making the request</param>
        /// <param name="pkid">The ID of work order that is parent to the scanned parcels.</param>
        /// <param name="type">The type of work order for the pkid</param>
        /// <param name="piecesOrWeight">Distinguishes calculating work order pieces vs weight</param>
        /// <param name="newVal">The user-input value to use in calculations</param>
        public static Tuple<STANDARD_ORDER_ITEM, int> CalculatePiecesAndWeight(User user, decimal? pkid, TopLevelEnums.TYPE_SELECTOR type,
            STANDARD_ORDER_ITEM piecesOrWeight, int newVal)
        {
            // Any type other than ON_DEMAND is treated as a route stop for the ID and read checks.
            // These run before the type is validated below.
            bool isOnDemand = type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;
            // Throws when pkid is null, naming the kind of ID that was expected.
            var id = pkid.GetValueOrThrowException(isOnDemand ? "order ID" : "route stop ID");

            if (isOnDemand)
                UserAccessChecks.UserCanReadOrder(id, user);
            else
                UserAccessChecks.UserCanReadRouteStop((int)id, user);

            var result = default(Tuple<STANDARD_ORDER_ITEM, int>);
            type.ValidateEnumExists("type (order or route stop)");
            piecesOrWeight.ValidateEnumInSubset(piecesWeightList);

            int newPieces = 0;
            int newWeight = 0;

            var profileSvc = new ProfileService();
            // The calculation method comes from the profile setting for this work order type.
            var calcMethod = profileSvc.GetPiecesWeightCalculationMethod(type);

            var myParams = new List<Parameter>
            {
                new Parameter("@PKID", SqlDbType.Decimal, id),
                new Parameter("@ODRType", SqlDbType.Int, (int)type)
            };

            // This always uses the shared database instance. No caller-supplied one is accepted
            // here.
            using (var ds = syradex.FetchSP(SP_GET_SCANNED_PIECES_WEIGHT, myParams))
            {
                var pwRow = ds?.GetFirstRow();
                var existingPieces = pwRow.GetFromDB(EXISTING_PIECES, 0);
                var existingWeight = pwRow.GetFromDB(EXISTING_WEIGHT, 0);
                var scannedPieces = pwRow.GetFromDB(SCANNED_PIECES, 0);
                var scannedWeight = pwRow.GetFromDB(SCANNED_WEIGHT, 0);

                // -1 means no user value. Take the larger of the stop-level and scanned totals,
                // whatever the profile method is. For example, existing 5 pieces and 7 scanned
                // gives 7.
                if (newVal == -1)
                {
                    newPieces = Math.Max(existingPieces, scannedPieces);
                    newWeight = Math.Max(existingWeight, scannedWeight);
                }
                else
                {
                    // A calculation method not listed here leaves both totals at 0.
                    switch (calcMethod)
                    {
                        case ProfileEnums.PIECES_WEIGHT_CALC_METHOD.INCREASE_ONLY:
                            // Drivers can only raise the total. Existing 10 with a driver entry of
                            // 8 stays 10, while an office user's 8 is used as is. The same newVal
                            // feeds both pieces and weight, but only the one named by
                            // piecesOrWeight is returned.
                            newPieces = user.IsDriver ? Math.Max(existingPieces, newVal) : newVal;
                            newWeight = user.IsDriver ? Math.Max(existingWeight, newVal) : newVal;
                            break;

                        case ProfileEnums.PIECES_WEIGHT_CALC_METHOD.USE_PARCEL_SCANS:
                            newPieces = scannedPieces;
                            newWeight = scannedWeight;
                            break;

                        case ProfileEnums.PIECES_WEIGHT_CALC_METHOD.IGNORE_CHANGES:
                            newPieces = existingPieces;
                            newWeight = existingWeight;
                            break;
                    }
                }

                if (piecesOrWeight == STANDARD_ORDER_ITEM.PIECES)
                    result = new Tuple<STANDARD_ORDER_ITEM, int>(STANDARD_ORDER_ITEM.PIECES, newPieces);
                else
                    result = new Tuple<STANDARD_ORDER_ITEM, int>(STANDARD_ORDER_ITEM.WEIGHT, newWeight);
            }

            return result;
        }
        #endregion
    }
}
