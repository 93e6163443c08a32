/*
 * Fetches one permissions row for a user through GetPermissionsForUser, for either the current
 * user name or a given ID, opening a new data context per call.
 */
using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.Permissions;
using System;
using System.Linq;
using System.Transactions;
using System.Web.Security;

namespace LordeVan.MiddleTier.DataAccess
{
    public static class PermissionsRepository
    {
        public static spGetPermissionsRecursiveResult GetPermissionsForCurrentUser()
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    var perms = dc.GetPermissionsForUser(SyradexDataAccessUtils.GetCurrentUserName());
                    // Single throws unless exactly one row comes back, so a user with none or
                    // several rows gets an exception, not null.
                    return perms.Single();
                }

                catch
                {
                    throw;
                }
            }
        }

        public static spGetPermissionsRecursiveResult GetPermissionsByUserID(string userID)
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                var perms = dc.GetPermissionsForUser(userID);
                // The same one-row rule applies here.
                return perms.Single();
            }
        }
    }
}
