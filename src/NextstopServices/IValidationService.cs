using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IValidationService
    {
        /// <summary>
        /// GetCachedAddress and DeleteAddressCache take the same unvalidated address shape as
        /// ValidateAddress.
        /// </summary>
        ValidatedAddressResult ValidateAddress(UnvalidatedAddress addrToValidate, string syradexId = null);

        ValidatedAddressResult GetCachedAddress(UnvalidatedAddress addrToValidate);

        int DeleteAddressCache(UnvalidatedAddress unvalidatedAddress);
    }
}
