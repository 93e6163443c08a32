/*
 * Assigns a driver to an on-demand order. The public entry point checks permissions and runs a
 * chain of dispatch validations: dispatch flag, existing assignments, GPS, capabilities, and
 * expired vehicle and worker documents. Each failed check throws a DataValidationException, and
 * most can be skipped with a matching bypass flag. If the driver email carries the @ROWS marker,
 * the order is first placed on a remote service through a SOAP POST; otherwise the order type's
 * send-to-driver rule is applied. The lower-level overload then deletes or repoints existing
 * driver rows according to the assignment type and the pay lock, adds the new driver, splits the
 * remaining percent evenly, creates missing pay lines, may send a dispatch message and stamps the
 * dispatched time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.RatingServices;
using LordeVan.MiddleTier.Utilities;
using log4net;
using static LordeVan.MiddleTier.Enums.DriverEnums;
using static LordeVan.MiddleTier.Enums.ProfileEnums;
using static LordeVan.MiddleTier.Enums.TopLevelEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Its only instance state is the four readonly services, so every call reloads the order and
    /// its driver rows itself rather than relying on anything cached between calls.
    /// </summary>
    public class AssignDriverService : IAssignDriverService
    {
        /// <summary>
        /// Stored procedure that records a driver row being removed; InsertOrderDriverDeletionAudit
        /// calls it before the row is deleted.
        /// </summary>
        private const string SP_INSERT_ORDER_DRIVER_DELETE_AUDIT = "spWS_InsertOrderDriverDeleteAudit";
        /// <summary>
        /// These public texts become DataValidationException messages. Each warning variant names
        /// the AssignDriver parameter that suppresses it. The ENFORCE capability text names no
        /// bypass, because that level throws whatever the flag says. Placeholders are filled with
        /// order ids, driver ids and causes joined by MULTIPLE_ERROR_CAUSE_SEPARATOR.
        /// </summary>
        public const string SEND_TO_DRIVER_PROMPT_ERR_FMT = "Warning! This order type is set up for a dispatch prompt before sending a message to the driver. Are you sure you would like to proceed and send this as a dispatch message to driver {0} - Bypass by setting (dispatchMessageWarningBypass) to 'true'.";
        public const string DISPATCH_FLAG_ERR = "Warning! You are attempting to assign an order that has an active dispatch flag. Would you like to proceed? - Bypass by setting (dispatchFlagWarningBypass) to 'true'";
        public const string ORDER_ALREADY_ASSIGNED_PAY_LOCKED_ERR_FMT = "Order {0} is already assigned to driver(s) {1}. Driver pay is locked for this order. To reassign to driver {2}, set assignmentType to 'REASSIGN'.";
        public const string ORDER_ALREADY_ASSIGNED_ERR_FMT = "Order {0} is already assigned to driver(s) {1}. To split this order with driver {2}, set assignmentType to 'SPLIT'. To remove all other drivers and reassign to driver {2}, set assignmentType to 'REASSIGN'.";
        public const string GPS_DISABLED_ERR_FMT = "Warning! This driver does not have GPS enabled and is unable to perform actions on their mobile device. Are you sure you want to proceed? - Bypass by setting (gpsWarningBypass) to 'true'";
        public const string DRIVER_DOES_NOT_HAVE_CAPABILITIES_WARN_ERR_FMT = "Warning! You are attempting to dispatch a job to Driver {0} who does not have the following required capabilities: {1}. Would you like to proceed? - Bypass by setting (capabilitiesWarningBypass) to 'true'.";
        public const string DRIVER_DOES_NOT_HAVE_CAPABILITIES_ENFORCE_ERR_FMT = "Warning! You are attempting to dispatch a job to Driver {0} who does not have the following required capabilities: {1}";
        public const string DRIVER_HAS_AN_EXPIRED_DOCUMENT_ERR_FMT = "Warning! You are attempting to dispatch to a driver whose associated human resource record has an expired {0}. ";
        public const string VEHICLE_HAS_AN_EXPIRED_DOCUMENT_ERR_FMT = "Warning! You are attempting to dispatch to a driver whose associated vehicle has an expired {0}. ";
        public const string BYPASS_CRITICAL_DATES_WARNING = "Would you like to proceed? - Bypass by setting (criticalDatesWarningBypass) to 'true'.";
        public const string ROUTE_REASSIGN_CANNOT_BE_USED_FOR_ORDERS = "ROUTE_REASSIGN is not an allowed option for order driver assignments.";
        /// <summary>
        /// Document names that CheckCriticalDate collects and that are joined into the
        /// expired-document messages. Vehicle and worker insurance share the same wording, so only
        /// the message prefix tells them apart.
        /// </summary>
        public const string VEHICLE_LICENSE_REGISTRATION = "license registration";
        public const string VEHICLE_INSURANCE_POLICY = "insurance policy";
        public const string WORKER_DRIVERS_LICENSE = "drivers license";
        public const string WORKER_INSURANCE_POLICY = "insurance policy";
        public const string WORKER_IMMIGRATION_CARD = "immigration card";
        public const string WORKER_CONTRACT = "contract";
        public const string WORKER_DOT_PHYSICAL = "DOT physical";
        public const string WORKER_DRIVING_RECORD = "driving record";
        public const string WORKER_LAST_REVIEW = "last review";
        public const string WORKER_NEXT_REVIEW = "next review";
        public const string WORKER_LAST_WORK_DAY = "last work day";

        /// <summary>
        /// Accumulator for one validation run. The profile supplies the global enforcement level,
        /// enforceDate is the cutoff, and the bypass flag silences WARN-level dates. The two lists
        /// gather the names of expired vehicle and worker documents so they can be reported in one
        /// combined message.
        /// </summary>
        private struct CriticalDateContext
        {
            public GlobalProfile profile;
            public DateTime enforceDate;
            public bool criticalDatesBypass;
            public List<string> vehicleErrors;
            public List<string> hrErrors;
        }

        /// <summary>
        /// Used for the retry warnings in SendToRows and for pay errors that EqualizeDriverPercents
        /// swallows.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(AssignDriverService));
        private const string SP_SELECT_REMOTE_ORDERS = "spWS_SelectRemoteOrdersByLocalOrderId";
        private const string SP_INSERT_REMOTE_ORDER = "spWS_InsertRemoteOrder";
        /// <summary>
        /// Marker in a driver's email address that routes the order to the remote service instead
        /// of a local dispatch. AssignDriver tests for it against the upper-cased address, and
        /// SendToRows strips it out to get the service URI.
        /// </summary>
        public const string ROWS_SUFFIX = "@ROWS";
        private const string XML_NODE_FMT = "<{0}>{1}</{0}>";
        /// <summary>
        /// Message formats for the remote call. The retry texts assume the three-attempt loop in
        /// SendToRows, so the two must be changed together.
        /// </summary>
        private const string UNKNOWN_ROWS_ERROR = "Successfully reached '{0}' but an unknown error occured and no order confirmation was received";
        private const string ROWS_ERROR = "An error was encountered when trying to reach '{0}'";
        private const string ROWS_UNREACHABLE = "Unable to reach '{0}' service after 3 tries.";
        private const string ROWS_UNREACHABLE_ATTEMPT = "Attempt {0} of 3: Unable to reach '{1}'. {2}";
        public const string ORDER_ALREADY_DISPATCHED_TO_ROWS_ERR = "This order has already been remotely dispatched";
        private const string DRIVER_NOT_CONFIGURED_ERR_FMT = "Driver {0} is not configured for ROWS";
        public const string DRIVER_PARTIALLY_CONFIGURED_FOR_ROWS_ERR_FMT = "Driver {0} is only partially configured for ROWS";
        /// <summary>
        /// Suffixes marking mobile-app and tracking drivers. Their addresses skip the PROMPT
        /// order-type rule, and the overload sends them no dispatch message.
        /// </summary>
        private const string XTRACKING_SUFFIX = "@XTRACKING";
        private const string XMOBILE_SUFFIX = "@XMOBILE";

        /// <summary>
        /// Holds the StringBuilder that BuildRowsOrderData fills. It is passed by ref to
        /// AppendXmlNode so that every append lands in the same buffer.
        /// </summary>
        private struct RowsRequestContext
        {
            public StringBuilder xmlRequest;
        }

        /// <summary>
        /// Multiple errors are appended to existing errors, separated by this String.
        /// </summary>
        public const string MULTIPLE_ERROR_CAUSE_SEPARATOR = " / ";

        /// <summary>
        /// Replaces &amp;, &lt;, &gt; and the apostrophe with entities. The ampersand is handled
        /// first so the entities added by the later replacements are not escaped again; double
        /// quotes are left unchanged. Example: a&lt;b&amp;c becomes a&amp;lt;b&amp;amp;c. A null
        /// argument would throw, which is why AppendXmlNode substitutes an empty string for null
        /// values.
        /// </summary>
        internal static String EscapeXml(String value)
        {
            value = value.Replace("&", "&amp;");
            value = value.Replace("<", "&lt;");
            value = value.Replace(">", "&gt;");
            value = value.Replace("'", "&#39;");
            return value;
        }
        /// <summary>
        /// Escapes twice. The value is escaped once so it is valid inside the inner PlaceOrder
        /// document. The whole node is escaped again because that inner document travels as text
        /// inside the outer xmlData element. Example: value A&amp;B becomes
        /// &lt;n&gt;A&amp;amp;B&lt;/n&gt;, then &amp;lt;n&amp;gt;A&amp;amp;amp;B&amp;lt;/n&amp;gt;;
        /// parsing the outer document restores the singly escaped inner form.
        /// </summary>
        private static void AppendXmlNode(String format, String node, String value, ref RowsRequestContext request)
        {
            String fmn = string.Format(format, node, EscapeXml(value ?? String.Empty));
            request.xmlRequest.AppendLine(EscapeXml(fmn));
        }

        /// <summary>
        /// Returns false only when a present date is before the cutoff under ENFORCE. A WARN-level
        /// hit records the description but still returns true. A null date, an IGNORE level, or
        /// WARN with the bypass set records nothing. The result feeds the caller's
        /// okToProceedEnforcement, which decides whether the bypass hint is added to the message.
        /// </summary>
        private static bool CheckCriticalDate(DateTime? date, CRITICAL_DATE_ENFORCEMENT_LEVEL individualEnforcementLevel, string dateDescription, bool isVehicle, ref CriticalDateContext context)
        {
            bool retVal = true;
            if (date.HasValue)
            {
                // Stays IGNORE when the per-document level matches none of the four cases, so an
                // unrecognised level never blocks.
                var enforcementLevel = ENFORCEMENT_LEVEL.IGNORE;
                switch (individualEnforcementLevel)
                {
                    // Defers to the profile's checkDispatchDates. This is why the context's
                    // profile must be loaded before the first date check.
                    case CRITICAL_DATE_ENFORCEMENT_LEVEL.USE_GLOBAL_OPTION:
                        enforcementLevel = context.profile.checkDispatchDates;
                        break;
                    case CRITICAL_DATE_ENFORCEMENT_LEVEL.WARN:
                        enforcementLevel = ENFORCEMENT_LEVEL.WARN;
                        break;
                    case CRITICAL_DATE_ENFORCEMENT_LEVEL.ENFORCE:
                        enforcementLevel = ENFORCEMENT_LEVEL.ENFORCE;
                        break;
                    case CRITICAL_DATE_ENFORCEMENT_LEVEL.IGNORE:
                        enforcementLevel = ENFORCEMENT_LEVEL.IGNORE;
                        break;
                }
                // Example with enforceDate set to tomorrow and a date of yesterday: at WARN the
                // date is recorded only when the bypass is false; at ENFORCE it is recorded and
                // blocks regardless of the bypass. A date equal to today is also before the
                // cutoff.
                if (date.Value < context.enforceDate && (enforcementLevel == ENFORCEMENT_LEVEL.ENFORCE || (enforcementLevel == ENFORCEMENT_LEVEL.WARN && context.criticalDatesBypass == false)))
                {
                    if (isVehicle)
                        context.vehicleErrors.Add(dateDescription);
                    else
                        context.hrErrors.Add(dateDescription);

                    if (enforcementLevel == ENFORCEMENT_LEVEL.ENFORCE)
                        retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Shared data access; the default services built in the constructor use this same
        /// instance.
        /// </summary>
        private readonly IdbUtility db;
        private readonly IOrderDriversItemPayService odipService;
        private readonly IOnDemandService onDemandSvc;
        private readonly IDriverPayService driverPaySvc;


        /// <summary>
        /// Builds a dbUtility from the business-logic connection string and lets the other
        /// constructor supply default services.
        /// </summary>
        public AssignDriverService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {

        }

        /// <summary>
        /// Each optional service falls back to a concrete implementation over the given db, so any
        /// subset can be replaced with a substitute.
        /// </summary>
        public AssignDriverService(IdbUtility db, IOrderDriversItemPayService odipService = null, IOnDemandService onDemandSvc = null, IDriverPayService driverPaySvc = null)
        {
            this.db = db;
            this.odipService = odipService ?? new OrderDriversItemPayService(db);
            this.driverPaySvc = driverPaySvc ?? new DriverPayService(db);
            this.onDemandSvc = onDemandSvc ?? new OnDemandService(db);
        }

        public void AssignDriver(decimal? orderId, int driverId, string driverEmail, User user, ASSIGNMENT_TYPE? assignmentType, bool dispatchFlagWarningBypass = false, bool gpsWarningBypass = false, bool capabilitiesWarningBypass = false, bool criticalDatesWarningBypass = false, bool dispatchMessageWarningBypass = false)
        {
            // Basic Validation
            ValidationUtility.ValidateArgumentNonNull(orderId, "orderId");
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // Permission is checked before the order is loaded or any rule is evaluated.
            UserAccessChecks.UserCanUpdateOrder(orderId, user);

            var order = onDemandSvc.RetrieveOnDemandOrder(orderId, user);

            // Throws at the first failing group. No driver rows have been changed at this point,
            // so a rejected request leaves the assignment as it was.
            ValidateDriverAssignmentRequest(order, driverId, assignmentType, user, dispatchFlagWarningBypass, gpsWarningBypass, capabilitiesWarningBypass, criticalDatesWarningBypass);

            // An empty email skips both the remote path and the order-type rule, and the overload
            // then sends no dispatch message.
            string finalDriverEmail = driverEmail;
            if (!string.IsNullOrEmpty(driverEmail))
            {
                string upperDriverEmail = driverEmail.ToUpper();
                // The remote dispatch happens before the local assignment, so if SendToRows
                // throws, the driver is not assigned locally. The email is passed on unchanged,
                // and the overload's own @ROWS test keeps it from triggering a dispatch message.
                if (upperDriverEmail.Contains(ROWS_SUFFIX))
                {
                    SendToRows(orderId, driverId, driverEmail, user);
                }
                else
                {
                    var orderTypeService = new OrderTypeService();
                    var orderType = orderTypeService.Get(order.orderType, user.ElevatePrivilege());

                    // NEVER blanks the email, so the driver is assigned but gets no message.
                    // PROMPT requires dispatchMessageWarningBypass unless the address is a mobile
                    // or tracking one. Any other setting keeps the email as given.
                    switch (orderType.sendToDriver)
                    {
                        case OrderTypeEnums.SEND_TO_DRIVER.NEVER:
                            finalDriverEmail = string.Empty;
                            break;
                        case OrderTypeEnums.SEND_TO_DRIVER.PROMPT:
                            if (!dispatchMessageWarningBypass && !upperDriverEmail.Contains(XMOBILE_SUFFIX) && !upperDriverEmail.Contains(XTRACKING_SUFFIX))
                                throw new DataValidationException(string.Format(SEND_TO_DRIVER_PROMPT_ERR_FMT, driverId));
                            break;
                    }
                }
            }

            // prevDriverId takes its default of 0, which only matters for ROUTE_REASSIGN.
            AssignDriver(orderId, driverId, finalDriverEmail, user, assignmentType, null);
        }

        /// <summary>
        /// Checks run in a fixed order: dispatch flag, existing assignments, GPS, capabilities,
        /// then critical dates. Every date is evaluated before anything is thrown, so one message
        /// can list all expired documents.
        /// </summary>
        private void ValidateDriverAssignmentRequest(OnDemandOrder order, int newDriverId, ASSIGNMENT_TYPE? assignmentType, User user, bool dispatchFlagBypass, bool gpsBypass, bool capabilitiesBypass, bool criticalDatesBypass)
        {
            var dateCheck = new CriticalDateContext();
            dateCheck.criticalDatesBypass = criticalDatesBypass;

            // Any positive dispatchFlag blocks the assignment unless it is bypassed.
            if (order.dispatchFlag > 0 && !dispatchFlagBypass)
                throw new DataValidationException(DISPATCH_FLAG_ERR);

            var drivers = onDemandSvc.RetrieveOnDemandDrivers(order.id, user);
            // An order with no driver rows needs no assignment type. When rows exist, a pay-locked
            // order accepts only REASSIGN and an unlocked one accepts REASSIGN or SPLIT; a null
            // type fails both. The message lists the ids of the existing rows.
            if (drivers.IsNullOrEmpty() == false)
            {
                if (!string.IsNullOrEmpty(order.driverPayLockedBy))
                {
                    if (assignmentType != ASSIGNMENT_TYPE.REASSIGN)
                    {
                        var tmpVal = string.Format(ORDER_ALREADY_ASSIGNED_PAY_LOCKED_ERR_FMT, order.id, string.Join(", ", drivers.Select(x => x.id)), newDriverId);
                        throw new DataValidationException(tmpVal);
                    }
                }
                else if (assignmentType != ASSIGNMENT_TYPE.REASSIGN && assignmentType != ASSIGNMENT_TYPE.SPLIT)
                {
                    var tmpVal = string.Format(ORDER_ALREADY_ASSIGNED_ERR_FMT, order.id, string.Join(", ", drivers.Select(x => x.id)), newDriverId);
                    throw new DataValidationException(tmpVal);
                }
            }

            // When bypassed, the GPS check is skipped entirely, including its active-driver and
            // mobile-option lookups.
            if (!gpsBypass)
                CheckDriverMobileGpsRequired(newDriverId, user);

            var ps = new ProfileService();
            // Loaded into the context here because both the capability level below and the global
            // date option read it.
            dateCheck.profile = ps.GetGlobalProfile();

            var ds = new LordeVan.MiddleTier.NextstopServices.Driver.DriverService();
            var driver = ds.Get(newDriverId, user.ElevatePrivilege());

            // Skipped when the profile level is IGNORE. Items whose itemId is one of the six
            // general capabilities never count as missing; every other item must appear in the
            // driver's allowed capability item ids. Missing items are reported by their
            // description.
            if (dateCheck.profile.driverCapabilitiesLevel != ProfileEnums.ENFORCEMENT_LEVEL.IGNORE)
            {
                var missingCapabilities = new List<string>();
                var allowedGeneralCapabilitytEnumValues = new List<int>
                {
                    (int)ItemEnums.GENERAL_CAPABILITIES.TRACTOR_TRAILER,
                    (int)ItemEnums.GENERAL_CAPABILITIES.DOOR_TO_DOOR,
                    (int)ItemEnums.GENERAL_CAPABILITIES.REFRIGERATED,
                    (int)ItemEnums.GENERAL_CAPABILITIES.HEADS_UP,
                    (int)ItemEnums.GENERAL_CAPABILITIES.AIR_RIDE,
                    (int)ItemEnums.GENERAL_CAPABILITIES.CLOSE_UP
                };

                // Replaces order.items with a fresh load. The order object belongs to this request
                // only, so the replacement affects nothing beyond this check.
                order.items = onDemandSvc.RetrieveOnDemandItems(order.id, user, false);
                foreach (OrderItem item in order.items)
                {
                    // Verify order item capabilities are not a general capability and nor existing within the driver capabilities collection
                    if (!allowedGeneralCapabilitytEnumValues.Exists(x => x == item.itemId) && !driver.allowedCapabilityItemIds.Exists(x => x == item.itemId))
                        missingCapabilities.Add(item.itemDescription);
                }

                // WARN throws unless capabilitiesBypass is set, ENFORCE throws regardless, and any
                // other level passes. Example: missing Liftgate and Pallet Jack produces the cause
                // list "Liftgate / Pallet Jack".
                if (!missingCapabilities.IsNullOrEmpty())
                {
                    if (dateCheck.profile.driverCapabilitiesLevel == ProfileEnums.ENFORCEMENT_LEVEL.WARN && capabilitiesBypass == false)
                    {
                        var errMsg = string.Format(DRIVER_DOES_NOT_HAVE_CAPABILITIES_WARN_ERR_FMT, newDriverId, String.Join(MULTIPLE_ERROR_CAUSE_SEPARATOR, missingCapabilities));
                        throw new DataValidationException(errMsg);
                    }
                    else if (dateCheck.profile.driverCapabilitiesLevel == ProfileEnums.ENFORCEMENT_LEVEL.ENFORCE)
                    {
                        var errMsg = string.Format(DRIVER_DOES_NOT_HAVE_CAPABILITIES_ENFORCE_ERR_FMT, newDriverId, String.Join(MULTIPLE_ERROR_CAUSE_SEPARATOR, missingCapabilities));
                        throw new DataValidationException(errMsg);
                    }
                }
            }

            // The cutoff is tomorrow's date in the system time zone, so anything dated today or
            // earlier counts as expired.
            var today = TimezoneService.GetSyradexNow().Date;
            dateCheck.enforceDate = today.AddDays(1);

            dateCheck.vehicleErrors = new List<string>();
            dateCheck.hrErrors = new List<string>();

            // Stays true unless some ENFORCE-level date fails. Each update puts CheckCriticalDate
            // on the left of &&, and && only short-circuits after its left operand, so every date
            // is still checked and recorded after the flag turns false.
            bool okToProceedEnforcement = true;

            // Vehicle documents are checked only when the driver has a vehicle assigned.
            if (driver.vehicleId != null)
            {
                var vs = new VehicleService();
                var vehicle = vs.Get(driver.vehicleId.Value, user.ElevatePrivilege());

                okToProceedEnforcement = CheckCriticalDate(vehicle.registrationExpiration, vehicle.licenseCriticalDateEnforcement, VEHICLE_LICENSE_REGISTRATION, true, ref dateCheck) && okToProceedEnforcement;
                okToProceedEnforcement = CheckCriticalDate(vehicle.insuranceExpiration, vehicle.insuranceCriticalDateEnforcement, VEHICLE_INSURANCE_POLICY, true, ref dateCheck) && okToProceedEnforcement;
            }

            var hrs = new HumanResourceService();
            var worker = hrs.Get(driver.workerId, user.ElevatePrivilege());

            okToProceedEnforcement = CheckCriticalDate(worker.licenseExpiration, worker.licenseCriticalDateEnforcement, WORKER_DRIVERS_LICENSE, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.insuranceExpiration, worker.insuranceCriticalDateEnforcement, WORKER_INSURANCE_POLICY, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.immigrationCardExpiration, worker.immigrationCriticalDateEnforcement, WORKER_IMMIGRATION_CARD, false, ref dateCheck) && okToProceedEnforcement;
            // Every worker date, including the hire date (reported as "contract") and the review
            // and last-work-day dates, goes through the same before-cutoff test with its own
            // enforcement level.
            okToProceedEnforcement = CheckCriticalDate(worker.hireDate, worker.hireCriticalDateEnforcement, WORKER_CONTRACT, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.dotPhysicalExpiration, worker.dotPhysicalCriticalDateEnforcement, WORKER_DOT_PHYSICAL, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.dmvDate, worker.dmvCriticalDateEnforcement, WORKER_DRIVING_RECORD, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.lastReview, worker.lastReviewCriticalDateEnforcement, WORKER_LAST_REVIEW, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.nextReview, worker.nextReviewCriticalDateEnforcement, WORKER_NEXT_REVIEW, false, ref dateCheck) && okToProceedEnforcement;
            okToProceedEnforcement = CheckCriticalDate(worker.lastDayWorked, worker.lastDayWorkedCriticalDateEnforcement, WORKER_LAST_WORK_DAY, false, ref dateCheck) && okToProceedEnforcement;

            // Custom dates and their descriptions are fetched in one batch. Each description is
            // then looked up by customHrDateId, and the dictionary indexer throws
            // KeyNotFoundException if an id has no description.
            var hrdService = new HumanResourcesDateService();
            var customHRDates = hrdService.GetDatesForWorker(driver.workerId, user.ElevatePrivilege());
            Dictionary<int, string> descriptions = hrdService.RetrieveDateDescriptions(customHRDates.Select(x => x.customHrDateId).ToList(), user.ElevatePrivilege());
            foreach (var hrd in customHRDates)
            {
                okToProceedEnforcement = CheckCriticalDate(hrd.expiration, hrd.criticalDateEnforcement, descriptions[hrd.customHrDateId], false, ref dateCheck) && okToProceedEnforcement;
            }

            // Vehicle causes come first, then worker causes. The bypass hint is appended only when
            // no ENFORCE date failed, since the flag cannot clear an enforced failure. Example: a
            // single WARN-level expired drivers license gives the worker message followed by the
            // criticalDatesWarningBypass hint.
            if (!dateCheck.vehicleErrors.IsNullOrEmpty() || !dateCheck.hrErrors.IsNullOrEmpty())
            {
                var errMessage = new StringBuilder();
                if (!dateCheck.vehicleErrors.IsNullOrEmpty())
                    errMessage.Append(string.Format(VEHICLE_HAS_AN_EXPIRED_DOCUMENT_ERR_FMT, String.Join(MULTIPLE_ERROR_CAUSE_SEPARATOR, dateCheck.vehicleErrors)));

                if (!dateCheck.hrErrors.IsNullOrEmpty())
                    errMessage.Append(string.Format(DRIVER_HAS_AN_EXPIRED_DOCUMENT_ERR_FMT, String.Join(MULTIPLE_ERROR_CAUSE_SEPARATOR, dateCheck.hrErrors)));

                if (okToProceedEnforcement)
                    errMessage.Append(BYPASS_CRITICAL_DATES_WARNING);

                throw new DataValidationException(errMessage.ToString());
            }
        }


        /// <summary>
        /// Only drivers who are checked in are tested. The check fails when the option set's
        /// gpsRequired parses as true and the active-driver record reports an unknown location,
        /// denied permission or a network error. A gpsRequired value that does not parse as a
        /// boolean counts as not required.
        /// </summary>
        private void CheckDriverMobileGpsRequired(int driverId, User user)
        {
            var ads = new ActiveDriverService();
            if (!ads.GetDriverCheckInStatus(driverId, user))
                return;

            // If no active-driver record is found, the location counts as available.
            var activeDriver = ads.Get(driverId, user.ElevatePrivilege());

            bool isDriverLocationUnavailable = activeDriver != null && ((activeDriver.gpsLocationError == GpsEnums.LOCATION_ERROR.LOCATION_UNKNOWN)
                                                                || (activeDriver.gpsLocationError == GpsEnums.LOCATION_ERROR.LOCATION_PERMISSION_DENIED)
                                                                || (activeDriver.gpsLocationError == GpsEnums.LOCATION_ERROR.NETWORK_ERROR));

            var mss = new MobileOptionSetService();
            var mobileOptionSet = mss.GetMobileOptionSetByDriverId(driverId, false);

            // First throws InvalidOperationException if the option set has no gpsRequired entry.
            var gpsRequiredEntry = mobileOptionSet.mobileOptionEntries.First(x => x.name == MobileOptionSetService.MobileOptionEntryName.gpsRequired.ToString());

            bool gpsIsRequired;
            bool parseResult = Boolean.TryParse(gpsRequiredEntry.actualVal, out gpsIsRequired);

            bool driverMobileGPSRequirementViolated = parseResult && gpsIsRequired && isDriverLocationUnavailable;

            if (driverMobileGPSRequirementViolated)
                throw new DataValidationException(GPS_DISABLED_ERR_FMT);
        }

        /// <summary>
        /// Runs only the permission check, none of the dispatch validations. It reads the driver
        /// rows and the order once, lets DeleteDriversAndResetDriverPay trim the list and return
        /// the percent to share, then adds the new driver and splits pay. That order matters,
        /// because the new row must join the already-trimmed list.
        /// </summary>
        public void AssignDriver(decimal? orderId, int driverId, string driverEmail, User user, ASSIGNMENT_TYPE? assignmentType, string dispatcher, int prevDriverId = 0)
        {
            UserAccessChecks.UserCanUpdateOrder(orderId, user);

            if (String.IsNullOrEmpty(dispatcher))
                dispatcher = user.GetCreatedByUpdatedByString();

            var drivers = onDemandSvc.RetrieveOnDemandDrivers(orderId, user);
            var order = onDemandSvc.RetrieveOnDemandOrder(orderId, user);

            // Starts at 100 percent and is replaced by the percent of a deleted placeholder row
            // when one exists.
            decimal existingPercent = new decimal(100);

            existingPercent = DeleteDriversAndResetDriverPay(driverId, assignmentType, prevDriverId, existingPercent, ref drivers, order, user, dispatcher);
            AssignDriverAndRecalculateDriverPay(driverId, user, dispatcher, existingPercent, drivers, order);

            // send a dispatch message only when there is an email address specified            
            if (!String.IsNullOrEmpty(driverEmail) && !driverEmail.ToUpper().Contains("XTRACKING") && !driverEmail.ToUpper().Contains("XMOBILE") && !driverEmail.ToUpper().Contains(ROWS_SUFFIX))
            {
                // Tracking, mobile and remote addresses are matched on the upper-cased address, so
                // the case of the suffix does not matter. Any other non-empty address gets the
                // dispatch message.
                var mss = new MessageService();
                mss.SendDispatchMessage(orderId, driverId, driverEmail);
            }

            // The dispatched time is stamped even when no message was sent; if the system date
            // comes back null, the previous value is kept.
            var orderStatus = onDemandSvc.RetrieveOnDemandStatus(orderId, user);
            orderStatus.dispatched = DateTimeRepository.GetSyradexDate() ?? orderStatus.dispatched;
            onDemandSvc.UpdateOnDemandStatus(orderStatus, user);
        }

        /// <summary>
        /// Does nothing on a pay-locked order, because DeleteDriversAndResetDriverPay has already
        /// repointed the existing rows to the new driver. Otherwise it creates the new row, drops
        /// that row's non-manual pay lines, and re-splits the percent across the whole list.
        /// </summary>
        private void AssignDriverAndRecalculateDriverPay(int driverId, User user, string dispatcher, decimal existingPercent, OnDemandDrivers drivers, OnDemandOrder order)
        {
            if (!DriverPayIsLockedForOrder(order))
            {
                // Pay lines are read before the new row exists. EqualizeDriverPercents compares
                // against this snapshot when deciding which lines to create.
                var orderDriverPay = odipService.GetOrderDriverPay(order.id, false, user);

                // A driverId of -1 is stored as null and creates an unassigned placeholder row.
                // The percent split skips such rows, and the next assignment on an unlocked order
                // deletes them.
                OnDemandDriver odd = new OnDemandDriver { orderId = order.id, driverId = driverId == -1 ? (int?) null : driverId };

                odd.id = onDemandSvc.CreateOnDemandDriver(odd, user);

                // The list is null when the order had no rows, so a new one is made to let the new
                // row take part in the split.
                if (drivers == null)
                    drivers = new OnDemandDrivers();

                drivers.Add(odd);

                //If user has manually edited driver pay for a particular driver then don't overwrite it.
                List<int> driverPaysToDelete = new List<int>();
                // Pay lines are cleared only for an unsettled row with a positive id; settled rows
                // keep their pay.
                if (odd.id > 0 && !DriverIsSettled(odd))
                {
                    if (orderDriverPay != null)
                    {
                        // Only lines whose comment differs from "Manual User Override" are
                        // collected for deletion. String.Equals is case-sensitive, so only that
                        // exact text protects a line.
                        orderDriverPay.Where(odp => odp.orderDriversPkid == odd.id)
                        .ToList()
                        .ForEach(odp =>
                        {
                            // "Manual User Override" is a hard coded value set when user manually edits driver pay. 
                            if (!odp.comment.Equals("Manual User Override"))
                                driverPaysToDelete.Add(odp.id);
                        });
                    }
                }

                foreach (var orderDriverPayIdToDelete in driverPaysToDelete)
                    odipService.DeleteOrderDriversItemPayById(orderDriverPayIdToDelete, user);

                // existingPercent is divided by the size of the whole list, including settled rows
                // and placeholders, although only unsettled rows with a driver get the new value.
                EqualizeDriverPercents(order.id, user, existingPercent, drivers, order.custId, orderDriverPay);
            }
        }

        /// <summary>
        /// Returns the percent the new split should share out. On an unlocked order, rows without a
        /// driver are always removed, and their percent (the last one seen, if there are several)
        /// replaces the incoming value. With a locked order and any assignment type, every row is
        /// repointed to the new driver. REASSIGN on an unlocked order audits and removes every
        /// unsettled row. ROUTE_REASSIGN audits and removes only the first row held by
        /// prevDriverId. SPLIT removes nothing beyond placeholders.
        /// </summary>
        private decimal DeleteDriversAndResetDriverPay(int driverId, ASSIGNMENT_TYPE? assignmentType, int prevDriverId, decimal existingPercent, ref OnDemandDrivers drivers, OnDemandOrder order, User user, string dispatcher)
        {
            // A null list means the order has no rows, and the incoming percent is returned
            // unchanged.
            if (drivers != null)
            {
                // A set, because a placeholder row can also be picked by the REASSIGN pass and
                // must be deleted only once.
                HashSet<int> driversToDelete = new HashSet<int>();

                if (!DriverPayIsLockedForOrder(order))
                {
                    drivers.Where(driver => driver.driverId == null)
                            .ToList()
                            .ForEach(d =>
                            {
                                existingPercent = d.driverPercent.GetValueOrDefault();
                                driversToDelete.Add(d.id);
                            });
                }

                if (assignmentType != null)
                {
                    // On a locked order, rows are updated in place instead of being replaced, so
                    // each keeps its id and the pay lines tied to it. This happens for every
                    // non-null assignment type.
                    if (DriverPayIsLockedForOrder(order))
                    {
                        drivers.ForEach(driver =>
                        {
                            driver.driverId = driverId;
                            onDemandSvc.UpdateOnDemandDriver(driver, user);
                        });
                    }

                    if (assignmentType == ASSIGNMENT_TYPE.REASSIGN && !DriverPayIsLockedForOrder(order))
                    {
                        drivers
                            .ForEach(driver =>
                            {
                                // Settled rows are kept and still count in the later percent
                                // split.
                                if (!DriverIsSettled(driver))
                                {
                                    // The audit is written before the deletion, with -1 when the
                                    // row had no driver.
                                    InsertOrderDriverDeletionAudit(order.id, driver.driverId ?? -1, dispatcher);
                                    driversToDelete.Add(driver.id);
                                }
                            });

                    }

                    // Runs regardless of the pay lock and of the earlier passes. The break stops
                    // after the first matching row even if that driver holds several.
                    if (assignmentType == ASSIGNMENT_TYPE.ROUTE_REASSIGN)
                    {
                        foreach (var driver in drivers)
                        {
                            if ((driver.driverId != null) && (driver.driverId.Value == prevDriverId))
                            {
                                InsertOrderDriverDeletionAudit(order.id, driver.driverId ?? -1, dispatcher);
                                driversToDelete.Add(driver.id);
                                break;
                            }
                        }
                    }
                }

                // Deletes in the database first, then removes the same ids from the list so it
                // holds only the surviving rows; the list is changed in place.
                foreach (int d in driversToDelete)
                    onDemandSvc.DeleteOnDemandDriver(d, user);

                drivers.RemoveAll(d => driversToDelete.Contains(d.id));
            }
            return existingPercent;
        }


        /// <summary>
        /// Requires a non-null order id; the dispatcher string is sent as the UpdatedBy value.
        /// </summary>
        public void InsertOrderDriverDeletionAudit(decimal? orderId, int driverId, string dispatcher)
        {
            ValidationUtility.ValidateArgumentNonNull(orderId, "orderId");

            List<SqlParameter> parameters = new List<SqlParameter>()
			{
				SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId, 19, 2),
				SqlParameterHelper.createSqlParameter("@DriverID", SqlDbType.Int, driverId),
                SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, dispatcher, 50)
            };

            db.FetchSP(SP_INSERT_ORDER_DRIVER_DELETE_AUDIT, parameters);
        }
        /// <summary>
        /// For each unsettled row with a non-zero driver id, sets driverPercent to existingPercent
        /// divided by the total row count and saves it. It then asks the pay service for that
        /// driver's pay and creates every line missing from the earlier snapshot. Example: 100
        /// percent over three rows gives 33.333… each, and with one of them settled the other two
        /// still get 33.333….
        /// </summary>
        private void EqualizeDriverPercents(decimal? orderId, User user, decimal existingPercent, OnDemandDrivers drivers, int custId, List<OrderDriversItemPay> orderDriverPay)
        {
            drivers?.ForEach(driver =>
            {
                if (!DriverIsSettled(driver) && driver.driverId.GetValueOrDefault(0) != 0)
                {
                    // The percent is saved before pay is calculated, so it stays saved even if the
                    // pay lookup throws.
                    driver.driverPercent = existingPercent / drivers.Count;
                    onDemandSvc.UpdateOnDemandDriver(driver, user);
                    try
                    {
                        if (driver.driverId != null)
                        {
                            var driverPayParams = GetDriverPayParameters(orderId, custId, driver.driverId, driver.driverPercent);
                            var driverPayList = driverPaySvc.GetDriverPay(driverPayParams, user);

                            // A line already exists when it belongs to this row and matches on
                            // orderItemId when both sides have one, otherwise on itemId (a null
                            // itemId counts as 0). A null snapshot means every returned line is
                            // created.
                            driverPayList?.ForEach(tmpPay =>
                            {
                                // Add order driver pay that does not exist yet for this driver
                                if (orderDriverPay?.Any(odp => ((tmpPay.orderItemId != null && odp.orderItemId != null) ? odp.orderItemId == tmpPay.orderItemId : odp.itemId == tmpPay.itemId.GetValueOrDefault()) && odp.orderDriversPkid == driver.id) != true)
                                {
                                    // New lines are marked as created by "Dispatch", and a missing
                                    // itemId is stored as 0.
                                    var odip = new OrderDriversItemPay { orderDriversPkid = driver.id, itemId = tmpPay.itemId ?? 0, payAmount = tmpPay.payAmount, comment = tmpPay.comment, orderItemId = tmpPay.orderItemId, createdBy = "Dispatch" };
                                    odip.id = odipService.CreateOrderDriversItemPay(odip, user);
                                }
                            });
                        }
                    }
                    catch (DataValidationException e)
                    {
                        // A pay validation error is logged, and is swallowed only when
                        // RatingPermissions accepts its message as an allowed missing-base-rate
                        // case; otherwise it is rethrown.
                        _log.Debug(e.Message, e);
                        if (!RatingPermissions.OrderNotFoundInBaseRateDetailsButAllowed(e.Message))
                            throw;
                    }
                }
            });
        }

        /// <summary>
        /// Maps nullable inputs to defaults: a missing driver becomes -1 and a missing percent
        /// becomes 0, and the request is marked non-recurring.
        /// </summary>
        private static DriverPayParameters GetDriverPayParameters(decimal? orderId, int custId, int? driverId, decimal? driverPercent)
        {
            return new DriverPayParameters()
            {
                orderId = orderId,
                driverId = driverId ?? -1,
                orderDriverSplit = driverPercent ?? 0,
                customerId = custId,
                isRecurring = false
            };
        }

        /// <summary>
        /// A row with any settlement number counts as settled. The REASSIGN deletion, the pay-line
        /// clearing and the percent split all skip such rows.
        /// </summary>
        private static bool DriverIsSettled(OnDemandDriver driver) => driver.settlementNumber != null;
        /// <summary>
        /// An order's pay is locked when it carries a non-empty locked-by value.
        /// </summary>
        private static bool DriverPayIsLockedForOrder(OnDemandOrder order) => !string.IsNullOrEmpty(order.GetDriverPayLockedByOrDefault());

        private void SendToRows(decimal? orderId, int driverId, string driverEmail, User user)
        {
            // check to see if the order has already been dispatched
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalOrderID", SqlDbType.Decimal, orderId, 19, 2));
            SqlParameter paramRowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, System.Data.ParameterDirection.Output);
            parameters.Add(paramRowCount);

            // The returned table is not used. Only the @RowCount output parameter, filled by the
            // call, decides whether an earlier dispatch exists.
            DataSetExtensions.GetFirstTable(db.FetchSP(SP_SELECT_REMOTE_ORDERS, parameters));
            if ((int)paramRowCount.Value > 0)
                throw new DataValidationException(ORDER_ALREADY_DISPATCHED_TO_ROWS_ERR);

            var ds = new LordeVan.MiddleTier.NextstopServices.Driver.DriverService();
            var hrs = new HumanResourceService();
            var ps = new ProfileService();

            var driver = ds.Get(driverId, user);
            var worker = hrs.Get(driver.workerId, user);
            var profile = ps.GetGlobalProfile();

            // if the driver isnt setup to receive rows orders then throw an exception
            if (driver.email == null || !driver.email.Contains(ROWS_SUFFIX))
                throw new DataValidationException(string.Format(DRIVER_NOT_CONFIGURED_ERR_FMT, driver.id));

            // The worker's five user-data fields hold, in order, the remote user id, password,
            // service type, order type and local callback URI.
            string remoteUserId = worker.userData1;
            string remotePassword = worker.userData2;
            string remoteServiceType = worker.userData3;
            string remoteOrderType = worker.userData4;
            string localRowsUri = worker.userData5;

            // The remote endpoint is the driver's email address with the @ROWS marker removed.
            string remoteRowsUri = driver.email.Replace(ROWS_SUFFIX, string.Empty);

            // The profile's custId is sent in reference1 to identify this system.
            string localDriverCode = profile.custId;
            string serverPostalCode = ps.GetServerPostalCode();

            // if the driver data is incomplete then throw an exception
            if (!(!string.IsNullOrEmpty(localRowsUri) && !string.IsNullOrEmpty(remoteUserId) && !string.IsNullOrEmpty(remotePassword)) ||
                 string.IsNullOrEmpty(remoteRowsUri))
                throw new DataValidationException(string.Format(DRIVER_PARTIALLY_CONFIGURED_FOR_ROWS_ERR_FMT, driver.id));


            // Validation requires the local URI, remote user id, password and remote URI; service
            // type and order type may be empty. The order is reloaded here together with its
            // parcels for the request body.
            OnDemandOrder order = onDemandSvc.RetrieveOnDemandOrder(orderId, user);
            order.parcels = onDemandSvc.RetrieveOnDemandParcels(orderId, user);

            // fill in missing blanks as string replacing requires a value
            order.pieces = order.pieces.GetValueOrDefault();
            // Null pieces and weight become 0 so that ToString produces a number instead of an
            // empty string.
            order.weight = order.weight.GetValueOrDefault();

            // generate a unique reference used for order tracking or number master utilization that will be assigned to
            // inbound cartons/pieces
            order.reference1 = "X-" + localDriverCode + "-D" + order.id.Value.ToString();

            // By now reference1 has been overwritten as X-, the profile custId, -D, then the local
            // order id. It is sent in the request but not saved locally here.
            string xmlRequest = BuildRowsOrderData(order, remoteUserId, remotePassword, remoteServiceType, remoteOrderType, localRowsUri, serverPostalCode);

            WebResponse webResponse = null;

            // try to connect to the remote service
            int tryAttempt = 0;
            bool tried = false;
            // Loops until a response arrives or the third failure. The first and second failures
            // log a warning and retry; the third throws RemoteConnectionException with the last
            // error as its inner exception.
            while (tryAttempt < 3 && tried == false)
            {
                try
                {
                    // A new request is built on each attempt, since an HttpWebRequest cannot be
                    // sent twice.
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(remoteRowsUri);
                    req.Method = "POST";
                    req.ContentType = "text/xml;charset=\"utf-8\"";
                    req.Accept = "text/xml";
                    // The timeout is in milliseconds, so each attempt waits up to 30 seconds.
                    req.Timeout = 30000;
                    req.Headers.Add("SOAPAction", "http://www.lordevan.com/webservices/PlaceOrder");

                    XmlDocument document = new XmlDocument();
                    // Parsing happens inside the retry, so request XML that fails to parse also
                    // uses up all three attempts before the exception.
                    document.LoadXml(xmlRequest);

                    // write the request out to the driver
                    using (var stream = req.GetRequestStream())
                    {
                        document.Save(stream);
                    }
                    webResponse = req.GetResponse();
                    tried = true;
                }
                catch (Exception e)
                {
                    (e as WebException)?.Response?.Dispose();

                    // Any error response carried by a WebException is disposed first. tryAttempt
                    // counts failures: at 0 and 1 it retries, at 2 it throws.
                    if (tryAttempt < 2)
                    {
                        _log.Warn(string.Format(ROWS_UNREACHABLE_ATTEMPT, tryAttempt + 1, remoteRowsUri, e.Message));
                        tryAttempt++;
                    }
                    else
                    {
                        _log.Debug(e.Message, e);
                        throw new RemoteConnectionException(string.Format(ROWS_UNREACHABLE, remoteRowsUri), e);
                    }
                }
            }

            // read the response back from the driver and verify that it was remotely placed
            Stream response = webResponse.GetResponseStream();

            // With XmlResolver set to null, loading the response resolves no external entities or
            // DTDs.
            XmlDocument xmlResponseW3C = new XmlDocument();
            xmlResponseW3C.XmlResolver = null;
            xmlResponseW3C.Load(response);

            // The manager supplies the soap prefix for the envelope query; the other nodes are
            // found by local-name, so their namespaces do not matter.
            XmlNamespaceManager mgr = new XmlNamespaceManager(xmlResponseW3C.NameTable);
            mgr.AddNamespace(String.Empty, "http://www.lordevan.com/webservices");
            mgr.AddNamespace("syradex", "http://www.lordevan.com/ns/");
            mgr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            mgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            mgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");


            // check for soap body node
            XmlNode envelopeNode = xmlResponseW3C.SelectSingleNode("//soap:Envelope/soap:Body", mgr);
            // GetRowsErrorDetails always throws, so each failed check here ends the method.
            if (envelopeNode == null)
                GetRowsErrorDetails(xmlResponseW3C);

            // check for the OrderResponse node
            XmlNode orderResponseNode = xmlResponseW3C.SelectSingleNode(string.Format("//*[local-name()='{0}']", "OrderResponse"));
            if (orderResponseNode == null)
                GetRowsErrorDetails(xmlResponseW3C);

            // check for the OrderID node and validate the value - instance the value of remoteOrderId
            decimal remoteOrderId = 0;
            XmlNode orderNode = xmlResponseW3C.SelectSingleNode(string.Format("//*[local-name()='{0}']", "OrderID"));
            // OrderID must have exactly one child node (its text). Otherwise, or when the parsed
            // id is zero or negative, the remote error details are thrown.
            if ((orderNode != null) && (orderNode.ChildNodes.Count == 1))
                remoteOrderId = ParseUtility.GetParamAsDecimal("remoteOrderId", orderNode.InnerText);
            else
                GetRowsErrorDetails(xmlResponseW3C);

            if (remoteOrderId <= 0)
                GetRowsErrorDetails(xmlResponseW3C);

            // Records the local-to-remote order pairing, with the remote email stored empty and
            // UpdateRemoteService false.
            parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@LocalOrderID", SqlDbType.Decimal, orderId, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RemoteOrderID", SqlDbType.Decimal, remoteOrderId, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RemoteEmailAddress", SqlDbType.VarChar, string.Empty, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RemoteWSUri", SqlDbType.VarChar, remoteRowsUri, 500));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdateRemoteService", SqlDbType.Bit, false));

            db.FetchSP(SP_INSERT_REMOTE_ORDER, parameters);
        }

        /// <summary>
        /// Formats a local time and appends the UTC offset for the server's postal code. Hours come
        /// from integer division and minutes from the absolute remainder. Example: -330 minutes
        /// gives hours -5 and minutes 30, so the suffix is -05:30, while 60 minutes gives 01:00.
        /// </summary>
        private string ConvertDateToStringWithTimeZoneOffset(string serverPostalCode, DateTime dateTime)
        {
            int offsetMinutes = TimezoneService.GetTimeZoneOffsetByPostalCodeFromDictionary(serverPostalCode, dateTime).utcOffset;

            int hours = offsetMinutes / 60;
            int remainingMinutes = Math.Abs(offsetMinutes % 60);

            String offsetString = hours.ToString("D2") + ":" + remainingMinutes.ToString("D2");

            // Seven fractional-second digits are written, and the T between date and time is
            // copied as a literal.
            String s = dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + offsetString;

            return s;
        }

        /// <summary>
        /// Builds a SOAP envelope whose PlaceOrder call carries a second, complete SOAP envelope as
        /// escaped text inside xmlData. Outer tags are appended raw, inner tags go through
        /// EscapeXml, and values go through AppendXmlNode. The four time fields and order.id must
        /// be non-null because their .Value is read, and origin, destination, parcelType and
        /// parcels must be set.
        /// </summary>
        private string BuildRowsOrderData(OnDemandOrder order, string remoteUserId, string remotePassword, string remoteServiceType, string remoteOrderType, string localRowsUri, string serverPostalCode)
        {
            var request = new RowsRequestContext();
            request.xmlRequest = new StringBuilder();

            request.xmlRequest.AppendLine("<?xml version=\"1.0\" encoding=\"utf-16\"?>");
            request.xmlRequest.AppendLine("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            request.xmlRequest.AppendLine("<soap:Body>");
            request.xmlRequest.AppendLine("<PlaceOrder xmlns=\"http://www.lordevan.com/webservices\">");
            request.xmlRequest.AppendLine("<xmlData>");
            request.xmlRequest.AppendLine(EscapeXml("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"));
            request.xmlRequest.AppendLine(EscapeXml("<soap:Body>"));
            request.xmlRequest.AppendLine(EscapeXml("<syradex:PlaceOrder xmlns:syradex=\"http://www.lordevan.com/ns/\">"));


            // Some values are fixed: encryptedPassword is false, both countries are USA, both
            // suites are empty, and all three notify flags are true.
            AppendXmlNode(XML_NODE_FMT, "userId", remoteUserId, ref request);
            AppendXmlNode(XML_NODE_FMT, "password", remotePassword, ref request);
            AppendXmlNode(XML_NODE_FMT, "encryptedPassword", "false", ref request);
            AppendXmlNode(XML_NODE_FMT, "customerId", order.custId.ToString(), ref request);
            AppendXmlNode(XML_NODE_FMT, "originAddress", order.origin.address1, ref request);
            AppendXmlNode(XML_NODE_FMT, "originCity", order.origin.city, ref request);
            AppendXmlNode(XML_NODE_FMT, "originCountry", "USA", ref request);
            AppendXmlNode(XML_NODE_FMT, "originName", order.origin.name, ref request);
            AppendXmlNode(XML_NODE_FMT, "originZipExt", order.origin.plus4, ref request);
            AppendXmlNode(XML_NODE_FMT, "originStateProvince", order.origin.state, ref request);
            AppendXmlNode(XML_NODE_FMT, "originSuite", String.Empty, ref request);
            AppendXmlNode(XML_NODE_FMT, "originZip", order.origin.zip, ref request);
            AppendXmlNode(XML_NODE_FMT, "originPhone", order.origin.phone, ref request);
            AppendXmlNode(XML_NODE_FMT, "originComments", order.origin.originComments, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationAddress", order.destination.address1, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationCity", order.destination.city, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationCountry", "USA", ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationName", order.destination.name, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationZipExt", order.destination.plus4, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationStateProvince", order.destination.state, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationSuite", String.Empty, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationZip", order.destination.zip, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationPhone", order.destination.phone, ref request);
            AppendXmlNode(XML_NODE_FMT, "destinationComments", order.destination.originComments, ref request);
            AppendXmlNode(XML_NODE_FMT, "pieces", order.pieces.ToString(), ref request);
            AppendXmlNode(XML_NODE_FMT, "weight", order.weight.ToString(), ref request);
            AppendXmlNode(XML_NODE_FMT, "readyTimeFrom", ConvertDateToStringWithTimeZoneOffset(serverPostalCode, order.readyTimeFrom.Value), ref request);
            AppendXmlNode(XML_NODE_FMT, "readyTimeTo", ConvertDateToStringWithTimeZoneOffset(serverPostalCode, order.readyTimeTo.Value), ref request);
            AppendXmlNode(XML_NODE_FMT, "reference1", order.reference1, ref request);
            AppendXmlNode(XML_NODE_FMT, "reference2", order.reference2, ref request);
            AppendXmlNode(XML_NODE_FMT, "billingGroup", order.customerBillingGroup, ref request);
            AppendXmlNode(XML_NODE_FMT, "dueTimeFrom", ConvertDateToStringWithTimeZoneOffset(serverPostalCode, order.dueTimeFrom.Value), ref request);
            AppendXmlNode(XML_NODE_FMT, "dueTimeTo", ConvertDateToStringWithTimeZoneOffset(serverPostalCode, order.dueTimeTo.Value), ref request);
            AppendXmlNode(XML_NODE_FMT, "requestServiceType", remoteServiceType, ref request);
            AppendXmlNode(XML_NODE_FMT, "requestOrderType", remoteOrderType, ref request);
            AppendXmlNode(XML_NODE_FMT, "caller", order.caller, ref request);
            AppendXmlNode(XML_NODE_FMT, "orderComments", order.specialInst, ref request);
            AppendXmlNode(XML_NODE_FMT, "parcelType", order.parcelType.id.ToString(), ref request);
            AppendXmlNode(XML_NODE_FMT, "notifyOnConfirmation", "true", ref request);
            AppendXmlNode(XML_NODE_FMT, "notifyOnDelivery", "true", ref request);
            AppendXmlNode(XML_NODE_FMT, "notifyOnPickUp", "true", ref request);
            // The local order id is sent as remoteOrderId, next to localRowsUri as webServiceUri.
            AppendXmlNode(XML_NODE_FMT, "remoteOrderId", order.id.Value.ToString(), ref request);
            AppendXmlNode(XML_NODE_FMT, "webServiceUri", localRowsUri, ref request);

            // Writes one parcel element per loaded parcel; an order with no parcels still sends an
            // empty parcels element.
            request.xmlRequest.AppendLine(EscapeXml("<parcels>"));
            foreach (var parcel in order.parcels)
            {
                request.xmlRequest.AppendLine(EscapeXml("<parcel>"));

                AppendXmlNode(XML_NODE_FMT, "reference", parcel.reference, ref request);
                AppendXmlNode(XML_NODE_FMT, "length", parcel.length.ToString(), ref request);
                AppendXmlNode(XML_NODE_FMT, "width", parcel.width.ToString(), ref request);
                AppendXmlNode(XML_NODE_FMT, "height", parcel.height.ToString(), ref request);
                AppendXmlNode(XML_NODE_FMT, "weight", parcel.weight.ToString(), ref request);
                AppendXmlNode(XML_NODE_FMT, "customerParcelId", parcel.customerParcelId, ref request);
                AppendXmlNode(XML_NODE_FMT, "customerMasterParcelId", parcel.customerMasterParcelId, ref request);
                AppendXmlNode(XML_NODE_FMT, "customerReference1", parcel.customerReference1, ref request);
                AppendXmlNode(XML_NODE_FMT, "customerReference2", parcel.customerReference2, ref request);
                AppendXmlNode(XML_NODE_FMT, "comment", parcel.comment, ref request);

                request.xmlRequest.AppendLine(EscapeXml("</parcel>"));
            }
            request.xmlRequest.AppendLine(EscapeXml("</parcels>"));

            request.xmlRequest.AppendLine(EscapeXml("</syradex:PlaceOrder>"));
            request.xmlRequest.AppendLine(EscapeXml("</soap:Body>"));
            request.xmlRequest.AppendLine(EscapeXml("</soap:Envelope>"));

            // The closing tags mirror the opening ones in reverse; the inner ones were escaped and
            // the outer ones are raw.
            request.xmlRequest.AppendLine("</xmlData>");
            request.xmlRequest.AppendLine("</PlaceOrder>");
            request.xmlRequest.AppendLine("</soap:Body>");
            request.xmlRequest.AppendLine("</soap:Envelope>");

            var xmlRequest = request.xmlRequest.ToString();
            return xmlRequest;
        }

        /// <summary>
        /// Never returns. It throws RemoteConnectionException with the Message text found under
        /// Errors, adding an inner exception with the InnerError message when one is found. It
        /// falls back to the unknown-error text when there is no message. &lt;br /&gt; tags in
        /// messages become line breaks.
        /// </summary>
        private void GetRowsErrorDetails(XmlDocument xmlDocument)
        {
            string errorMessage = string.Empty;
            string innerErrorDetails = string.Empty;

            XmlNode errorNode = xmlDocument.SelectSingleNode(string.Format("//*[local-name()='{0}']", "Errors"));
            if (errorNode != null)
            {
                XmlNode messageNode = errorNode.SelectSingleNode(string.Format("//*[local-name()='{0}']", "Message"));
                if ((messageNode != null) && (messageNode.ChildNodes.Count == 1))
                    errorMessage = messageNode.InnerText.Replace("<br />", Environment.NewLine);

                XmlNode innerErrorNode = errorNode.SelectSingleNode(string.Format("//*[local-name()='{0}']", "InnerError"));
                if (innerErrorNode != null)
                {
                    XmlNode innerMessageNode = errorNode.SelectSingleNode(string.Format("//*[local-name()='{0}']", "Message"));
                    if ((innerMessageNode != null) && (innerMessageNode.ChildNodes.Count == 1))
                        innerErrorDetails = innerMessageNode.InnerText.Replace("<br />", Environment.NewLine);
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (!string.IsNullOrEmpty(innerErrorDetails))
                    throw new RemoteConnectionException(errorMessage, new Exception(innerErrorDetails));

                throw new RemoteConnectionException(errorMessage);
            }

            throw new RemoteConnectionException(UNKNOWN_ROWS_ERROR);
        }
    }
}
