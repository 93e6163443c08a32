/*
 * Checks whether a user may use a given address or enter addresses by hand, based on that user's
 * internet-user settings, and throws PermissionDeniedException when the settings forbid it. Each
 * method builds a new InetUserService and loads the settings for the user before it decides.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices.PermissionChecks
{
    public static class AddressPermissions
    {
        public static readonly string NOT_ALLOWED = "Access to the address ID {0} is not allowed for user ID {1}";
        public static readonly string ADDRESS_BOOK_LOCKED_ERR = "Your account does not have sufficient privileges to use manually entered addresses. Please select an address id from your address book.";

        public static void ValidateAddressBookAccess(string userId, int? addressId)
        {
            // The service is created on each call rather than shared, so every check loads
            // settings afresh.
            IInetUserService inetSvc = new InetUserService();
            InetUser inet = inetSvc.Get(userId, User.CreateInetUser(userId));

            // Without address-book access, only the user's default origin or destination address
            // is allowed. For example, with defaults 5 and 9, address 7 is refused and 9 is
            // accepted; a null address ID passes only when a default is also null.
            if (!inet.allowAddressBookAccess
                && addressId != inet.defaultDestAddressId
                && addressId != inet.defaultOriginAddressId
                )
            {
                throw new PermissionDeniedException(String.Format(NOT_ALLOWED, addressId, userId));
            }
        }

        public static void ValidateAddressIdsIfAddressBookLocked(User user, int? originId, int? destId)
        {
            // Users who are not internet users pass with no lookup.
            if (user.IsInetUser)
            {
                IInetUserService inetSvc = new InetUserService();
                InetUser inet = inetSvc.Get(user.GetInetUserID(), user);

                if (inet.addressBookLocked)
                {
                    // A locked address book requires both origin and destination to be
                    // address-book IDs; if either is null, the address is treated as entered by
                    // hand and refused.
                    if (originId == null || destId == null)
                    {
                        throw new PermissionDeniedException(ADDRESS_BOOK_LOCKED_ERR);
                    }
                }
            }
        }
    }
}
