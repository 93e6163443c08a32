/*
 * Declares create, read, update and delete for CreditCardType records by int id, with batch forms
 * that take a list of ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Payments
{
    public interface ICreditCardTypeService
    {
        CreditCardTypes GetAllCreditCardTypes(User user);
        CreditCardTypes GetCreditCardTypes(List<int> ids, User user);
        CreditCardType GetCreditCardType(int id, User user);
        int CreateCreditCardType(CreditCardType creditCardType, User user);
        void UpdateCreditCardType(CreditCardType creditCardType, User user, bool skipRowVersionCheck = false);
        /// <summary>
        /// Both delete forms return an int and keep bypassValidation false unless the caller sets
        /// it.
        /// </summary>
        int DeleteCreditCardTypes(List<int> ids, User user, bool bypassValidation = false);
        int DeleteCreditCardType(int id, User user, bool bypassValidation = false);
    }
}
