using System;
using System.Collections.Generic;
using System.Linq;

using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.NextstopServices.Permissions
{
    /// <summary>
    /// The OnDemand Permissions class for SYRADEX.SERVICES project.  This abstracts validation
    /// (and other utility methods) for OnDemand calls.  
    /// </summary>
    public static class OnDemandPermissions
    {

        #region Member Variables
        /// <summary>
        /// The inet user service
        /// </summary>
        private static IInetUserService inetUserSvc = new InetUserService();

        /// <summary>
        /// The customer service
        /// </summary>
        private static ICustomerService custSvc = new CustomerService();

        /// <summary>
        /// Placeholder order is reversed: {0} is the user's friendly name and {1} the customer id,
        /// matching the string.Format call in ValidateCustIdIsAllowedAccount.
        /// </summary>
        public const string CUSTID_IS_NOT_ALLOWED_ACCOUNT = "Customer {1} is not accessible to user {0}";
        public const string CUSTID_CANNOT_BE_ZERO = "Order cannot be created for Customer 0";
        public const string PARCEL_DIMENSIONS_REQUIRED = "Parcel dimensions (height, width, and length) are required for customer {0}";
        public const string PARCEL_DIMENSIONS_CANNOT_BE_NEGATIVE = "Parcel dimensions (height, width, and length) cannot be negative";
        public const string PARCEL_TYPE_REQUIRED = "Parcel type is required for all parcels on this order";
        /// <summary>
        /// {0} is the parcel type, {1} the parcel id, {2} the customer id.
        /// </summary>
        public const string PARCEL_TYPE_INVALID = "Parcel type: {0} for Parcel id: {1} is an invalid type for customer id: {2}";
        public const string PIECES_REQUIRED = "Pieces are required for this order";
        public const string WEIGHT_REQUIRED = "Weight is required for this order";
        public const string ADDRESS_INVALID = "{0} address can not be validated";
        public const string REFERENCE_1_REQUIRED = "Reference 1 is required for customer {0}";
        public const string REFERENCE_2_REQUIRED = "Reference 2 is required for customer {0}";
        public const string INVALID_REFERENCE = "'{0}' is an invalid reference for customer {1}";
        public const string BILLING_GROUP_REQUIRED = "Billing group is required for customer {0}";
        public const string INVALID_BILLING_GROUP = "'{0}' is an invalid billing group for customer {1}";
        public const string SERVICE_TYPE_REQUIRED = "Service type is required for customer {0}";
        #endregion


        #region Methods
        /// <summary>
        /// Validates the due time from provided against the min/max ready/due time offsets
        /// </summary>
        /// <param name="order">The order</param>
        /// <param name="user">The user</param>
        /// <exception cref="DataValidationException"/>"
        public static void ValidateDueTimeFrom(OnDemandOrder order, User user)
        {
            // Only inet users with a ready-time-from are checked. Other users, or orders without a
            // ready time, pass.
            if (!user.IsInetUser || !order.readyTimeFrom.HasValue)
                return;

            TimeWindowService.ValidateReadyTimeDueTime(order.readyTimeFrom.Value, order.dueTimeFrom, user);
        }

        /// <summary>
        /// Validates the custId(required)
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="user">The user.</param>
        /// <exception cref="DataValidationException"/>
        public static void ValidateCustId(OnDemandOrder order, User user)
        {
            // Only zero is rejected here; no other customer id is checked.
            if (order.custId == 0)
                throw new DataValidationException(CUSTID_CANNOT_BE_ZERO);
        }

        /// <summary>
        /// Validates the customer is allowed to be added to order by user.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="user">The user.</param>
        /// <exception cref="PermissionDeniedException"/>
        public static void ValidateCustIdIsAllowedAccount(OnDemandOrder order, User user)
        {
            // Only inet users are restricted; other user types pass for any customer. The user's
            // friendly name is fetched only on the failure path, for the message.
            if (user.IsInetUser && !user.CustomerIsAllowed(order.custId).canRead)
            {
                InetUser inetUser = inetUserSvc.Get(user.GetInetUserID(), user);
                throw new PermissionDeniedException(string.Format(CUSTID_IS_NOT_ALLOWED_ACCOUNT, inetUser.friendlyName, order.custId));
            }

        }

        /// <summary>
        /// Validates the parcel dimensions provided if the customer requires the dimensions.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="user">The User</param>
        /// <exception cref="DataValidationException"/>
        public static void ValidateParcelDimensions(OnDemandOrder order, User user)
        {
            // A null or empty parcel list skips the check, even when the customer requires
            // dimensions.
            if (order.parcels != null && order.parcels.Count != 0)
            {
                if (custSvc.GetCustomerAllowedByUser(user, order.custId, false).fieldRequiredSettings["requireParcelDims"])
                {
                    foreach (Parcel parcel in order.parcels)
                    {
                        // Order is length, height, width. The first missing or negative dimension
                        // throws; zero is accepted.
                        List<int?> parcelDimensions = new List<int?>();

                        var length = parcel.length;
                        parcelDimensions.Add(length != null ? (int) length : default(int?));

                        var height = parcel.height;
                        parcelDimensions.Add(height != null ? (int) height : default(int?));

                        var width = parcel.width;
                        parcelDimensions.Add(width != null ? (int) width : default(int?));


                        ValidateDimensions(parcelDimensions, order.custId);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the dimensions.
        /// </summary>
        /// <param name="dimensions">The dimensions.</param>
        /// <param name="custId">The customer identifier.</param>
        /// <exception cref="DataValidationException"></exception>
        private static void ValidateDimensions(List<int?> dimensions, int custId)
        {
            foreach (int? dimension in dimensions)
            {
                // A missing dimension is reported before a negative one.
                if (!dimension.HasValue)
                    throw new DataValidationException(string.Format(PARCEL_DIMENSIONS_REQUIRED, custId));

                if (dimension < 0)
                    throw new DataValidationException(PARCEL_DIMENSIONS_CANNOT_BE_NEGATIVE);
            }
        }

        /// <summary>
        /// validates the required order fields per the global profile
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="user">The user.</param>
        /// <exception cref="DataValidationException"/>
        public static void ValidateRequiredOrderFields(OnDemandOrder order, User user)
        {
            ProfileService profileSvc = new ProfileService();
            GlobalProfile globalProfile = profileSvc.GetGlobalProfile(true);

            // calculate pieces and weight from parcels, since the parcels should be the "first-level" unit
            CalculatePiecesAndWeight(order);
            // CalculatePiecesAndWeight above replaces order.pieces and order.weight whenever
            // parcels exist, so the checks below see parcel totals, not the values sent.
            Customer customer = custSvc.GetCustomer(order.custId, user);
            // pieces
            if (order.pieces == null || order.pieces <= 0)
            {
                // Zero or negative pieces count as missing. They are required if the global
                // profile says so or the customer has any field specification named "pieces".
                if(globalProfile.requirePiecesForOrders || (customer.fieldSpecifications.FirstOrDefault(x => x.name == "pieces") != null))
                    throw new DataValidationException(PIECES_REQUIRED);
            }

            // weight
            if (order.weight == null || order.weight <= 0)
            {
                // Same rule as pieces, keyed on the "weight" field specification.
                if(globalProfile.requireWeightForOrders || (customer.fieldSpecifications.FirstOrDefault(x => x.name == "weight") != null))
                    throw new DataValidationException(WEIGHT_REQUIRED);
            }

            // parcel type
            if (globalProfile.requireParcelTypeForOrders && order.parcels != null)
            {
                // Runs only when the global profile requires parcel types and parcels is not null.
                // An empty list passes.
                IParcelTypeService parcelTypeSvc = new ParcelTypeService();
                var allowedParcelTypes = parcelTypeSvc.GetCustomerParcelTypes(order.custId);

                foreach (Parcel parcel in order.parcels)
                {
                    // check that parcel type is valid
                    if (parcel.type == null)
                        throw new DataValidationException(PARCEL_TYPE_REQUIRED);
                    // The type must equal the id of one of the customer's parcel types; a null
                    // type was rejected just above.
                    if (allowedParcelTypes.FirstOrDefault(t => t.id == parcel.type) == null)
                        throw new DataValidationException(string.Format(PARCEL_TYPE_INVALID, parcel.type, parcel.id, order.custId));
                }
            }

            // Origin and destination are validated only for calls whose calling application is
            // CXTWCF.
            if(RequestHeaderUtility.CallingApplicationMatches(RequestHeaderUtility.CallingApplication.CXTWCF))
            {
                ValidateAddress(order.origin, "Origin", user, globalProfile.validateInetAddresses);
                ValidateAddress(order.destination, "Destination", user, globalProfile.validateInetAddresses);
            }
        }

        private static void ValidateAddress(Address address, string type, User user, bool validateInetAddresses)
        {
            // Addresses that already have an id are left as they are; only those without one are
            // sent for validation.
            if (address.id == null)
            {
                IValidationService validationSvc = new ValidationService();
                var unvalidatedAddress = new UnvalidatedAddress()
                {
                    streetAddress1 = address.address1,
                    streetAddress2 = address.address2,
                    city = address.city,
                    postalCode = address.zip,
                    province = address.state,
                    countryCode = address.country
                };
                ValidatedAddressResult result = validationSvc.ValidateAddress(unvalidatedAddress, null);
                // Any non-empty result counts as found, and only the first result's geocode is
                // used. A null result or empty list is treated as a failed address.
                if (result?.validationResults != null && result.validationResults.Count > 0)
                {
                    var validated = result.validationResults[0];
                    if (validated.geocode != null)
                    {
                        address.lat = Convert.ToDecimal(result.validationResults[0].geocode.latitude);
                        address.lon = Convert.ToDecimal(result.validationResults[0].geocode.longitude);
                        // lat and lon are written even when zero, but a zero on either axis leaves
                        // validated unchanged.
                        if (address.lat != 0 && address.lon != 0)
                            address.validated = AddressEnums.ADDRESS_VALIDATION.ZIP_LAT_LON_VALIDATED;
                    }
                }
                else
                {
                    // For inet users, when the global profile does not validate inet addresses, a
                    // failed address is accepted as is instead of throwing.
                    if (user.userType == User.UserType.Inet && !validateInetAddresses)
                        return;
                    throw new DataValidationException(string.Format(ADDRESS_INVALID, type));
                }
            }
        }

        /// <summary>
        /// Only runs with at least one parcel; otherwise the order's own pieces and weight stay. A
        /// parcel without pieces counts as 1 and one without weight adds 0. Example: parcels (2
        /// pieces, 10) and (none, none) give pieces 3, weight 10.
        /// </summary>
        private static void CalculatePiecesAndWeight(OnDemandOrder order)
        {
            if(order.parcels?.Count > 0)
            {
                int pieces = 0;
                int weight = 0;
                foreach (Parcel parcel in order.parcels)
                {
                    pieces += parcel.pieces.HasValue ? (int)parcel.pieces : 1;
                    weight += parcel.weight.GetValueOrDefault();
                }
                order.pieces = pieces;
                order.weight = weight;
            }
        }

        public static void ValidateCustomerFields(OnDemandOrder order, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(order, nameof(order));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ICustomerService customerSvc = new CustomerService();
            Customer cust = customerSvc.GetCustomerAllowedByUser(user, order.custId, false);
            // Copies, so the fallback fetch below can replace the reference list without touching
            // the customer's own.
            var references = new List<StoredFieldReference>(cust.validReferences);
            var billingGroups = new List<StoredFieldReference>(cust.billingGroups);
            if (cust.fieldRequiredSettings["referenceRequired"] && string.IsNullOrEmpty(order.reference1))
                throw new DataValidationException(string.Format(REFERENCE_1_REQUIRED, order.custId));
            if (cust.fieldRequiredSettings["reference2Required"] && string.IsNullOrEmpty(order.reference2))
                throw new DataValidationException(string.Format(REFERENCE_2_REQUIRED, order.custId));
            // The reference list is fetched separately only when the customer carries none and
            // either reference validation is on.
            if((cust.fieldRequiredSettings["validateReference"] || cust.fieldRequiredSettings["validateReference2"]) && references.IsNullOrEmpty())
                references = new List<StoredFieldReference>(customerSvc.getCustomerReferences(order.custId, user));
            // Reference 1 and 2 are checked against the same list, ignoring case. Empty values
            // skip this; requiredness is checked above.
            if (cust.fieldRequiredSettings["validateReference"] &&
                !string.IsNullOrEmpty(order.reference1) && !references.Exists(x => string.Equals(x.value, order.reference1, StringComparison.OrdinalIgnoreCase)))
                throw new DataValidationException(string.Format(INVALID_REFERENCE, order.reference1, order.custId));
            if (cust.fieldRequiredSettings["validateReference2"] &&
                !string.IsNullOrEmpty(order.reference2) && !references.Exists(x => string.Equals(x.value, order.reference2, StringComparison.OrdinalIgnoreCase)))
                throw new DataValidationException(string.Format(INVALID_REFERENCE, order.reference2, order.custId));
            if (cust.fieldRequiredSettings["billingGroupRequired"] && string.IsNullOrEmpty(order.customerBillingGroup))
                throw new DataValidationException(string.Format(BILLING_GROUP_REQUIRED, order.custId));
            // Billing groups have no fallback fetch, so with validation on and no groups stored,
            // any non-empty group is rejected.
            if (cust.fieldRequiredSettings["validateBillingGroup"] &&
                !string.IsNullOrEmpty(order.customerBillingGroup) && !billingGroups.Exists(x => string.Equals(x.value, order.customerBillingGroup, StringComparison.OrdinalIgnoreCase)))
                throw new DataValidationException(string.Format(INVALID_BILLING_GROUP, order.customerBillingGroup, order.custId));
            if (cust.fieldRequiredSettings["serviceTypeReq"] && !order.serviceType.HasValue)
                throw new DataValidationException(string.Format(SERVICE_TYPE_REQUIRED, order.custId));
        }
        #endregion

    }
}
