using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using System;
using System.Linq;
using System.Text;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// Internet user lookup and password checks for xInternet logins.
    /// </summary>
    public static class InetUserBusinessLogic
    {
        /// <summary>
        /// This gets a list of all customers that an Internet User has access to.
        /// </summary>
        /// <param name="inetUserID"></param>
        /// <returns></returns>
        public static string GetInternetUserCustomers(string inetUserID)
        {
            String inetUserCustomers = null;
            StringBuilder custAssoc = new StringBuilder();
            // Builds a comma list with a trailing comma. For example, CustIDs 5 and 9 give "5,9,".
            // If there are no rows, this returns null rather than an empty string.
            var custDto = InetUserRepository.GetInternetUserCustomers(inetUserID);
            
            foreach (var item in custDto)
            {
                custAssoc.Append(String.Format("{0},", item.CustID));
            }
            if (custAssoc.Length > 0) {
                inetUserCustomers = custAssoc.ToString();
            }

            return inetUserCustomers;
        }

        public static InternetUserDTO GetInternetUser(string userID)
        {
            return InetUserRepository.GetInternetUser(userID);
        }

        /// <summary>
        /// Gets Internet user, performing authentication in the process. If user doesn't exist or password is incorrect, returns null. 
        /// </summary>
        /// <param name="userID">userID of inet user</param>
        /// <param name="password">password of inet user, plaintext</param>
        /// <returns>InternetUserDTO</returns>
        public static InternetUserDTO GetInternetUserWithAuthentication(string userID, string password)
        {
            // The result stays null unless a password check passes, so an unknown user and a wrong
            // password look the same to the caller.
            InternetUserDTO inetUserDTO = null;

            InetUser inetUser = null;
            User user = User.CreateInetUser(userID, false).ElevatePrivilege(); // Always use elevated privelidges for inet users.
            try
            {
                IInetUserService inetUserService = new InetUserService();
                // A missing user is swallowed here so that it falls through to the null result
                // instead of throwing.
                inetUser = inetUserService.Get(userID, user);
            }
            catch (EntityDoesNotExistException){ }

            // The lambda reads inetUser when it is called. It is only called after a password
            // check, which both require inetUser to be non-null.
            var mapToDto = new Func<InternetUserDTO>(() => new InternetUserDTO()
                {
                    UserID = userID,
                    CanViewRoutes = inetUser.viewRouteStops,
                    CanModifyRouteStops = inetUser.modifyRouteStops
                });

            IAuthenticationService authService = new AuthenticationService();

            // The primary password is tried first. The additional password is only tried when the
            // primary check fails.
            if (inetUser != null && authService.IsPasswordValidWithOptionalUpdate(user, password, inetUser.hashedPassword))
            {
                inetUserDTO = mapToDto();
            }
            else if ((inetUser?.hashedAdditionalPassword != null)
                && authService.IsPasswordValidWithOptionalUpdate(User.CreateInetUser(userID, false), password, inetUser.hashedAdditionalPassword))
            {
                inetUserDTO = mapToDto();
            }
            return inetUserDTO;
        }
    }
}
