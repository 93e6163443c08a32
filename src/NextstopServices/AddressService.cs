/*
 * Reads and writes two kinds of stored address, the per-user internet address book and the XD
 * address points, plus the label links attached to XD points, all through stored procedures run by
 * the shared IdbUtility. Paged reads take two steps: a search procedure returns the IDs for the
 * page with a total count, then a by-IDs procedure loads the full rows for those IDs. Public
 * methods check arguments and then the UserAccessChecks permission before touching the database.
 * Address book calls resolve an owning user ID through GetAddressBookOwner, and rows read back are
 * filtered to that owner. XD point reads, inserts, updates and deletes also read or rewrite the
 * point's label links through the Labels region methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Internet address book (tblInetAddressPoints) and XD address points (tblAddressPoints), with their labels.
    /// </summary>
    public class AddressService : IAddressService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(AddressService));

        /// <summary>
        /// Every stored procedure call in this class goes through this one instance, supplied by
        /// either constructor.
        /// </summary>
        private IdbUtility db;

        // Internet address book
        private const string SP_SELECT_INET_ADDRESS_IDS_BY_SEARCH = "spWS_SelectInetAddressIdsBySearch";
        private const string SP_SELECT_INET_ADDRESSES_BY_IDS = "spWS_SelectInetAddressesByIds";
        private const string SP_INSERT_INET_ADDRESS = "spWS_InsertInetAddress";
        private const string SP_UPDATE_INET_ADDRESS = "spWS_UpdateInetAddress";
        private const string SP_DELETE_INET_ADDRESSES_BY_IDS = "spWS_DeleteInetAddressesByIds";
        private const string SP_SEARCH_INET_ADDRESSES = "spWS_SearchInetAddresses";

        // XD address points
        private const string SP_SELECT_ADDRESS_POINT_IDS_BY_SEARCH = "spWS_SelectAddressPointIdsBySearch";
        private const string SP_SELECT_ADDRESS_POINTS_BY_IDS = "spWS_SelectAddressPointsByIds";
        private const string SP_INSERT_ADDRESS_POINT = "spWS_InsertAddressPoint";
        private const string SP_UPDATE_ADDRESS_POINT = "spWS_UpdateAddressPoint";
        private const string SP_DELETE_ADDRESS_POINTS_BY_IDS = "spWS_DeleteAddressPointsByIds";

        // Labels
        private const string SP_GET_LABELS_FOR_ADDRESS_POINT = "spWS_SelectLabelsAddressPoints";
        private const string SP_INSERT_LABEL_ADDRESS_POINT = "spWS_InsertLabelsForAddressPoints";
        private const string SP_DELETE_LABEL_FOR_ADDRESS_POINT = "spWS_DeleteLabelForAddressPoint";
        private const string SP_DELETE_ALL_LABELS_FOR_ADDRESS_POINT = "spWS_DeleteAllLabelsForAddressPoint";

        /// <summary>
        /// These public formats are the messages for missing, changed, duplicate or ownerless
        /// address book and point operations; callers can match on the same text.
        /// </summary>
        public const string ADDRESS_NOT_FOUND_FMT = "No address with ID '{0}' was found";
        public const string ADDRESS_OUT_OF_SYNC_FMT = "The address with ID '{0}' has been modified by another user";
        public const string ADDRESS_POINT_NOT_FOUND_FMT = "No address point with ID '{0}' was found";
        public const string ADDRESS_POINT_OUT_OF_SYNC_FMT = "The address point with ID '{0}' has been modified by another user";
        public const string DUPLICATE_ADDRESS_FMT = "An address named '{0}' at '{1}' already exists in the address book of user '{2}'";
        public const string INET_USER_REQUIRED = "An internet user ID is required to use the address book";
        /// <summary>
        /// Filled with the expected count, always 1 here, and the count the procedure reported.
        /// </summary>
        private const string ADDRESS_LABEL_NOT_DELETED_CORRECTLY_FMT = "Labels for address not deleted correctly. Expected to delete {0} but deleted {1}.";

        /// <summary>
        /// Builds a dbUtility on the connection string from BusinessLogicHelperMethods; the other
        /// constructor accepts any IdbUtility instead.
        /// </summary>
        public AddressService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        public AddressService(IdbUtility db)
        {
            this.db = db;
        }

        #region Internet address book

        /// <summary>
        /// Two-step paged read: the ID search procedure returns one page of IDs plus TotalCount,
        /// then the by-IDs overload loads and owner-filters the full rows with the same sort. The
        /// result carries a page count rather than the total row count.
        /// </summary>
        public PaginatedAddresses GetInetAddresses(User user, int pageNum = 0, int pageSize = 0, AddressEnums.ADDRESS_SEARCH_COLUMN? sortColumn = AddressEnums.ADDRESS_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, string inetUserId = null, SearchRequests<AddressEnums.ADDRESS_SEARCH_COLUMN> searchRequests = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadInetAddresses(user);

            // Resolves whose book is searched before the search requests are checked, so a
            // permission or missing-user error comes first.
            string userId = GetAddressBookOwner(user, inetUserId);
            searchRequests?.Validate();
            // A null request set becomes an empty one so the structured @SearchRequests parameter
            // always has a table to send.
            searchRequests = searchRequests ?? new SearchRequests<AddressEnums.ADDRESS_SEARCH_COLUMN>();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchRequests", SqlDbType.Structured, searchRequests.ToDataTable()));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)(sortDirection ?? SqlEnums.SORT_ORDER.ASCENDING)));
            // Output parameter the procedure sets to the full match count across all pages.
            SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCount);

            List<int> ids = new List<int>();
            foreach (DataRow row in db.FetchSP(SP_SELECT_INET_ADDRESS_IDS_BY_SEARCH, parameters).GetFirstTable().Rows)
                ids.Add(row.GetFromDB<int>("ID").Value);

            // Falls back to the number of IDs on this page when the procedure left TotalCount
            // unset or DBNull.
            int count = totalCount.Value is DBNull || totalCount.Value == null ? ids.Count : (int)totalCount.Value;

            return new PaginatedAddresses
            {
                addresses = GetInetAddresses(ids, user, sortColumn, sortDirection, userId),
                numPages = pageSize > 0 ? (int)Math.Ceiling(count / (double)pageSize) : (count > 0 ? 1 : 0)
            };
        }

        /// <summary>
        /// Loads full address rows for the given IDs and keeps only those the caller may see. The
        /// list may not be null; an empty list returns an empty result without a database call.
        /// </summary>
        public Addresses GetInetAddresses(List<int> ids, User user, AddressEnums.ADDRESS_SEARCH_COLUMN? sortColumn = AddressEnums.ADDRESS_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(ids, nameof(ids));
            UserAccessChecks.UserCanReadInetAddresses(user);

            Addresses addresses = new Addresses();
            if (ids.IsNullOrEmpty()) return addresses;

            string userId = GetAddressBookOwner(user, inetUserId);

            List<SqlParameter> parameters = new List<SqlParameter>();
            // IDs are de-duplicated before they go into the table-valued parameter.
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, DataTableUtility.ListToDataTable(ids.Distinct().ToList(), "ID")));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)(sortDirection ?? SqlEnums.SORT_ORDER.ASCENDING)));

            foreach (DataRow row in db.FetchSP(SP_SELECT_INET_ADDRESSES_BY_IDS, parameters).GetFirstTable().Rows)
            {
                Address address = AddressFromDbRow(row);
                // A row is kept when the caller has elevated privileges, the row has no owner, or
                // its owner equals the resolved book owner ignoring case. A row in someone else's
                // book is dropped silently, not reported as an error.
                if (user.HasElevatedPrivileges || string.IsNullOrEmpty(address.userId) || string.Equals(address.userId, userId, StringComparison.OrdinalIgnoreCase))
                    addresses.Add(address);
            }

            return addresses;
        }

        public Addresses GetAddresses(User user, int pageSize = 0, int pageNum = 0)
        {
            // Passes pageNum and pageSize to the paged overload in that order, though this method
            // declares them the other way round, and returns only the list, without the page
            // count.
            return GetInetAddresses(user, pageNum, pageSize).addresses;
        }

        public Address GetAddress(User user, int addressID, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            // This check is made for the one requested ID, unlike the list overload, which checks
            // reading in general.
            UserAccessChecks.UserCanReadInetAddresses(user, addressID);

            Addresses addresses = GetInetAddresses(new List<int> { addressID }, user, inetUserId: inetUserId);
            // Zero rows covers both a missing ID and a row that the ownership filter in the list
            // overload dropped; both surface as not found.
            if (addresses.Count == 0)
                throw new EntityDoesNotExistException(string.Format(ADDRESS_NOT_FOUND_FMT, addressID));

            return addresses[0];
        }

        /// <summary>
        /// Inserts one address into the resolved owner's book and returns the new ID. With
        /// allowDuplicate false it first rejects an address that matches an existing one on name,
        /// first address line and city.
        /// </summary>
        public int CreateAddress(User curUser, Address address, bool allowDuplicate = true, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(curUser, nameof(curUser));
            ValidationUtility.ValidateArgumentNonNull(address, nameof(address));
            UserAccessChecks.UserCanCreateInetAddresses(curUser);
            ValidationUtility.ValidateObject(address);

            string userId = GetAddressBookOwner(curUser, inetUserId);

            if (!allowDuplicate)
            {
                // The name is used as search criteria to narrow the candidates, then the exact
                // three-field comparison decides. For example an existing "mill lane bakery", "4
                // MILL LN", "leith" blocks a new "Mill Lane Bakery", "4 Mill Ln", "Leith"; a
                // different address2 or zip does not make it distinct.
                var existing = SearchInetAddresses(userId, address.name);
                if (existing.Any(a => string.Equals(a.name, address.name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(a.address1, address.address1, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(a.city, address.city, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new DataValidationException(string.Format(DUPLICATE_ADDRESS_FMT, address.name, address.address1, userId));
                }
            }

            List<SqlParameter> parameters = GetInetAddressParameters(address, userId, curUser);
            parameters.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, curUser.GetCreatedByUpdatedByString(), 50));
            SqlParameter id = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(id);

            db.FetchSP(SP_INSERT_INET_ADDRESS, parameters);

            // The new ID comes back through the @ID output parameter set by the insert procedure.
            return (int)id.Value;
        }

        /// <summary>
        /// Updates an address in the owner's book with an optimistic concurrency check on
        /// rowVersion. The existence lookup runs before any write, so an address outside the
        /// caller's book fails as not found without changing anything.
        /// </summary>
        public void UpdateAddress(User curUser, Address address, int addressID, bool skipRowVersionCheck = false, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(curUser, nameof(curUser));
            ValidationUtility.ValidateArgumentNonNull(address, nameof(address));
            UserAccessChecks.UserCanUpdateInetAddresses(curUser, addressID);
            ValidationUtility.ValidateObject(address);

            // Reused below as the explicit book owner for GetAddress, so the lookup and the update
            // both use this same owner.
            string userId = GetAddressBookOwner(curUser, inetUserId);

            // Throws when the address is not in the user's book
            GetAddress(curUser, addressID, userId);

            List<SqlParameter> parameters = GetInetAddressParameters(address, userId, curUser);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, addressID));
            // When skipRowVersionCheck is set, null goes in place of the row version read earlier,
            // so the procedure has no version to compare against.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : address.rowVersion));
            SqlParameter exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(exists);
            parameters.Add(inSync);

            db.FetchSP(SP_UPDATE_INET_ADDRESS, parameters);

            // The two output bits go to helpers with the not-found and modified-by-another-user
            // messages, existence checked first.
            SqlParameterHelper.ValidateSpResult(exists, string.Format(ADDRESS_NOT_FOUND_FMT, addressID));
            SqlParameterHelper.ValidateDataSync(inSync, string.Format(ADDRESS_OUT_OF_SYNC_FMT, addressID));
        }

        /// <summary>
        /// Single-ID delete that turns a zero row count into EntityDoesNotExistException; the list
        /// overload just returns 0 in that case.
        /// </summary>
        public int DeleteAddress(User user, int addressID, string inetUserId = null)
        {
            int rows = DeleteAddress(user, new List<int> { addressID }, inetUserId);
            if (rows == 0)
                throw new EntityDoesNotExistException(string.Format(ADDRESS_NOT_FOUND_FMT, addressID));

            return rows;
        }

        public int DeleteAddress(User user, List<int> addressIds, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(addressIds, nameof(addressIds));
            // A null list already threw above; an empty list returns 0 before any permission check
            // or database call.
            if (addressIds.IsNullOrEmpty()) return 0;

            // De-duplicated first so each ID is permission-checked once and appears once in the
            // table-valued parameter.
            addressIds = addressIds.Distinct().ToList();
            foreach (int id in addressIds)
                UserAccessChecks.UserCanDeleteInetAddresses(user, id);

            // The owner is resolved after the per-ID checks and is passed to the procedure with
            // the ID list.
            string userId = GetAddressBookOwner(user, inetUserId);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, DataTableUtility.ListToDataTable(addressIds, "ID")));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50));
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            db.FetchSP(SP_DELETE_INET_ADDRESSES_BY_IDS, parameters);

            // The procedure reports how many rows it deleted; an unset or DBNull output counts as
            // 0.
            return rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
        }

        /// <summary>
        /// Free-text search of one user's address book. A null criteria is sent as an empty string.
        /// When limit is given it is sent to the procedure and also enforced here while reading
        /// rows.
        /// </summary>
        public Addresses SearchInetAddresses(string userID, string criteria, int? limit = default)
        {
            ValidationUtility.ValidateArgumentNonNull(userID, nameof(userID));

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userID, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Criteria", SqlDbType.VarChar, criteria ?? string.Empty, -1));
            if (limit.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@Limit", SqlDbType.Int, limit.Value));

            Addresses addresses = new Addresses();
            foreach (DataRow row in db.FetchSP(SP_SEARCH_INET_ADDRESSES, parameters).GetFirstTable().Rows)
            {
                addresses.Add(AddressFromDbRow(row));
                // Stops reading once the limit is reached, even if the procedure returned more
                // rows.
                if (limit.HasValue && addresses.Count >= limit.Value) break;
            }

            return addresses;
        }

        /// <summary>
        /// Searches the whole book, then filters, sorts and pages in memory; pageNum is 1-based
        /// here, unlike the procedure-paged GetInetAddresses.
        /// </summary>
        public PaginatedAddresses SearchAddresses(string userId, string criteria, int pageNum = 1, int pageSize = 25, bool rolodexSearch = false)
        {
            ValidationUtility.ValidateArgumentNonNull(userId, nameof(userId));

            Addresses found = SearchInetAddresses(userId, criteria);

            // Rolodex search: the criteria is the start of the name (or of the address when there is no name)
            if (rolodexSearch && !string.IsNullOrEmpty(criteria))
                found = new Addresses(found.Where(a => a.GetAddress1AsNameIfNullOrEmpty()?.StartsWith(criteria, StringComparison.OrdinalIgnoreCase) == true));

            // Sorted by the same name-or-address value the rolodex filter uses, ignoring case.
            var sorted = found.OrderBy(a => a.GetAddress1AsNameIfNullOrEmpty(), StringComparer.OrdinalIgnoreCase).ToList();

            // Page numbers below 1 are treated as the first page.
            if (pageNum < 1) pageNum = 1;
            var result = new PaginatedAddresses();
            if (pageSize > 0)
            {
                // Example: 60 results at pageSize 25 give 3 pages, and pageNum 3 skips 50 and
                // returns the last 10. A pageNum past the end gives an empty list with the same
                // page count.
                result.numPages = (int)Math.Ceiling(sorted.Count / (double)pageSize);
                result.addresses = new Addresses(sorted.Skip((pageNum - 1) * pageSize).Take(pageSize));
            }
            else
            {
                result.numPages = sorted.Count > 0 ? 1 : 0;
                result.addresses = new Addresses(sorted);
            }

            return result;
        }

        /// <summary>
        /// Decides whose address book a call works on. An explicit inetUserId is used when given,
        /// but an internet user without elevated privileges may only name its own ID. Without one,
        /// an internet user gets its own ID, an elevated non-internet user gets null, and anyone
        /// else gets a DataValidationException.
        /// </summary>
        private string GetAddressBookOwner(User user, string inetUserId)
        {
            if (!string.IsNullOrEmpty(inetUserId))
            {
                // An internet user may only use its own address book
                if (user.IsInetUser && !user.HasElevatedPrivileges && !string.Equals(user.GetInetUserID(), inetUserId, StringComparison.OrdinalIgnoreCase))
                    throw new PermissionDeniedException($"USER {user.GetIdAsString()} does not have permission to use the address book of {inetUserId}");

                // A non-internet user passing an inetUserId gets it back here; this method adds no
                // check for that case.
                return inetUserId;
            }

            if (user.IsInetUser) return user.GetInetUserID();

            if (user.HasElevatedPrivileges) return null;

            throw new DataValidationException(INET_USER_REQUIRED);
        }

        private List<SqlParameter> GetInetAddressParameters(Address address, string userId, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@UserID", SqlDbType.VarChar, userId, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, address.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address", SqlDbType.VarChar, address.address1, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address2", SqlDbType.VarChar, address.address2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@City", SqlDbType.VarChar, address.city, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.Char, address.state, 3));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.Char, address.dbZip, 5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.Char, address.dbPlus4, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Validated", SqlDbType.TinyInt, address.validated));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginComments", SqlDbType.VarChar, address.originComments, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestComments", SqlDbType.VarChar, address.destComments, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, address.lat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, address.lon));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, address.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone2", SqlDbType.VarChar, address.phone2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Fax", SqlDbType.VarChar, address.fax, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Contact", SqlDbType.VarChar, address.contact, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Email", SqlDbType.VarChar, address.email, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@AddressBookGroup", SqlDbType.VarChar, address.addressBookGroup, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@NonUSAddress", SqlDbType.Int, address.nonUsAddress));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Barcode", SqlDbType.VarChar, address.barcode, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CountryCode", SqlDbType.Int, (int)address.country));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameters;
        }

        /// <summary>
        /// Maps one address book row to an Address, giving defaults for columns that are absent or
        /// null.
        /// </summary>
        private static Address AddressFromDbRow(DataRow row)
        {
            var address = new Address();
            // The address book row's key column is read as PointID and becomes the Address id.
            address.id = row.GetFromDB<int>("PointID");
            address.userId = row.GetFromDBIfExists("UserID");
            address.name = row.GetFromDBIfExists("Name");
            address.address1 = row.GetFromDBIfExists("Address");
            address.address2 = row.GetFromDBIfExists("Address2");
            address.city = row.GetFromDBIfExists("City");
            // State and the zip parts are read as padded fixed-width values, so they are trimmed
            // here.
            address.state = row.GetFromDBIfExists("State")?.Trim();
            address.dbZip = row.GetFromDBIfExists("Zip")?.Trim();
            address.dbPlus4 = row.GetFromDBIfExists("Plus4")?.Trim();
            // The stored byte is mapped to ADDRESS_VALIDATION by index, with NOT_VALIDATED as the
            // default when the column is missing or null.
            address.validated = EnumUtility.GetByIndex<AddressEnums.ADDRESS_VALIDATION>(row.GetFromDBIfExists<byte>("Validated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED);
            address.originComments = row.GetFromDBIfExists("OriginComments");
            address.destComments = row.GetFromDBIfExists("DestComments");
            address.lat = row.GetFromDBIfExists<decimal>("Lat");
            address.lon = row.GetFromDBIfExists<decimal>("Lon");
            address.phone = row.GetFromDBIfExists("Phone");
            address.phone2 = row.GetFromDBIfExists("Phone2");
            address.fax = row.GetFromDBIfExists("Fax");
            address.contact = row.GetFromDBIfExists("Contact");
            address.email = row.GetFromDBIfExists("Email");
            address.addressBookGroup = row.GetFromDBIfExists("AddressBookGroup");
            address.nonUsAddress = row.GetFromDBIfExists<int>("NonUSAddress") ?? 0;
            address.barcode = row.GetFromDBIfExists("Barcode");
            // Country code is mapped by index with US as the default.
            address.country = EnumUtility.GetByIndex<AddressEnums.COUNTRY_CODE>(row.GetFromDBIfExists<int>("CountryCode"), AddressEnums.COUNTRY_CODE.US);
            // The row version is kept on the Address so a later UpdateAddress can hand it back for
            // the concurrency check.
            address.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return address;
        }

        #endregion

        #region XD address points

        /// <summary>
        /// Loads one XD point with its labels or throws EntityDoesNotExistException when no row
        /// comes back.
        /// </summary>
        public AddressPoint GetXdAddressPointById(int addressId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadXdAddressPoints(user);

            AddressPoints points = GetXdAddressPointsByIds(new List<int> { addressId }, user);
            if (points.Count == 0)
                throw new EntityDoesNotExistException(string.Format(ADDRESS_POINT_NOT_FOUND_FMT, addressId));

            return points[0];
        }

        /// <summary>
        /// Loads XD points by ID in the requested order. Each point costs one extra procedure call,
        /// since its label GUIDs are fetched one point at a time.
        /// </summary>
        public AddressPoints GetXdAddressPointsByIds(List<int> addressIds, User user, AddressEnums.ADDRESS_SEARCH_TYPE? sortColumn = AddressEnums.ADDRESS_SEARCH_TYPE.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(addressIds, nameof(addressIds));
            UserAccessChecks.UserCanReadXdAddressPoints(user);

            AddressPoints points = new AddressPoints();
            if (addressIds.IsNullOrEmpty()) return points;

            // Duplicates are removed so each point, and its label query, appears once.
            addressIds = addressIds.Distinct().ToList();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, DataTableUtility.ListToDataTable(addressIds, "ID")));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)(sortDirection ?? SqlEnums.SORT_ORDER.ASCENDING)));

            foreach (DataRow row in db.FetchSP(SP_SELECT_ADDRESS_POINTS_BY_IDS, parameters).GetFirstTable().Rows)
            {
                AddressPoint point = AddressPointFromDbRow(row);
                // Assumes every returned row has a PointID, since Value is read without a null
                // check.
                point.labelGuids = GetLabelGuidsForAddress(point.pointId.Value);
                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Two-step search like the address book version, but it returns the total match count in
        /// Item2 rather than a page count, so callers compute pages themselves.
        /// </summary>
        public Tuple<AddressPoints, int> GetXdAddressPointsBySearch(User user, int pageNum = 0, int pageSize = 0, AddressEnums.ADDRESS_SEARCH_TYPE? sortColumn = AddressEnums.ADDRESS_SEARCH_TYPE.NAME,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, AddressEnums.ADDRESS_SEARCH_TYPE? searchColumn = AddressEnums.ADDRESS_SEARCH_TYPE.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadXdAddressPoints(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)(sortDirection ?? SqlEnums.SORT_ORDER.ASCENDING)));
            SqlParameter totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCount);

            List<int> ids = new List<int>();
            foreach (DataRow row in db.FetchSP(SP_SELECT_ADDRESS_POINT_IDS_BY_SEARCH, parameters).GetFirstTable().Rows)
                ids.Add(row.GetFromDB<int>("ID").Value);

            // When TotalCount is unset, Item2 is only the number of IDs on this page.
            int count = totalCount.Value is DBNull || totalCount.Value == null ? ids.Count : (int)totalCount.Value;

            return new Tuple<AddressPoints, int>(GetXdAddressPointsByIds(ids, user, sortColumn, sortDirection), count);
        }

        /// <summary>
        /// Inserts an XD point, then attaches its labels under the new ID, and returns that ID.
        /// </summary>
        public int InsertXdAddressPoint(AddressPoint addressPoint, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(addressPoint, nameof(addressPoint));
            UserAccessChecks.UserCanCreateXdAddressPoints(user);
            ValidationUtility.ValidateObject(addressPoint);

            List<SqlParameter> parameters = GetAddressPointParameters(addressPoint, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@CreatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            SqlParameter id = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(id);

            db.FetchSP(SP_INSERT_ADDRESS_POINT, parameters);

            int newId = (int)id.Value;
            // A null or empty label list attaches nothing; the point is saved either way.
            if (addressPoint.labelGuids != null && addressPoint.labelGuids.Count > 0)
                UpdateLabelsForAddress(newId, addressPoint.labelGuids);

            return newId;
        }

        /// <summary>
        /// Updates an XD point with the rowVersion concurrency check, then brings its labels in
        /// line with labelGuids.
        /// </summary>
        public void UpdateXdAddressPoint(AddressPoint addressPoint, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(addressPoint, nameof(addressPoint));
            // pointId must be set because it selects the row and, at the end, the label set to
            // rewrite.
            ValidationUtility.ValidatePropertyNonNull(addressPoint.pointId, nameof(addressPoint.pointId));
            UserAccessChecks.UserCanUpdateXdAddressPoints(user);
            ValidationUtility.ValidateObject(addressPoint);

            List<SqlParameter> parameters = GetAddressPointParameters(addressPoint, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@PointID", SqlDbType.Int, addressPoint.pointId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : addressPoint.rowVersion));
            SqlParameter exists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter inSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(exists);
            parameters.Add(inSync);

            db.FetchSP(SP_UPDATE_ADDRESS_POINT, parameters);

            SqlParameterHelper.ValidateSpResult(exists, string.Format(ADDRESS_POINT_NOT_FOUND_FMT, addressPoint.pointId));
            SqlParameterHelper.ValidateDataSync(inSync, string.Format(ADDRESS_POINT_OUT_OF_SYNC_FMT, addressPoint.pointId));

            // Labels are synced only after the existence and version checks. A null list leaves
            // the current labels alone, while an empty list removes them all.
            if (addressPoint.labelGuids != null)
                UpdateLabelsForAddress(addressPoint.pointId.Value, addressPoint.labelGuids);
        }

        /// <summary>
        /// Throws EntityDoesNotExistException when no point was deleted for the ID.
        /// </summary>
        public void DeleteXdAddressPointById(int addressId, User user)
        {
            if (DeleteXdAddressPointsByIds(new List<int> { addressId }, user) == 0)
                throw new EntityDoesNotExistException(string.Format(ADDRESS_POINT_NOT_FOUND_FMT, addressId));
        }

        /// <summary>
        /// Deletes XD points and their label links, returning the number of point rows deleted;
        /// label rows are not counted.
        /// </summary>
        public int DeleteXdAddressPointsByIds(List<int> addressIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(addressIds, nameof(addressIds));
            // Here the permission check runs before the empty-list return, so a caller without
            // delete rights fails even for an empty list.
            UserAccessChecks.UserCanDeleteXdAddressPoints(user);

            if (addressIds.IsNullOrEmpty()) return 0;
            addressIds = addressIds.Distinct().ToList();

            // Each ID's labels are cleared before the points are deleted, one procedure call per
            // ID; an ID with no point still gets this call.
            foreach (int id in addressIds)
                DeleteAllLabelsForAddress(id);

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, DataTableUtility.ListToDataTable(addressIds, "ID")));
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            db.FetchSP(SP_DELETE_ADDRESS_POINTS_BY_IDS, parameters);

            return rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
        }

        /// <summary>
        /// Builds the XD point field parameters shared by insert and update. Unlike the address
        /// book set it has no owner, and it carries the customer ID, split-point flag and
        /// validation method.
        /// </summary>
        private List<SqlParameter> GetAddressPointParameters(AddressPoint point, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Name", SqlDbType.VarChar, point.name, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address", SqlDbType.VarChar, point.address, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Address2", SqlDbType.VarChar, point.address2, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@City", SqlDbType.VarChar, point.city, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@State", SqlDbType.Char, point.state, 3));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Zip", SqlDbType.Char, point.dbZip, 5));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Plus4", SqlDbType.Char, point.dbPlus4, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Phone", SqlDbType.VarChar, point.phone, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@OriginComments", SqlDbType.VarChar, point.originComments, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@DestComments", SqlDbType.VarChar, point.destComments, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SplitPoint", SqlDbType.Bit, point.splitPoint));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Validated", SqlDbType.TinyInt, point.validated));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, point.custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lat", SqlDbType.Decimal, point.lat));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Lon", SqlDbType.Decimal, point.lon));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Barcode", SqlDbType.VarChar, point.barcode, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CountryCode", SqlDbType.Int, (int)point.country));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ValidationMethod", SqlDbType.Int, point.validationMethod));
            parameters.Add(SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return parameters;
        }

        /// <summary>
        /// Maps one XD point row, including audit and validation timestamps; missing flags and IDs
        /// default to false and 0.
        /// </summary>
        private static AddressPoint AddressPointFromDbRow(DataRow row)
        {
            var point = new AddressPoint();
            point.pointId = row.GetFromDB<int>("PointID");
            point.name = row.GetFromDBIfExists("Name");
            point.address = row.GetFromDBIfExists("Address");
            point.address2 = row.GetFromDBIfExists("Address2");
            point.city = row.GetFromDBIfExists("City");
            point.state = row.GetFromDBIfExists("State")?.Trim();
            point.dbZip = row.GetFromDBIfExists("Zip")?.Trim();
            point.dbPlus4 = row.GetFromDBIfExists("Plus4")?.Trim();
            point.phone = row.GetFromDBIfExists("Phone");
            point.originComments = row.GetFromDBIfExists("OriginComments");
            point.destComments = row.GetFromDBIfExists("DestComments");
            point.splitPoint = row.GetFromDBIfExists<bool>("SplitPoint") ?? false;
            point.validated = EnumUtility.GetByIndex<AddressEnums.ADDRESS_VALIDATION>(row.GetFromDBIfExists<byte>("Validated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED);
            point.lastUsed = row.GetFromDBIfExists<DateTime>("LastUsed");
            point.createdBy = row.GetFromDBIfExists("CreatedBy");
            point.createdWhen = row.GetFromDBIfExists<DateTime>("CreatedWhen");
            point.updatedBy = row.GetFromDBIfExists("UpdatedBy");
            point.updatedWhen = row.GetFromDBIfExists<DateTime>("UpdatedWhen");
            point.custId = row.GetFromDBIfExists<int>("CustID") ?? 0;
            point.lat = row.GetFromDBIfExists<decimal>("Lat");
            point.lon = row.GetFromDBIfExists<decimal>("Lon");
            point.barcode = row.GetFromDBIfExists("Barcode");
            point.country = EnumUtility.GetByIndex<AddressEnums.COUNTRY_CODE>(row.GetFromDBIfExists<int>("CountryCode"), AddressEnums.COUNTRY_CODE.US);
            point.validatedBy = row.GetFromDBIfExists("ValidatedBy");
            point.validatedWhen = row.GetFromDBIfExists<DateTime>("ValidatedWhen");
            // Unlike validated and country, no fallback value is given to GetByIndex for the
            // validation method.
            point.validationMethod = EnumUtility.GetByIndex<AddressEnums.ALLOWED_VALIDATION_METHODS>(row.GetFromDBIfExists<int>("ValidationMethod"));
            point.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            return point;
        }

        #endregion

        #region Labels

        /// <summary>
        /// Returns the label GUIDs linked to one XD point, using the shared label procedure with
        /// its search column set to the point ID.
        /// </summary>
        public List<Guid> GetLabelGuidsForAddress(int addressId)
        {
            List<Guid> retVal = new List<Guid>();
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, AddressEnums.LABEL_SEARCH_COLUMN.ADDRESS_POINT_ID));
            param.Add(SqlParameterHelper.createSqlParameter("@AddressPointID", SqlDbType.Int, addressId));
            DataTable dt = db.FetchSP(SP_GET_LABELS_FOR_ADDRESS_POINT, param).GetFirstTable();
            foreach (DataRow dr in dt.Rows)
                retVal.Add((Guid)dr["LabelGUID"]);
            return retVal;
        }

        /// <summary>
        /// Reverse lookup: the same procedure, searched by label ID, returns every point carrying
        /// that label.
        /// </summary>
        public List<int> GetAddressPointIdsForLabel(Guid labelId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            List<int> retVal = new List<int>();
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@SearchColumn", SqlDbType.VarChar, AddressEnums.LABEL_SEARCH_COLUMN.LABEL_ID));
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            DataTable dt = db.FetchSP(SP_GET_LABELS_FOR_ADDRESS_POINT, param).GetFirstTable();
            foreach (DataRow dr in dt.Rows)
                retVal.Add((int)dr["AddressPointID"]);
            return retVal;
        }

        /// <summary>
        /// Adds one label link with no check for an existing link; UpdateLabelsForAddress only
        /// inserts labels not already present.
        /// </summary>
        public void InsertLabelForAddress(Guid labelId, int addressId)
        {
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            param.Add(SqlParameterHelper.createSqlParameter("@AddressPointID", SqlDbType.Int, addressId));
            db.FetchSP(SP_INSERT_LABEL_ADDRESS_POINT, param);
        }

        /// <summary>
        /// Removes one label link and requires exactly one row to be deleted.
        /// </summary>
        public int DeleteLabelForAddress(Guid labelId, int addressId)
        {
            ValidationUtility.ValidateArgumentNonNull(labelId, "labelId");

            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@LabelID", SqlDbType.UniqueIdentifier, labelId));
            param.Add(SqlParameterHelper.createSqlParameter("@AddressPointID", SqlDbType.Int, addressId));
            param.Add(rowCount);
            db.FetchSP(SP_DELETE_LABEL_FOR_ADDRESS_POINT, param);

            int rowDeleted = rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
            // Zero rows, or more than one, raises EntityDoesNotExistException with the expected
            // and actual counts.
            if (rowDeleted != 1)
                throw new EntityDoesNotExistException(string.Format(ADDRESS_LABEL_NOT_DELETED_CORRECTLY_FMT, 1, rowDeleted));
            return rowDeleted;
        }

        /// <summary>
        /// Removes every label link for a point and returns how many were removed; zero is not an
        /// error here.
        /// </summary>
        public int DeleteAllLabelsForAddress(int addressId)
        {
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> param = new List<SqlParameter>();
            param.Add(SqlParameterHelper.createSqlParameter("@AddressPointID", SqlDbType.Int, addressId));
            param.Add(rowCount);
            db.FetchSP(SP_DELETE_ALL_LABELS_FOR_ADDRESS_POINT, param);

            return rowCount.Value is DBNull || rowCount.Value == null ? 0 : (int)rowCount.Value;
        }

        /// <summary>
        /// Syncs a point's labels to a new set by diffing against the stored set. Example: current
        /// {A, B} and new {B, C} deletes A and inserts C, leaving B untouched; a null set removes
        /// all labels.
        /// </summary>
        public void UpdateLabelsForAddress(int addressId, List<Guid> newLabelIds)
        {
            newLabelIds = newLabelIds ?? new List<Guid>();
            List<Guid> current = GetLabelGuidsForAddress(addressId);

            // ToList fixes each difference before any delete or insert runs, so the diff is
            // computed from the state read above.
            foreach (Guid removed in current.Except(newLabelIds).ToList())
                DeleteLabelForAddress(removed, addressId);

            // Distinct collapses repeated GUIDs in the new list so each missing label is inserted
            // once.
            foreach (Guid added in newLabelIds.Distinct().Except(current).ToList())
                InsertLabelForAddress(added, addressId);
        }

        #endregion
    }
}
