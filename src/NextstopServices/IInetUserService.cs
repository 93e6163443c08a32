/*
 * Declares the contract for InetUser records, keyed by string id, and their related data. That
 * covers lookup, paged search, create, edit and remove, account helpers for passwords and user
 * names, a per-user string data value, and link sets for custom procedures, drivers, customers and
 * contract stops. Most members take a User. GetBypassPermissionChecks, AddInetUserUsingDefaults,
 * ChangePassword, UserNameExists, InsertInetCustomer and SetPassword take no User argument.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.InetUsers;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IInetUserService
    {
        InetUsers Get(User user);
        InetUser Get(string id, User user);
        /// <summary>
        /// Looks up one user by string id, like Get, but takes no User argument.
        /// </summary>
        InetUser GetBypassPermissionChecks(string id);
        /// <summary>
        /// Sort column and direction are nullable, with ID and ASCENDING as defaults.
        /// </summary>
        InetUsers Get(List<string> ids,
                      User user,
                      InetUserEnums.INET_USER_SEARCH_COLUMN? sortColumn
                                       = InetUserEnums.INET_USER_SEARCH_COLUMN.ID,
                      SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);
        /// <summary>
        /// With only a user given, this uses page 0, size 0, sort ID ascending, search column ALL
        /// and empty search text.
        /// </summary>
        PaginatedInetUsers SearchInetUsers(User user,
                            int pageNum = 0,
                            int pageSize = 0,
                            InetUserEnums.INET_USER_SEARCH_COLUMN? sortColumn
                                                    = InetUserEnums.INET_USER_SEARCH_COLUMN.ID,
                            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                            InetUserEnums.INET_USER_SEARCH_COLUMN? searchColumn 
                                                       = InetUserEnums.INET_USER_SEARCH_COLUMN.ALL,
                            string searchText = "");
        /// <summary>
        /// Returns the new record's id as a string, matching the string keys used by Get and
        /// Remove.
        /// </summary>
        string Create(InetUser inetUser, User user);
        /// <summary>
        /// skipRowVersionCheck and setAdditionalPassword both default to false.
        /// </summary>
        void Edit(InetUser inetUser, User user, 
                  bool skipRowVersionCheck = false,
                  bool setAdditionalPassword = false);
        int Remove(string id, User user);
        int Remove(List<string> ids, User user);
        /// <summary>
        /// Takes a user id, customer id, email, phone, friendly name and password, and returns a
        /// bool. allowRSDAccess defaults to false.
        /// </summary>
        bool AddInetUserUsingDefaults(string userId, int custID, string email, string phone, string friendlyName,
                                      string password, bool allowRSDAccess = false);
        /// <summary>
        /// Takes both the old and the new password and returns a bool. SetPassword takes only the
        /// new one.
        /// </summary>
        bool ChangePassword(string userId, string oldPassword, string newPassword);
        bool UserNameExists(string userId);
        int InsertInetCustomer(InetCustomer inetCustomer);
        void SetPassword(string userId, string password);

        /// <summary>
        /// Reads and writes a single string of data tied to the passed User.
        /// </summary>
        string GetInetUserData(User user);
        void UpdateInetUserData(User user, string data);


        /// <summary>
        /// One overload takes a single inet user id and the other a list, and both return one
        /// InetUserCustomProcedures collection.
        /// </summary>
        InetUserCustomProcedures GetInetUserCustomProcedures(string inetUserId, User user);
        InetUserCustomProcedures GetInetUserCustomProcedures(List<string> inetUserIds, User user);
        void CreateInetUserCustomProcedure(InetUserCustomProcedure inetUserCustomProcedure, User user);
        void EditInetUserCustomProcedures(InetUserCustomProcedures inetUserCustomProcedures, User user);
        /// <summary>
        /// One overload removes a single procedure link by procedureId. The other takes only the
        /// user id.
        /// </summary>
        int RemoveInetUserCustomProcedures(string inetUserId, int procedureId, User user);
        int RemoveInetUserCustomProcedures(string inetUserId, User user);

        /// <summary>
        /// Driver links have get, create, edit and two remove forms: one by driverId, and one
        /// taking only the user id.
        /// </summary>
        InetUserDrivers GetInetUserDrivers(string inetUserId, User user);
        void CreateInetUserDriver(InetUserDriver inetUserDriver, User user);
        void EditInetUserDrivers(InetUserDrivers inetUserDrivers, User user);
        int RemoveInetUserDrivers(string inetUserId, int driverId, User user);
        int RemoveInetUserDrivers(string inetUserId, User user);

        /// <summary>
        /// Customer links have the same set of forms, with custId in the targeted remove.
        /// </summary>
        InetUserCustomers GetInetUserCustomers(string inetUserId, User user);
        void CreateInetUserCustomer(InetUserCustomer inetUserCustomer, User user);
        void EditInetUserCustomers(InetUserCustomers inetUserCustomers, User user);
        int RemoveInetUserCustomers(string inetUserId, int custId, User user);
        int RemoveInetUserCustomers(string inetUserId, User user);

        /// <summary>
        /// Contract stop links are plain lists of int ids for one inet user, not model collections.
        /// </summary>
        void CreateInetUserContractStops(string inetUserId, List<int> contractStopIds, User user);
        List<int> GetInetUserContractStops(string inetUserId, User user);
        void EditInetUserContractStops(string inetUserId, List<int> contractStopIds, User user); 
        int RemoveInetUserContractStops(string inetUserId, User user);

        /// <summary>
        /// Returns a list of strings and takes only the User.
        /// </summary>
        List<string> GetDistinctAddressBookGroups(User user);
    }
}
