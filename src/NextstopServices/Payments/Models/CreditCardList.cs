/*
 * A list of CreditCard objects, with constructors for an empty list, a copy of any sequence, or
 * cards passed directly as arguments.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.Payments.Models
{
    public class CreditCards: List<CreditCard>
    {

        public CreditCards()
        {
        }

        public CreditCards(IEnumerable<CreditCard> creditCards)
            : base(creditCards)
        {
        }

        public CreditCards(params CreditCard[] creditCards)
        {
            foreach (CreditCard c in creditCards)
                Add(c);
        }
    }
}
