/*
 * Declares customer credit operations keyed by customer id: an order-total limit check, plus read,
 * delete and upsert of CustomerCredit.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomerCreditService
	{
		bool IsOrderWithinCreditLimit(int custId, decimal orderTotal, User user);

		CustomerCredit GetCustomerCredit(User user, int custId);

		int DeleteCustomerCredit(User user, int custId);

		int UpsertCustomerCredit(User user, CustomerCredit cc);
	}
}
