using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;


namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IBillingCycleService
    {
        /// <summary>
        /// Gets the collection of All Billing Cycle.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>
        /// The collection of All Billing Cycle in the database.
        /// </returns>
        BillingCycles GetAllBillingCycles(User user);

        /// <summary>
        /// Gets the collection of Billing Cycle by Ids.
        /// </summary>
        /// <param name="ids">The list of identifiers used to query billing cycles.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The collection of Billing Cycles with the specified IDs.</returns>
        BillingCycles GetBillingCycleByIds(List<int> ids, User user);

        /// <summary>
        /// Inserts a new record into the database.
        /// </summary>
        /// <param name="billingCycle">The billing cycle.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The count of records inserted into the database.
        /// </returns>
        int InsertBillingCycle(BillingCycle billingCycle, User user);

        /// <summary>
        /// Inserts a new billing cycle into the database.
        /// </summary>
        /// <param name="description">The new billing cycle.</param>
        /// <param name="user">User object</param>
        /// <returns>The count of records inserted into the database.
        /// </returns>
        int InsertBillingCycle(string description, User user);

        /// <summary>
        /// Updates a new record into the database.
        /// </summary>
        /// <param name="billingCycle">The billingg Cycle.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        void UpdateBillingCycle(BillingCycle billingCycle, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Deletes the specified Billing Cycle from the database.
        /// </summary>
        /// <param name="ids">The list of identifiers used to delete billing cycles.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The count of records deleted.</returns>
        int DeleteBillingCycle(List<int> ids, User user);
    }
}
