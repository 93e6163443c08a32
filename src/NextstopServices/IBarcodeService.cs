using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Both methods take the same isInetAddress and inetUserId pair. It defaults to a non-internet
    /// address with no user ID, so a caller passing an internet address must set both arguments
    /// together.
    /// </summary>
    public interface IBarcodeService
    {
        /// <summary>
        /// Returns a barcode for the requested address in the SYRADEX/DIS/DEST format.
        /// </summary>
        /// <param name="addressId">The single address ID.</param>
        /// <param name="user">The user</param>
        /// <param name="isInetAddress">Whether it is an XdUser (from Internet) or an NS User.</param>
        /// <param name="inetUserId">Only used if an isInetAddress is true, and the string is base64encoded.</param>
        /// <returns>A barcode text string with prefix, suffix, and address name.</returns>
        string GetAddressBarcode(int addressId, User user, bool isInetAddress = false, string inetUserId = null);

        /// <summary>
        /// Builds and sends a location barcode as an email.
        /// </summary>
        /// <param name="addressId">Id of the address point.</param>
        /// <param name="emailInfo">The inet email information used to create the email.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="isInetAddress">Flag indicating whether or not the address is an internet user's address.</param>
        /// <param name="inetUserId">The internet user identifier.</param>
        void BuildAndSendLocationBarcodeAsEmail(int addressId, InetEmail emailInfo, User user, bool isInetAddress = false, string inetUserId = null);
    }
}
