/*
 * Decides whether an on-demand order update or a route stop update is a completion and, if so,
 * runs the checks a completion must pass, throwing DataValidationException when one fails. Each
 * entry point compares the incoming state with the stored one, then hands the id, its type and the
 * POD text to a shared validator. That validator checks the POD text against the customer's
 * requirement. It then checks for a visual proof image and validates parcel types and items,
 * depending on whether the user is a driver calling through the driver API.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Order;
using LordeVan.MiddleTier.NextstopServices.Web.Route;
using LordeVan.Utilities.General.Exceptions;
using System.Linq;

namespace LordeVan.MiddleTier.Utilities
{
    public static class WorkOrderCompletionUtility
    {
        public const string POD_REQUIRED_ERR = "A POD Value is required when marking an order as delivered/completed";
        public const string VISUAL_PROOF_REQUIRED_ERR = "Visual proof of delivery required for order id '{0}'";

        /// <summary>
        /// Returns true when the update changes pickup or delivery state and the checks pass. With
        /// neither field set, it returns false without loading anything.
        /// </summary>
        public static bool OnDemandCompletionValidations(OnDemandOrderStatus status, User user, decimal orderId)
        {
            if(status.delivered == null && status.pickedUp == null)
                return false;

            IOnDemandService onDemandSvc = new OnDemandService();
            OnDemandOrderStatus orig = onDemandSvc.RetrieveOnDemandStatus(orderId, user);
            // A pickup-only change is one where pickedUp differs from the stored value while
            // delivered stays the same. For example, stored (null, null) with pickedUp set and
            // delivered null gives pickingUp true and delivering true, and the POD check is
            // skipped. If delivered also changes, pickingUp is false and the POD check runs.
            bool pickingUp = status.pickedUp != orig.pickedUp && status.delivered == orig.delivered;
            bool delivering = pickingUp || status.delivered != orig.delivered;

            if (delivering)
                CompletionValidations(orderId, TopLevelEnums.TYPE_SELECTOR.ON_DEMAND, status.pod, user, pickingUp);

            return delivering;
        }

        public static bool RouteStopCompletionValidations(RouteStop stop, User user, decimal orderId)
        {
            // An update without a completed time is not a completion.
            if (stop.completedTime == null)
                return false;

            IRouteStopService routeStopService = new RouteStopService();
            // The decimal id is cast to int for the route stop lookup, so any fractional part is
            // dropped.
            RouteStop orig = routeStopService.GetRouteStop((int)orderId, user);
            // Only a stop whose stored completedTime is still null counts as completing.
            // Re-sending an already completed stop returns false and skips every check.
            bool completing   = orig.completedTime == null;
            // Receive stops skip the POD check, as pickups do for on-demand orders.
            bool pickingUp    = orig.isReceiveStop;

            if (completing)
                CompletionValidations(orderId, TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, stop.pod, user, pickingUp);

            return completing;
        }

        private static void CompletionValidations(decimal orderId, TopLevelEnums.TYPE_SELECTOR type, string pod, User user, bool skipPodCheck = false)
        {
            // Runs first, so a missing required POD fails before any attachment or parcel check.
            if (skipPodCheck == false) VerifyPod(orderId, type, pod, user);

            bool isDriverApiCall = RequestHeaderUtility.CallingApplicationMatches(RequestHeaderUtility.CallingApplication.CXTWCF);
            bool isOnDemand = type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

            // Drivers get the attachment and parcel checks only when the request comes from the
            // CXTWCF calling application. Drivers calling through anything else face only the POD
            // check, while non-drivers always get the parcel check.
            if (user.IsDriver)
            {
                if (isDriverApiCall)
                {
                    FileEnums.PARENT_DOC_TYPE pdt = isOnDemand ? FileEnums.PARENT_DOC_TYPE.ORDER : FileEnums.PARENT_DOC_TYPE.ROUTE_STOP;
                    ValidateApiCallAttachment(orderId, pdt, user);
                    ParcelItemUtility.ValidateParcelTypesAndItems(orderId, isOnDemand, user);
                }
            }
            else
            {
                /* If user is not a driver, we should validate any parcel/item types in the delivered status */
                ParcelItemUtility.ValidateParcelTypesAndItems(orderId, isOnDemand, user);
            }
        }

        private static void VerifyPod(decimal? orderId, TopLevelEnums.TYPE_SELECTOR type, string pod, User user)
        {
            bool podRequired = false;
            ICustomerService customerSvc = new CustomerService();
            // Looks up the customer by order id for on-demand orders and by stop id otherwise; for
            // stops, the id is cast to int.
            podRequired = type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND ? customerSvc.GetCustomerByOrderId(orderId, user).podRequired : customerSvc.GetCustomerByStopId((int)orderId, user).podRequired;

            // Null or empty POD text fails only when the customer requires a POD.
            if (string.IsNullOrEmpty(pod) & podRequired)
            {
                throw new DataValidationException(POD_REQUIRED_ERR);
            }
        }

        private static void ValidateApiCallAttachment(decimal? orderId, FileEnums.PARENT_DOC_TYPE pdt, User user)
        {
            IMobileOptionSetService mosSvc = new MobileOptionSetService();
            // Visual proof is needed when this mobile option reads "true" in any letter case or
            // when the customer's vPodRequired flag is set.
            string mob = mosSvc.GetMobileOptionEntryValue(user, MobileOptionSetService.MobileOptionEntryName.requireVisualProofOfDelivery);
            SimplifiedCustomer customer = null;

            if (pdt == FileEnums.PARENT_DOC_TYPE.ORDER)
            {
                ICustomerService csvc = new CustomerService();
                customer = csvc.GetCustomerByOrderId(orderId, user);
            }
            else if (pdt == FileEnums.PARENT_DOC_TYPE.ROUTE_STOP)
            {
                RouteStopService rss = new RouteStopService();
                RouteStop stop = rss.GetRouteStop((int)orderId, user);

                customer = stop.customer;
            }

            if (mob.Equals("true", System.StringComparison.OrdinalIgnoreCase) || customer.vPodRequired)
            {
                IFileService fileSvc = new FileService();
                SimpleAttachments attachments = fileSvc.ListAttachments(orderId, pdt, user, false);
                // All returns true for an empty list, so an order or stop with no attachments at
                // all also throws. Any single POD_IMAGE attachment satisfies the check.
                if (attachments.All(a => a.fileCategory != FileEnums.FILE_CATEGORY.POD_IMAGE))
                {
                    throw new DataValidationException(string.Format(VISUAL_PROOF_REQUIRED_ERR, orderId));
                }
            }
        }
    }
}
