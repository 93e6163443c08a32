/*
 * Declares licensing proxy calls: an asynchronous batch of ApiUsageDetail records, a login audit
 * insert, a distance lookup returning a decimal, and address validation.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public interface ILicensingServiceProxy
    {
        /// <summary>
        /// Returns a Task, so the caller must await it to observe completion or failure.
        /// </summary>
        Task CallApiUsageAuditorBatch(IList<ApiUsageDetail> details);
        void InsertCustomerLoginAudit(CustomerLogin customerLogin);
        /// <summary>
        /// syradexId is optional on both lookups and defaults to null.
        /// </summary>
        decimal DoGoogleDistanceCalc(string origin, string dest, bool useShortestDistance, string syradexId = null);
        List<ValidatedAddress> DoGoogleAddressValidation(UnvalidatedAddress addrToValidate, string syradexId = null);
    }
}
