using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IAuthorizationService
    {
        /// <summary>
        /// Checks for existing email address.
        /// </summary>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="type">The type (SYRADEX/AGENT).</param>
        /// <returns>
        /// Flag indicating whether or not the email exists already for the type (SYRADEX/AGENT).
        /// </returns>
        bool CheckForExistingEmailAddress(string emailAddress, AuthenticationEnums.AUTHENTICATION_TYPES type);
    }
}
