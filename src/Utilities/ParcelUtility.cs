/*
 * Enforces driver permissions and validation rules on parcels and their assignments, and filters
 * assignments of the REQUIREDCOUNT creation type out of parcels and work orders. Stored pieces,
 * weight and master barcode are read through stored procedures on the shared static db and
 * compared with the incoming parcel. Driver option values come from mobile option sets, and some
 * checks also read the global profile. Failed checks throw PermissionDeniedException or
 * DataValidationException. Separate helpers check read or update access to a parcel's parent order
 * or route stop, and map a user type to an assignment creation type.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Extensions;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LordeVan.MiddleTier.Utilities
{
    public static class ParcelUtility
    {
        #region vars

        /// <summary>
        /// Used only by CheckWorkOrderParcelsCreateTypeFour to record the exceptions it swallows.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(ParcelUtility));
        /// <summary>
        /// Built once when the class is first used and shared by every method. If
        /// GetConnectionString throws here, the type initializer fails and every later use of
        /// ParcelUtility throws TypeInitializationException.
        /// </summary>
        private static LordeVan.Utilities.General.Interfaces.IdbUtility db = new LordeVan.Utilities.General.dbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());

        /// <summary>
        /// Stored procedure names for db.FetchSP calls.
        /// </summary>
        public const string SP_DRIVER_ACCESS_PERMISSION = "spWS_RetrieveAccessorialPermissionByDriverId";
        public const string SP_GET_PARCEL_PIECES_AND_WEIGHT = "spWS_RetrievePiecesAndWeightByParcelId";
        public const string SP_DELETE_UNMODIFIED_OVERAGE_PARCELS = "spWS_DeleteUnmodifiedOverageParcels";
        public const string SP_GET_PARCEL_MASTER_BARCODE = "spWS_RetrieveMasterBarcodeByParcelId";

        /// <summary>
        /// Messages passed to the exceptions this class throws.
        /// </summary>
        public const string DRIVER_ACCESSORIAL_MSG = "Driver does not have permission to update accessorials";
        public const string DRIVER_PCS_WT_MSG = "Driver does not have permission to update pieces/weight";
        public const string DRIVER_MASTER_BARCODE_MSG = "Driver does not have permission to create master barcodes";
        public const string CREATION_FOUR_MSG = "Assignment cannot be of creation type 4";

        public const string ERR_NO_PARCEL_TYPE = "Overage parcel must have a Parcel Type. Parcel not created.";
        public const string ERR_NO_STATUS_CODE = "Overage parcel must have a Status Code. Parcel not created.";
        /// <summary>
        /// The {0} placeholder is filled with the requested parcel type id by
        /// ValidateParcelTypeIsAvailable; a null id leaves it blank.
        /// </summary>
        public const string ERR_INVALID_PARCEL_TYPE = "Parcel type {0} does not exist, or is unavailable. Requested action not completed.";
        public const string ERR_NO_REFRIGERATION_TYPE = "A Parcel Refrigeration Type is Required.";

        #endregion

        #region public methods

        /// <summary>
        /// Compares the stored pieces and weight with the incoming values using lifted nullable
        /// comparison. For example, stored (3, 40) against incoming pieces 3 and weight 45 gives
        /// true. If no row is found, both stored values are null, so any non-null incoming value
        /// counts as changed.
        /// </summary>
        public static bool CheckPiecesWeightChanged(Parcel parcel)
        {
            bool pcsWtChanged = false;
            Tuple<int?, int?> dbParcelModel = null;
            dbParcelModel = GetParcelWeightAndPieceCount(parcel.id);

            if (dbParcelModel.Item1 != parcel.pieces || dbParcelModel.Item2 != parcel.weight)
                pcsWtChanged = true;

            return pcsWtChanged;
        }

        /// <summary>
        /// Only drivers are checked; a null user, a null parcel or a non-driver passes. Because
        /// &amp;&amp; short-circuits, the driver's option set is fetched only when the barcode has
        /// actually changed.
        /// </summary>
        public static void ValidateMasterBarcodePermission(User user, Parcel parcel, bool isNew)
        {
            if (user != null && user.IsDriver && parcel != null)
            {
                if (CheckMasterBarcodeChanged(parcel, isNew) && !DriverCanCreateMasterBarcodes(user.GetDriverUserID()))
                    throw new LordeVan.Utilities.General.Exceptions.PermissionDeniedException(DRIVER_MASTER_BARCODE_MSG);
            }
        }

        /// <summary>
        /// Acts only for drivers. A parcel counts as overage when any assignment is FIELDSCAN. It
        /// counts as having a status when any assignment has an exceptionId, and this need not be
        /// the same assignment.
        /// </summary>
        public static void ValidateOverageStatus(User user, Parcel parcel)
        {
            if (user != null && user.IsDriver && parcel != null)
            {
                bool isOverage = false;
                bool hasStatus = false;

                if (parcel.assignments is object)
                {
                    foreach (var pa in parcel.assignments)
                    {
                        if (pa.creationType == ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.FIELDSCAN)
                        {
                            isOverage = true;
                        }

                        if (pa.exceptionId is object)
                        {
                            hasStatus = true;
                        }
                    }
                }

                if (isOverage)
                {
                    bool hasParcelTypeDefault = false;
                    bool requiresStatusCode = false;
                    // Created only for overage parcels, so other parcels never query mobile
                    // options.
                    var svc = new NextstopServices.MobileOptionSetService();

                    // Parcel Type check
                    if (!parcel.type.HasValue)
                    {
                        string parcelTypeVal = svc.GetMobileOptionEntryValue(user, NextstopServices.MobileOptionSetService.MobileOptionEntryName.overageDefaults);
                        // A null or unparsable option value leaves the flag false, so a missing
                        // option never enforces the rule.
                        bool.TryParse(parcelTypeVal, out hasParcelTypeDefault);
                        if (hasParcelTypeDefault)
                        {
                            throw new LordeVan.Utilities.General.Exceptions.DataValidationException(ERR_NO_PARCEL_TYPE);
                        }
                    }

                    // Status Code check
                    if (!hasStatus)
                    {
                        string statusCodeVal = svc.GetMobileOptionEntryValue(user, NextstopServices.MobileOptionSetService.MobileOptionEntryName.requireParcelStatusCode);
                        // Same parsing rule as above: only a value that parses as true makes a
                        // status code mandatory.
                        bool.TryParse(statusCodeVal, out requiresStatusCode);
                        if (requiresStatusCode)
                        {
                            throw new LordeVan.Utilities.General.Exceptions.DataValidationException(ERR_NO_STATUS_CODE);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only when the user is a driver and the request header names the CXTWCF calling
        /// application. It throws only when three things hold: the global profile enables
        /// refrigeration, the parcel's type marks refrigeration REQUIRED, and the parcel has no
        /// refrigeration value. A parcel without a type passes.
        /// </summary>
        public static void ValidateRefrigeration(User user, Parcel parcel)
        {
            bool callingAppIsMobile = RequestHeaderUtility.CallingApplicationMatches(RequestHeaderUtility.CallingApplication.CXTWCF);
            if (user.IsDriver && callingAppIsMobile)
            {
                var profSvc = new NextstopServices.ProfileService();
                GlobalProfile profile = profSvc.GetGlobalProfile(true);
                bool isParcelRefrigerationEnabled = profile.isParcelRefrigerationEnabled;
                if (parcel.type.HasValue)
                {
                    var parcelTypeSvc = new NextstopServices.ParcelTypeService();
                    ParcelType parcelType = parcelTypeSvc.Get(parcel.type.Value, user);
                    if (isParcelRefrigerationEnabled && parcelType.refrigerationEnforcement == ParcelEnums.DATA_ENFORCEMENT_OPTIONS.REQUIRED)
                        if (!parcel.refrigeration.HasValue)
                            throw new LordeVan.Utilities.General.Exceptions.DataValidationException(ERR_NO_REFRIGERATION_TYPE);
                }
            }
        }

        /// <summary>
        /// Users allowed to update pieces and weight skip all checks. For an existing parcel (id
        /// &gt; 0), any difference from the stored values is denied. For a new parcel, any positive
        /// pieces or weight is denied: pieces 0 and weight 0 passes, while pieces 2 throws.
        /// </summary>
        public static void CheckPiecesWeightPermission(User user, Parcel parcel)
        {
            bool pcsWtChanged = false;
            Tuple<int?, int?> dbParcelModel = null;
            if (!user.CanUpdatePiecesWeight())
            {
                if (parcel.id > 0)
                {
                    dbParcelModel = GetParcelWeightAndPieceCount(parcel.id);
                    if (dbParcelModel.Item1 != parcel.pieces || dbParcelModel.Item2 != parcel.weight)
                        pcsWtChanged = true;
                }
                else
                {
                    if (parcel.pieces > 0 || parcel.weight > 0)
                        pcsWtChanged = true;
                }

                if (pcsWtChanged)
                    throw new LordeVan.Utilities.General.Exceptions.PermissionDeniedException(DRIVER_PCS_WT_MSG);
            }
        }

        /// <summary>
        /// True only for the REQUIREDCOUNT creation type.
        /// </summary>
        public static bool HasCreationTypeFour(ParcelAssignment parcelAssign)
        {
            if (parcelAssign.creationType == ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.REQUIREDCOUNT)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Throws instead of returning, for callers that must reject such an assignment outright.
        /// </summary>
        public static void CheckAssignment(ParcelAssignment parcelAssign)
        {
            bool has4 = HasCreationTypeFour(parcelAssign);
            if (has4)
                throw new LordeVan.Utilities.General.Exceptions.DataValidationException(CREATION_FOUR_MSG);
        }

        public static void CheckCreationType(ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE creationType)
        {
            if (creationType == ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.REQUIREDCOUNT)
                throw new LordeVan.Utilities.General.Exceptions.DataValidationException(CREATION_FOUR_MSG);
        }

        /// <summary>
        /// Returns a new array in the original order without REQUIREDCOUNT assignments. Null or
        /// empty input yields an empty array, not null.
        /// </summary>
        public static ParcelAssignment[] FilterAssignCreationTypeFour(ParcelAssignment[] parcelAssignList)
        {
            IList<ParcelAssignment> tmpAssignList = new List<ParcelAssignment>();

            if (parcelAssignList is object && parcelAssignList.Length > 0)
            {
                foreach (var assign in parcelAssignList)
                {
                    if (!HasCreationTypeFour(assign))
                        tmpAssignList.Add(assign);
                }
            }

            return tmpAssignList.ToArray();
        }

        /// <summary>
        /// Replaces each parcel's assignments array in place. Parcels with no assignments are kept,
        /// and parcels left with none after filtering are dropped. For example, A holding only a
        /// REQUIREDCOUNT assignment and B holding none gives just B. Null or empty input returns an
        /// empty Parcels without throwing.
        /// </summary>
        public static Parcels FilterParcelsCreationTypeFour(Parcels parcels)
        {
            Parcels results = new Parcels();
            if (parcels is object && parcels.Count > 0)
            {
                results = new Parcels();
                foreach (var parcel in parcels)
                {
                    if (parcel.assignments is object && parcel.assignments.Length > 0)
                    {
                        parcel.assignments = FilterAssignCreationTypeFour(parcel.assignments);
                        if (parcel.assignments.Length > 0)
                            results.Add(parcel);
                    }
                    else
                        results.Add(parcel);
                }
                // Reached only for non-empty input, so the exception means every parcel was
                // dropped by filtering.
                if (results.Count == 0)
                {
                    throw new LordeVan.Utilities.General.Exceptions.DataValidationException(CREATION_FOUR_MSG);
                }
            }

            return results;
        }

        /// <summary>
        /// A null parcel is returned as null, and a parcel without assignments is returned
        /// unchanged. If filtering removes every assignment, the method throws instead of returning
        /// an empty parcel.
        /// </summary>
        public static Parcel FilterParcelCreationTypeFour(Parcel parcel)
        {
            if (parcel is object)
            {
                if (parcel.assignments is object && parcel.assignments.Length > 0)
                {
                    parcel.assignments = FilterAssignCreationTypeFour(parcel.assignments);
                    if (parcel.assignments.Length == 0)
                    {
                        throw new LordeVan.Utilities.General.Exceptions.DataValidationException(CREATION_FOUR_MSG);
                    }
                }
            }

            return parcel;
        }

        /// <summary>
        /// Keeps each work order whose parcels survive filtering. A work order whose filter throws
        /// any exception, including the all-filtered DataValidationException, is logged at debug
        /// level and left out. A work order with null parcels is kept, with parcels set to an empty
        /// Parcels. Null or empty input gives an empty result.
        /// </summary>
        public static WorkOrders CheckWorkOrderParcelsCreateTypeFour(WorkOrders workOrders)
        {
            WorkOrders results = new WorkOrders();
            if (workOrders?.Count > 0)
            {
                foreach (var wo in workOrders)
                {
                    try
                    {
                        wo.parcels = FilterParcelsCreationTypeFour(wo.parcels);
                        results.Add(wo);
                    }
                    catch (Exception e)
                    {
                        _log.Debug(e.Message, e);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Targets only FIELDSCAN assignments that were never scanned. With a null assignment,
        /// scannedWhen compares equal to null but creationType does not equal FIELDSCAN, so the
        /// method returns false without calling the database.
        /// </summary>
        public static bool DeleteAccidentalParcelScans(ParcelAssignment updatedAssignment)
        {
            bool success = false;
            if (updatedAssignment?.scannedWhen == null && updatedAssignment?.creationType == ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.FIELDSCAN)
            {
                // The stored procedure reports its outcome through this output parameter, not
                // through a result set.
                var success_param = LordeVan.Utilities.General.SqlParameterHelper.createSqlParameter("Success", SqlDbType.Bit, ParameterDirection.Output);
                var sqlParams = new System.Collections.Generic.List<System.Data.SqlClient.SqlParameter>
            {
                LordeVan.Utilities.General.SqlParameterHelper.createSqlParameter("PA_PKID", SqlDbType.Int, updatedAssignment.id),
                success_param
            };
                using (var ds = db.FetchSP(SP_DELETE_UNMODIFIED_OVERAGE_PARCELS, sqlParams))
                {
                    // Read after FetchSP has run; a DBNull output counts as failure.
                    success = success_param.Value is DBNull ? false : (bool)success_param.Value;
                }
            }
            return success;
        }

        /// <summary>
        /// The check runs when a type id is supplied or the global profile requires one for orders.
        /// It fails when no customer parcel type id matches. An empty customer list always fails,
        /// because All on an empty sequence is true. A null id under the profile rule fails unless
        /// some customer type id compares equal to null.
        /// </summary>
        public static void ValidateParcelTypeIsAvailable(byte? parcelTypeId, int custId)
        {
            var ProfileServ = new NextstopServices.ProfileService();
            GlobalProfile globalProf = ProfileServ.GetGlobalProfile(true);
            if (parcelTypeId.HasValue || globalProf.requireParcelTypeForOrders)
            {
                var parcelTypeServ = new NextstopServices.ParcelTypeService();
                ParcelTypes custTypes = parcelTypeServ.GetCustomerParcelTypes(custId);
                if (custTypes.All(x => x.id != parcelTypeId))
                    throw new LordeVan.Utilities.General.Exceptions.DataValidationException(string.Format(ERR_INVALID_PARCEL_TYPE, parcelTypeId));
            }
        }

        public static void ValidateUserCanReadParcelParent(Parcel parcel, User user)
        {
            ValidateUserCanReadParcelParent(parcel.parentId, parcel.parentType, user);
        }

        public static void ValidateUserCanReadParcelParent(ParcelAssignment assignment, User user)
        {
            ValidateUserCanReadParcelParent(assignment.parcelParentId, assignment.parcelParentType, user);
        }

        /// <summary>
        /// Does nothing when the parent id or the parent type is missing, or when the type is
        /// neither ON_DEMAND nor ROUTE_STOP. For orders, XD users must also pass the order-parcels
        /// view check.
        /// </summary>
        public static void ValidateUserCanReadParcelParent(decimal? parentId, TopLevelEnums.TYPE_SELECTOR? parentType, User user)
        {
            if (!parentId.HasValue)
            {
                return;
            }
            if (!parentType.HasValue)
            {
                return;
            }
            if (parentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
            {
                NextstopServices.PermissionChecks.UserAccessChecks.UserCanReadOrder(parentId, user, true, false);
                if (user.IsXdUser)
                    NextstopServices.PermissionChecks.UserAccessChecks.UserCanViewOrderParcels(user);
            }
            if (parentType == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
            {
                // Route stop ids are int, so the decimal id is cast. An out-of-range value throws
                // OverflowException, and any fractional part is truncated.
                NextstopServices.PermissionChecks.UserAccessChecks.UserCanReadRouteStop((int)parentId.Value, user);
            }
        }

        public static void ValidateUserCanUpdateParcelParent(Parcel parcel, User user)
        {
            ValidateUserCanUpdateParcelParent(parcel.parentId, parcel.parentType, user);
        }

        public static void ValidateUserCanUpdateParcelParent(ParcelAssignment assignment, User user)
        {
            ValidateUserCanUpdateParcelParent(assignment.parcelParentId, assignment.parcelParentType, user);
        }

        /// <summary>
        /// Same early returns and parent-type dispatch as the read overload above, but it runs the
        /// update checks and has no extra XD user step.
        /// </summary>
        public static void ValidateUserCanUpdateParcelParent(decimal? parentId, TopLevelEnums.TYPE_SELECTOR? parentType, User user)
        {
            if (!parentId.HasValue)
            {
                return;
            }
            if (!parentType.HasValue)
            {
                return;
            }
            if (parentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                NextstopServices.PermissionChecks.UserAccessChecks.UserCanUpdateOrder(parentId, user, false);
            if (parentType == TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP)
                NextstopServices.PermissionChecks.UserAccessChecks.UserCanUpdateRouteStop((int)parentId.Value, user);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the first column of the first row. It returns null when there is no dataset, no
        /// row, or a DBNull value.
        /// </summary>
        private static string GetParcelMasterBarcode(int parcelId)
        {
            string masterBarcode = null;

            var parameters = new List<LordeVan.Utilities.General.Parameter>() { new LordeVan.Utilities.General.Parameter("@ParcelId", SqlDbType.Int, parcelId) };

            using (var ds = db.FetchSP(SP_GET_PARCEL_MASTER_BARCODE, parameters))
            {
                DataRow dr = ds?.GetFirstRow();

                if (dr is object)
                    masterBarcode = dr[0] is DBNull ? null : dr[0].ToString();
            }

            return masterBarcode;
        }

        /// <summary>
        /// Item1 is pieces and Item2 is weight, taken from the first two columns of the first row.
        /// Both are null when nothing is returned. The columns must hold int values for the
        /// unboxing casts to succeed.
        /// </summary>
        private static Tuple<int?, int?> GetParcelWeightAndPieceCount(int parcelId)
        {
            int? pieces = null;
            int? weight = null;

            var parameters = new List<LordeVan.Utilities.General.Parameter>() { new LordeVan.Utilities.General.Parameter("@PKID", SqlDbType.Int, parcelId) };

            using (var ds = db.FetchSP(SP_GET_PARCEL_PIECES_AND_WEIGHT, parameters))
            {
                DataRow dr = ds?.GetFirstRow();

                if (dr is object)
                {
                    pieces = dr[0] is DBNull ? (int?)null : (int?)dr[0];
                    weight = dr[1] is DBNull ? (int?)null : (int?)dr[1];
                }
            }

            return new Tuple<int?, int?>(pieces, weight);
        }

        /// <summary>
        /// Looks up the createMasterBarcodes entry by comparing entry names with the enum member's
        /// ToString. A missing option set, entry list or entry, or an actualVal that does not
        /// parse, all give false.
        /// </summary>
        private static bool DriverCanCreateMasterBarcodes(int driverId)
        {
            bool canCreate = false;
            var svc = new NextstopServices.MobileOptionSetService();
            MobileOptionSet optionSet = svc.GetMobileOptionSetByDriverId(driverId, false);

            if (optionSet != null && optionSet.mobileOptionEntries != null && optionSet.mobileOptionEntries.Count > 0)
            {
                var option = optionSet.mobileOptionEntries.FirstOrDefault(x => x.name == NextstopServices.MobileOptionSetService.MobileOptionEntryName.createMasterBarcodes.ToString());
                if (option != null)
                    bool.TryParse(option.actualVal, out canCreate);
            }

            return canCreate;
        }

        /// <summary>
        /// A new parcel counts as changed when it carries any non-empty master id. An existing
        /// parcel is compared with the stored value by string inequality, so a stored null against
        /// an incoming empty string counts as changed.
        /// </summary>
        private static bool CheckMasterBarcodeChanged(Parcel parcel, bool isNew)
        {
            if (isNew)
                return !string.IsNullOrEmpty(parcel.customerMasterParcelId);
            else
            {
                string dbMasterBarcode = GetParcelMasterBarcode(parcel.id);
                return (dbMasterBarcode != parcel.customerMasterParcelId);
            }
        }

        /// <summary>
        /// Inet and Dispatcher users keep the proposed type, or get CLIENT_INITIATED when none is
        /// given. For drivers, ASN and XDISPATCH are rewritten to FIELDSCAN, and otherwise the
        /// proposed type is kept or DRIVER_INITIATED is used. Any other user type is denied.
        /// </summary>
        public static ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE GetParcelCreationType(User user, ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE? proposedCreationType = null)
        {
            switch (user.userType)
            {
                case User.UserType.Inet:
                case User.UserType.Dispatcher:
                    {
                        return (ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE)(proposedCreationType ?? ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.CLIENT_INITIATED);
                    }

                case User.UserType.Driver:
                    {
                        if (proposedCreationType == ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.ASN || proposedCreationType == ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.XDISPATCH)
                            return ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.FIELDSCAN;
                        else
                            return (ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE)(proposedCreationType ?? ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE.DRIVER_INITIATED);
                    }

                default:
                    {
                        throw new LordeVan.Utilities.General.Exceptions.PermissionDeniedException("Not a valid user type.");
                    }
            }
        }

        #endregion
    }
}
