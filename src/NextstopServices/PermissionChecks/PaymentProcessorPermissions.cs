/*
 * Checks credit-card use on an order against the system's configured processing method and each
 * internet user's card-usage setting. The main check rejects a card when processing is disabled.
 * It also applies per-user allowed or required rules only when the method is MERCURY, and then
 * validates the card itself. Other methods check that the configured processor matches an expected
 * one, that a charge is positive, and that card use comes with rating the order. A profile service
 * and an internet-user service are created once by the static constructor and shared by every
 * call.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    public static class PaymentProcessorPermissions
    {
        /// <summary>
        /// Runs once before first use; the two services it builds are shared by all static methods.
        /// </summary>
        static PaymentProcessorPermissions()
        {
            profSvc = new ProfileService();
            inetUserSvc = new InetUserService();
        }

        private static IInetUserService inetUserSvc;
        private static IProfileService profSvc;

        public const string CREDIT_CARD_NOT_ALLOWED = "The user '{0}' is not permitted to use a credit card";
        public const string CREDIT_CARD_REQUIRED = "The user '{0}' is required to use a credit card";
        public const string INVALID_PAYMENT_PROCESSOR = "The configured payment processor ({0}) cannot be used for this transaction";
        public const string GREATER_THAN_ZERO_CHARGE_AMOUNT_REQUIRED = "The amount charged to a credit card [{0}] must be greater than zero";
        public const string CREDIT_CARD_PROCESSING_DISABLED = "The system is not configured to accept credit cards";
        public const string ORDER_NOT_RATED_WITH_CREDIT_CARD = "The order must be rated in order to use a credit card";

        /// <summary>
        /// A null card means the caller is not paying by card, so only the "card required" rule can
        /// fail in that case.
        /// </summary>
        public static void ValidateCreditCardUsage(User user, CreditCard cc)
        {
            bool useCreditCard = cc != null;
            ProfileEnums.CREDIT_CARD_PROCESSING_METHOD processingMethod = profSvc.GetCreditCardProcessingMethod();

            // The disabled check comes first, so a card sent to a system with card processing
            // turned off fails before any user settings are loaded.
            if (useCreditCard && processingMethod == ProfileEnums.CREDIT_CARD_PROCESSING_METHOD.DISABLED)
                throw new ConfigurationException(CREDIT_CARD_PROCESSING_DISABLED);

            // Per-user card-usage rules are enforced only for internet users and only when the
            // configured method is MERCURY; under other methods they are not checked here.
            if (user.IsInetUser && processingMethod == ProfileEnums.CREDIT_CARD_PROCESSING_METHOD.MERCURY)
                ValidateInetCreditCardSettings(user, useCreditCard);

            // The card's own validation runs last, after the permission checks have passed.
            if (useCreditCard) cc.Validate();
        }
     
        public static void ValidateChargeAmountGreaterThanZero(decimal amount)
        {
            // Zero is rejected as well as negative values; the amount is shown as currency using
            // the current culture's format.
            if (amount <= 0)
                throw new DataValidationException(string.Format(
                    GREATER_THAN_ZERO_CHARGE_AMOUNT_REQUIRED, amount.ToString("C")
                ));
        }

        public static void ValidatePaymentProcessor(ProfileEnums.CREDIT_CARD_PROCESSING_METHOD expectedMethod)
        {
            var configMethod = profSvc.GetCreditCardProcessingMethod();
            // The message reports the configured method, not the expected one, so the caller sees
            // what the system is actually set to.
            if (configMethod != expectedMethod)
                throw new ConfigurationException(string.Format(
                    INVALID_PAYMENT_PROCESSOR, configMethod
                ));
        }

        public static void ValidateOrderRatedWithCreditCardUse(User user, bool useCreditCard, bool rateOrder)
        {
            // Users who are not internet users never have a card required, so for them only
            // useCreditCard matters.
            bool creditCardRequired = false;
            if (user.IsInetUser)
            {
                var inet = inetUserSvc.Get(user.GetInetUserID(), user);
                creditCardRequired = inet.creditCardUsage == InetUserEnums.CREDIT_CARD_USAGE.REQUIRED;
            }

            // A card may be used, or be required, only when the order is being rated. For example,
            // rateOrder false with useCreditCard true throws, and rateOrder true always passes.
            if (!rateOrder && (creditCardRequired || useCreditCard))
                throw new DataValidationException(ORDER_NOT_RATED_WITH_CREDIT_CARD);
        }

        private static void ValidateInetCreditCardSettings(User user, bool useCreditCardSelected)
        {
            InetUser inet = inetUserSvc.Get(user.GetInetUserID(), user);

            // Selecting a card fails only under NOT_ALLOWED, and not selecting one fails only
            // under REQUIRED; any other usage setting passes either way.
            if (useCreditCardSelected)
            {
                if (inet.creditCardUsage == InetUserEnums.CREDIT_CARD_USAGE.NOT_ALLOWED)
                    throw new PermissionDeniedException(string.Format(
                        CREDIT_CARD_NOT_ALLOWED, inet.friendlyName
                    ));
            }
            else
            {
                if (inet.creditCardUsage == InetUserEnums.CREDIT_CARD_USAGE.REQUIRED)
                    throw new DataValidationException(string.Format(
                        CREDIT_CARD_REQUIRED, inet.friendlyName
                    ));
            }
        }
    }
}
