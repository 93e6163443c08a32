/*
 * Authorizes credit card charges through a Plug 'n Pay gateway client that is built lazily from
 * the global profile. PreAuthorization checks the amount and the card, makes sure the client
 * exists, then calls Authorize inside InvokeWithRetry and validates each raw response. Host, user
 * and decrypted password are loaded once under a lock and reused until InvalidateConfig clears the
 * initialized flag, which makes the next request reload them. Validation maps an empty reply or a
 * known network message to RemoteConnectionException, a card-number rejection to
 * DataValidationException, and any other gateway failure to RemoteTransactionException.
 */
using System;
using System.Web;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.PaymentProcessing;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    /// <summary>
    /// The ICreditCard implementation that serves Plug 'n Pay requests
    /// </summary>
    public class PlugNPayCreditCardProxy : ProxyBase
    {
        // Member variables
        private IProfileService profileSvc;
        /// <summary>
        /// Gateway client; it is replaced only inside the locked block of InitializeIfNecessary,
        /// together with the credentials below.
        /// </summary>
        private ICreditCard proxy;
        private string host;
        private string userId;
        private string password;
        /// <summary>
        /// Guards both the lazy setup and InvalidateConfig, so a reset cannot interleave with a
        /// half-finished initialization.
        /// </summary>
        private readonly object lockObj = new object();
        private bool initialized;

        /// <summary>
        /// Default constructor
        /// </summary>
        public PlugNPayCreditCardProxy()
        {
            this.profileSvc = new ProfileService();
            this.initialized = false;
        }

        // Constants
        public const string UNABLE_TO_CONNECT_ERR = "Unable to connect to the remote server";
        public const string CONNECTION_RESOLUTION_ERR = "The remote name could not be resolved";
        public const string CLOSED_CONNECTION_ERR = "The underlying connection was closed";
        public const string INVALID_CREDIT_CARD_NUM_ERR = "Payment Gateway: Credit card information not accepted";
        public const string NO_RESPONSE_ERR_FMT = "No response was received when authorizing credit card: {0}";
        public const string HOST_CONNECTION_ERR_FMT = "A connection error was received when connecting to '{0}' for user '{1}' while processing credit card: '{2}'";
        public const string CREDIT_CARD_TRANSACTION_ERR_FMT = "The credit card transaction ({0}) for {1} was unable to be processed: {2}";
        public const string CREDIT_CARD_CONFIG_MISSING_ERR = "The credit card configuration data is missing";
        public const string CREDIT_CARD_CONFIG_INVALID_ERR = "The credit card configuration data is invalid";
        /// <summary>
        /// Regex character class; matching characters are stripped from the gateway error message
        /// before it is placed in an exception.
        /// </summary>
        public const string INVALID_CHAR_SET = @"[/\:*?<>|""']+";

        #region Public Methods

        /// <summary>
        /// Processes a pre-authorization request
        /// </summary>
        /// <param name="cc">The credit card to process</param>
        /// <param name="amount">The amount to authorize</param>
        /// <returns>A credit card DTO with status fields</returns>
        public CreditCardDTO PreAuthorization(CreditCard cc, decimal amount)
        {
            // Amount and card are checked before initialization, so bad input fails without
            // loading or decrypting configuration.
            PaymentProcessorPermissions.ValidateChargeAmountGreaterThanZero(amount);
            cc.Validate();
            this.InitializeIfNecessary();
            PlugNPayAuthorizeResponse validatedResp = null;

            // Validation runs inside the retried delegate, so exceptions thrown by
            // ValidateResponse reach InvokeWithRetry just like those thrown by the gateway call;
            // validatedResp holds the result of the attempt that completed.
            this.InvokeWithRetry(() =>
                {
                    var resp = this.proxy.Authorize(amount, cc.name, cc.number, cc.expStr, cc.securityCode, cc.address, cc.zip, string.Empty, string.Empty);
                    validatedResp = this.ValidateResponse(cc, resp, amount);
                }, 3, 3, null);

            return new CreditCardDTO(validatedResp);
        }

        /// <summary>
        /// Invalidates the current configuration, if we have one (used to re-configure applications on configuration updates)
        /// </summary>
        public void InvalidateConfig()
        {
            lock (this.lockObj)
            {
                // Only clears the flag; the existing proxy stays in place until the next
                // InitializeIfNecessary replaces it.
                this.initialized = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the proxy instance, if necessary
        /// </summary>
        private void InitializeIfNecessary()
        {
            // Only perform if not initialized
            if (!this.initialized)
            {
                // Only lock if we'll be performing the initialization
                lock (this.lockObj)
                {
                    // Check again using lock
                    if (!this.initialized)
                    {
                        // If this throws, initialized stays false, so the next request attempts
                        // the whole setup again.
                        this.PopulatePlugNPayParameters();
                        this.proxy = new LordeVan.Utilities.PaymentProcessing.PlugNPayCreditCard(this.host, this.userId, this.password);
                        this.initialized = true;
                    }
                }
            }
        }

        private void PopulatePlugNPayParameters()
        {
            PaymentProcessorPermissions.ValidatePaymentProcessor(ProfileEnums.CREDIT_CARD_PROCESSING_METHOD.MERCURY);
            GlobalProfile globalProfile = this.profileSvc.GetGlobalProfile(true);
            this.host = globalProfile.plugNPayHost;
            this.userId = globalProfile.plugNPayUserId;
            // Stored encrypted; it is decrypted only after all three values are confirmed present.
            var encryptedPass = globalProfile.plugNPayPassword;

            // Check data integrity
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(this.userId) || string.IsNullOrEmpty(encryptedPass))
            {
                // Missing information
                throw new ConfigurationException(CREDIT_CARD_CONFIG_MISSING_ERR);
            }

            // Decrypt password
            try
            {
                // Any decryption failure is wrapped as an invalid-configuration error with the
                // original exception attached, and its message is logged at debug level.
                this.password = WinAPICryptUtility.Decrypt(encryptedPass, null, EncryptionEnums.ENCRYPTION_TYPE.ASCII);
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message, ex);
                throw new ConfigurationException(CREDIT_CARD_CONFIG_INVALID_ERR, ex);
            }
        }

        /// <summary>
        /// Validates the response for any issues
        /// </summary>
        /// <param name="cc">The credit card being processed</param>
        /// <param name="resp">The response to validate</param>
        /// <param name="amount">the amount</param>
        /// <returns>A valid response object</returns>
        private PlugNPayAuthorizeResponse ValidateResponse(CreditCard cc, ICreditCardResponse resp, decimal amount)
        {
            // Check for network-level errors specifically (not gateway) in the raw response itself (not response obj)
            if (resp == null || string.IsNullOrEmpty(resp.RawResponse))
            {
                // A null response and an empty raw body are both treated as a network failure; the
                // card appears only as its name and last four digits.
                throw new RemoteConnectionException(string.Format(NO_RESPONSE_ERR_FMT, cc.ToString()));
            }
            // Network errors are found by substring match on the raw text, so a reply containing,
            // for example, "The underlying connection was closed" is treated as a connection
            // failure.
            if (resp.RawResponse.Contains(CONNECTION_RESOLUTION_ERR) ||
                resp.RawResponse.Contains(CLOSED_CONNECTION_ERR) ||
                resp.RawResponse.Contains(UNABLE_TO_CONNECT_ERR))
            {
                // The message carries host and user id but not the password.
                throw new RemoteConnectionException(string.Format(HOST_CONNECTION_ERR_FMT, this.host, this.userId, cc.ToString()));
            }

            // Log an api call
            PlugNPayAuthorizeResponse authorizeResponse = (PlugNPayAuthorizeResponse) resp;
            // The raw response is URL-decoded before logging so it reads as plain text; the card
            // is identified by its last four digits.
            Log.Debug(string.Format("CC Response for card with last four = {0}: {1}", cc.lastFour, HttpUtility.UrlDecode(authorizeResponse.RawResponse)));

            // Check status code
            if ((authorizeResponse != null && authorizeResponse.FinalStatus != "success")
                && (authorizeResponse != null && authorizeResponse.MErrMsg != "000:"))
            {
                // Example: an MErrMsg of "Invalid Credit Card Number" has nothing stripped and is
                // matched on the next line.
                var errMsg = authorizeResponse != null ? StringUtility.RemoveSpecifiedChars(authorizeResponse.MErrMsg, INVALID_CHAR_SET) : null;

                if (errMsg != null && errMsg.Contains("Invalid Credit Card Number"))
                {
                    // The gateway's own wording is replaced by a fixed message.
                    throw new DataValidationException(INVALID_CREDIT_CARD_NUM_ERR);
                }

                // "C" formats the amount with the current culture's currency, e.g. 12.5 becomes
                // "$12.50" under en-US.
                throw new RemoteTransactionException(string.Format(CREDIT_CARD_TRANSACTION_ERR_FMT, cc.ToString(), amount.ToString("C"), errMsg));
            }

            // Reached when FinalStatus is "success" or when MErrMsg is "000:".
            return authorizeResponse;
        }

        #endregion
    }
}
