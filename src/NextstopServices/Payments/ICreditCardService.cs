/*
 * Declares inserting a credit card authorization for a customer and listing a customer's cards by
 * int customer id.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Payments.Models;
using LordeVan.Utilities.PaymentProcessing;
using System;

namespace LordeVan.MiddleTier.NextstopServices.Payments
{
    public interface ICreditCardService
    {
        /// <summary>
        /// Returns a nullable int. orderId, prevTokenId and dateLastAuthorized default to null, and
        /// isNewOrder defaults to false.
        /// </summary>
        int? InsertCreditCardAuth(int custId, User user, CreditCardDTO ccAuth, decimal? orderId = null, string prevTokenId = null, DateTime? dateLastAuthorized = null, bool isNewOrder = false);
        CreditCards GetCreditCardsByCustId(User user, int custId);
    }
}
