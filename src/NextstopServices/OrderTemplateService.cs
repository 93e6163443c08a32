/*
 * Stores, changes, deletes and looks up saved order templates (a named customer, origin,
 * destination and order settings) by calling stored procedures through the injected database
 * utility. Create and update first check that the caller owns the template, then build one shared
 * parameter list from the template, and update adds the record key to it. Reads pass each result
 * row through FromDbRow, so every query returns templates shaped the same way. Update, delete and
 * last-used calls learn the outcome from output bit parameters, which can only be read after
 * FetchSP returns. The database utility is the only instance state, and each call stands alone.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class OrderTemplateService : IOrderTemplateService
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(OrderTemplateService));
        private static log4net.ILog log { get => _log; }

        private readonly IdbUtility db;

        /// <summary>
        /// Stored procedure names; each public method calls exactly one of them, and the two paged
        /// queries share SP_GET_ORDER_TEMPLATES, told apart by which parameters are sent.
        /// </summary>
        private const string SP_INSERT_ORDER_TEMPLATE = "spWS_InsertOrderTemplate";
        private const string SP_UPDATE_ORDER_TEMPLATE = "spWS_UpdateOrderTemplate";
        private const string SP_DELETE_ORDER_TEMPLATE = "spWS_DeleteOrderTemplate";
        private const string SP_GET_ORDER_TEMPLATE_BY_ID = "spWS_GetOrderTemplateById";
        private const string SP_GET_ORDER_TEMPLATES = "spWS_GetOrderTemplates";
        private const string SP_GET_MOST_RECENTLY_USED_ORDER_TEMPLATES = "spWS_GetMostRecentlyUsedOrderTemplates";
        private const string SP_UPDATE_LAST_USED_BY_ID = "spWS_UpdateLastUsedByOrderTemplateId";
        public const string SP_TEMPLATE_NAME_EXISTS = "spWS_RetrieveOrderTemplateByNameAndUser";

        public const string NULL_TEMPLATE_ERR = "Neither the order template nor its addresses can be null.";
        /// <summary>
        /// Format strings take the template id or user names through their {0} and {1} placeholders
        /// and are filled with string.Format by the methods that raise them.
        /// </summary>
        public const string TEMPLATE_NOT_FOUND_ERR = "No order template was found with id {0}";
        private const string TEMPLATE_OUT_OF_SYNC_FMT = "Order template ID '{0}' has been modified by another user";
        public const string EMPTY_SEARCH_CRITERIA_ERR = "Search criteria cannot be empty";
        public const string INVALID_NUM_TEMPLATES_TO_GET_ERR = "At least 1 recently used template must be requested";
        public const string INET_USER_DOES_NOT_MATCH_ERR = "The user associated with the template ({0}) does not match the user making the request ({1})";
        public const string EMPTY_TEMPLATE_NAME_ERR = "You are attempting to save an order template without a name.  Please name your template to proceed.";
        public const string ALLOW_RECENT_TEMPLATES_DISABLED_ERR = "Usage of recent templates is disabled. Please contact the carrier.";

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderTemplateService"/> class.
        /// </summary>
        public OrderTemplateService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderTemplateService"/> class.
        /// </summary>
        /// <param name="db">The database utility.</param>
        public OrderTemplateService(IdbUtility db)
        {
            // Every method runs its stored procedure through this utility, so tests can pass a
            // fake here while the parameterless constructor builds a real one from the configured
            // connection string.
            this.db = db;
        }

        /// <summary>Creates an order template.</summary>
        /// <param name="template">user defined order template  to be created.</param>
        /// <param name="inetUserId">the user name of the inet_user who owns this template.</param>
        /// <returns>the id of the created order template</returns>
        /// <exception cref="System.ArgumentException">thrown if inetUserId does not match template.inetUserName</exception>
        public int CreateOrderTemplate(OrderTemplate template, string inetUserId)
        {
            // Runs before any parameters are built, so a null argument or a caller who is not the
            // template's owner fails without a database call.
            ValidateInetUser(inetUserId, template);

            // CreateUpsertParameters adds @LastUsed only when the template already has a value, so
            // this fallback to the current time gives the insert exactly one @LastUsed either way.
            var parameters = CreateUpsertParameters(template);
            if (!template.lastUsed.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@LastUsed", SqlDbType.DateTime, DateTime.Now));

            // The new id is read from the first column of the first row; Convert.ToInt32 accepts
            // any numeric column type, where a direct cast would need an int.
            using (DataSet results = db.FetchSP(SP_INSERT_ORDER_TEMPLATE, parameters))
            {
                DataRow dataRow = results?.GetFirstRow();
                if (dataRow != null)
                    return Convert.ToInt32(dataRow[0]);
            }
            // A null data set or one with no rows gives 0 rather than an exception, so callers
            // must treat 0 as "not created".
            return 0;
        }

        /// <summary>Updates an order template</summary>
        /// <param name="templateId">the id of the template to be updated</param>
        /// <param name="template">the updated order template</param>
        /// <param name="inetUserId">the user name of the inet_user who owns this template.</param>
        /// <exception cref="System.ArgumentException">thrown if inetUserId does not match template.inetUserName</exception>
        public void UpdateOrderTemplate(int templateId, OrderTemplate template, string inetUserId, bool skipRowVersionCheck = false)
        {
            // Same ownership rule as create: template.inetUserName must equal inetUserId exactly,
            // or an ArgumentException is thrown before the database is touched.
            ValidateInetUser(inetUserId, template);

            var parameters = CreateUpdateParameters(template, templateId);

            // Sending a null row version when skipRowVersionCheck is true lets the update go
            // through whatever the stored version is; otherwise the version the caller loaded is
            // sent for comparison.
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, skipRowVersionCheck ? null : template.rowVersion));

            // Both flags are output parameters the procedure fills in, and their values exist only
            // after FetchSP has run.
            var recordExistsParam = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExistsParam);

            var recordInSyncParam = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSyncParam);

            db.FetchSP(SP_UPDATE_ORDER_TEMPLATE, parameters);

            // The existence check comes before the sync check, so a missing id reports "not found"
            // rather than a misleading "modified by another user".
            SqlParameterHelper.ValidateSpResult(recordExistsParam, string.Format(TEMPLATE_NOT_FOUND_ERR, templateId));
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, string.Format(TEMPLATE_OUT_OF_SYNC_FMT, templateId));
        }

        /// <summary>Deletes an order template</summary>
        /// <param name="templateId">the id of the template to be deleted</param>
        ///  <param name="inetUserId">the user name of the inet_user accessing the service (used for security checks).</param>
        public void DeleteOrderTemplate(int templateId, string inetUserId)
        {
            // The procedure reports through this output flag whether a row was deleted; it is
            // checked against the not-found message once the call returns.
            SqlParameter successParam = SqlParameterHelper.createSqlParameter("@Success", SqlDbType.Bit, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                successParam,
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, templateId),
            };

            // The user id is optional: when null or empty, @InetUserID is left out of the call
            // entirely rather than sent as an empty string.
            if (!string.IsNullOrEmpty(inetUserId))
                parameters.Add(SqlParameterHelper.createSqlParameter("@InetUserID", SqlDbType.VarChar, inetUserId, 50));

            // The empty using block disposes the returned data set at once; only the output
            // parameter matters here.
            using (db.FetchSP(SP_DELETE_ORDER_TEMPLATE, parameters)) { }

            SqlParameterHelper.ValidateSpResult(successParam, string.Format(TEMPLATE_NOT_FOUND_ERR, templateId));
        }

        /// <summary>Retrieves an OrderTemplate by id.</summary>
        /// <param name="templateId">the id of the order template</param>
        /// <param name="inetUserId">the name of the user who owns the order template (used to track last order)</param>
        public OrderTemplate RetrieveOrderTemplateById(int templateId, string inetUserId)
        {
            // Stays null when the procedure returns no row, so a missing or inaccessible id gives
            // null rather than an exception.
            OrderTemplate result = null;

            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, templateId),
            };

            // As with delete, the user id goes to the procedure only when it has content.
            if (!string.IsNullOrEmpty(inetUserId))
                parameters.Add(SqlParameterHelper.createSqlParameter("@InetUserID", SqlDbType.VarChar, inetUserId, 50));

            using (DataSet results = db.FetchSP(SP_GET_ORDER_TEMPLATE_BY_ID, parameters))
            {
                DataRow dataRow = results?.GetFirstRow();
                if (dataRow != null)
                {
                    result = FromDbRow(dataRow);
                }
            }

            return result;
        }

        /// <summary>Retrieves a collection of all the <see cref="OrderTemplate"/> associated with an <see cref="InetUser"/>.</summary>
        /// <param name="inetUserId">the user id for which to retrieve associated templates</param>
        /// <param name="custId">the customer id</param>
        /// <returns>a collection of all the <see cref="OrderTemplate"/> associated with an <see cref="InetUser"/></returns>
        public OrderTemplatesPaged RetrieveOrderTemplatesByInetUserAndCustomer(string inetUserId, int custId, int pageNum = 0, int pageSize = 0)
        {
            // The collection is created up front, so callers get an empty list, not null, when
            // nothing comes back.
            OrderTemplatesPaged result = new OrderTemplatesPaged
            {
                orderTemplates = new OrderTemplates()
            };
            // pageNum and pageSize default to 0 and are passed as given; how 0 is treated is up to
            // the stored procedure.
            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId),
                SqlParameterHelper.createSqlParameter("@InetUserID",SqlDbType.VarChar, inetUserId, 50),
                SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum),
                SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize),
            };
            using (DataSet results = db.FetchSP(SP_GET_ORDER_TEMPLATES, parameters))
            {
                DataTable firstTable = results?.GetFirstTable();
                if (firstTable != null)
                {
                    // The overall count comes from the "OverallResultCount" column of the returned
                    // rows, which can be larger than the number of rows on this page.
                    result.totalResultCount = PagingUtility.GetTotalResultFromDataTable(firstTable, "OverallResultCount");
                    foreach (DataRow row in firstTable.Rows)
                    {
                        result.orderTemplates.Add(FromDbRow(row));
                    }
                }
                // When that count comes back 0, the number of rows actually read is used instead;
                // for example a page of 10 rows with a 0 count reports 10, and an empty result
                // stays at 0.
                if (result.totalResultCount == 0) //In case PagingUtility.GetTotalResultFromDataTable failed
                    result.totalResultCount = result.orderTemplates?.Count ?? 0;
            }
            return result;
        }

        /// <summary>
        /// Works like RetrieveOrderTemplatesByInetUserAndCustomer but adds a search string and a
        /// single-character mode, and calls the same stored procedure.
        /// </summary>
        public OrderTemplatesPaged SearchOrderTemplates(string inetUserId, int custId, string searchCriteria, int pageNum = 0, int pageSize = 0)
        {
            string searchValidationMessage = string.Empty;
            bool rolodexSearch = false;
            // A null or empty search string is rejected; whitespace such as "   " is allowed
            // through, since it trims to length 0, not 1, and is sent as is.
            if (string.IsNullOrEmpty(searchCriteria))
                searchValidationMessage = EMPTY_SEARCH_CRITERIA_ERR;
            else if(searchCriteria.Trim().Length == 1)
            {
                rolodexSearch = true;
            }

            // The message variable gathers the validation result so one throw covers every
            // rejected case; it is empty when the input passed.
            if (!string.IsNullOrEmpty(searchValidationMessage))
                throw new DataValidationException(searchValidationMessage);

            var result = new OrderTemplatesPaged
            {
                orderTemplates = new OrderTemplates()
            };
            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId),
                SqlParameterHelper.createSqlParameter("@InetUserID",SqlDbType.VarChar, inetUserId, 50),
                SqlParameterHelper.createSqlParameter("@RolodexSearch", SqlDbType.Bit, rolodexSearch),
                SqlParameterHelper.createSqlParameter("@SearchCriteria", SqlDbType.VarChar, searchCriteria, 50),
                SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum),
                SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize),
            };
            using (DataSet results = db.FetchSP(SP_GET_ORDER_TEMPLATES, parameters))
            {
                DataTable firstTable = results?.GetFirstTable();
                if (firstTable != null)
                {
                    result.totalResultCount = PagingUtility.GetTotalResultFromDataTable(firstTable, "OverallResultCount");
                    foreach (DataRow row in firstTable.Rows)
                    {
                        result.orderTemplates.Add(FromDbRow(row));
                    }
                }
                // Same fallback as the unfiltered query: with no overall count, the number of rows
                // read on this page becomes the total.
                if (result.totalResultCount == 0) //In case PagingUtility.GetTotalResultFromDataTable failed
                    result.totalResultCount = result.orderTemplates?.Count ?? 0;
            }
            return result;
        }


        /// <summary>Retrieves a collection of X most recently used templates</summary>
        /// <param name="inetUserId">the user name of the inet_user owning the templates</param>
        /// <param name="custId">the customer id</param>
        /// <param name="numberToGet">the total number of templates to retrieve</param>
        /// <exception cref="DataValidationException">if numberToGet is less than 1</exception>
        public OrderTemplates RetrieveMostRecentlyUsedOrderTemplates(string inetUserId, int custId, int numberToGet, string searchCriteria = null)
        {
            // Zero or negative counts are rejected before any user lookup or query runs.
            if (numberToGet <= 0)
                throw new DataValidationException(INVALID_NUM_TEMPLATES_TO_GET_ERR);

            // The null is cast to string to pick the InetUserService constructor overload that
            // takes a string.
            IInetUserService userService = new InetUserService((string)null);
            InetUser inetUser = userService.GetBypassPermissionChecks(inetUserId);
            // The user's allowRecentTemplates setting is checked before the query, so a user
            // without it never reaches the stored procedure.
            if (!inetUser.allowRecentTemplates)
                throw new PermissionDeniedException(ALLOW_RECENT_TEMPLATES_DISABLED_ERR);

            bool rolodexSearch = false;

            // Unlike SearchOrderTemplates, a null or empty search string is allowed here and
            // simply leaves rolodexSearch false; a string that trims to one character sets it.
            if (!string.IsNullOrEmpty(searchCriteria) && searchCriteria.Trim().Length == 1)
            {
                rolodexSearch = true;
            }

            OrderTemplates result = new OrderTemplates();
            // @NumToGet caps the rows the procedure returns; the rows are mapped in the order they
            // arrive, with no sorting here.
            var parameters = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, custId),
                SqlParameterHelper.createSqlParameter("@InetUserID",SqlDbType.VarChar, inetUserId, 50),
                SqlParameterHelper.createSqlParameter("@RolodexSearch", SqlDbType.Bit, rolodexSearch),
                SqlParameterHelper.createSqlParameter("@SearchCriteria", SqlDbType.VarChar, searchCriteria, 50),
                SqlParameterHelper.createSqlParameter("@NumToGet", SqlDbType.Int, numberToGet),
            };
            using (DataSet results = db.FetchSP(SP_GET_MOST_RECENTLY_USED_ORDER_TEMPLATES, parameters))
            {
                DataTable firstTable = results?.GetFirstTable();
                // A missing first table returns the empty collection instead of null.
                if (firstTable == null)
                    return result;
                foreach (DataRow row in firstTable.Rows)
                {
                    result.Add(FromDbRow(row));
                }
            }
            return result;
        }

        /// <summary>
        /// Updates Last Used of a Template. If the template has not been used it strong must run the
        /// stored procedure this way. Otherwise it will choke on the syradex_Address update for Origin/Dest PKID
        /// which has no logical impact for never-before-used templates.
        /// </summary>
        /// <param name="templateId">The template Id.</param>
        /// <param name="inetUserId">The inetUserId</param>
        public void UpdateLastUsedByOrderTemplateId(int templateId, string inetUserId)
        {
            // The output flag tells whether the template id was found; it is checked with the same
            // not-found message as delete.
            SqlParameter successParam = SqlParameterHelper.createSqlParameter("@Success", SqlDbType.Bit, ParameterDirection.Output);
            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                successParam,
                SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, templateId),
                SqlParameterHelper.createSqlParameter("@InetUserID", SqlDbType.VarChar, inetUserId, 50),
            };

            //Fetch the results, ignoring the return, so as not to raise exceptions with non-existent source -dest addresses in the future
            using (db.FetchSP(SP_UPDATE_LAST_USED_BY_ID, parameters)) { }

            // Checked only after the data set is disposed, since the output value is set once the
            // call has completed.
            SqlParameterHelper.ValidateSpResult(successParam, string.Format(TEMPLATE_NOT_FOUND_ERR, templateId));
        }


        /// <summary>
        /// Checks whether a template name provided by a User exists already in the Name column for that user
        /// </summary>
        /// <param name="templateName">Template Name</param>
        /// <param name="user">Current User</param>
        /// <returns>bool</returns>
        public bool CheckOrderTemplateNameExistsForUser(string templateName, User user)
        {
            // Both arguments must be non-null; the user's inet id is taken from
            // user.GetInetUserID() rather than passed in.
            ValidationUtility.ValidateArgumentNonNull(templateName, "template name");
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // This method builds Parameter objects instead of SqlParameter, so it goes through a
            // different FetchSP overload than the rest of the class.
            List<Parameter> parameters = new List<Parameter>()
            {
                new Parameter("@UserId", SqlDbType.VarChar, user.GetInetUserID(), 50),
                new Parameter("@TemplateName", SqlDbType.VarChar, templateName, 50)
            };

            using (DataSet results = db.FetchSP(SP_TEMPLATE_NAME_EXISTS, parameters))
            {
                DataTable firstTable = results?.GetFirstTable();
                // Only exactly one row counts as "exists": zero rows give false, and so would two
                // or more duplicate rows.
                if (firstTable != null && firstTable.Rows.Count == 1)
                {
                    return true;
                }
            }

            return false;
        }




        /// <summary>
        /// The comparison uses the string != operator, which is ordinal and case-sensitive; for
        /// example a template owned by "Bob" and a request from "bob" throw with both names in the
        /// message.
        /// </summary>
        private static void ValidateInetUser(string inetUserId, OrderTemplate template)
        {
            ValidationUtility.ValidateArgumentNonNull(inetUserId, nameof(inetUserId));
            ValidationUtility.ValidateArgumentNonNull(template, "order template");

            if (template.inetUserName != inetUserId)
            {
                throw new ArgumentException(string.Format(INET_USER_DOES_NOT_MATCH_ERR, template.inetUserName, inetUserId));
            }
        }

        /// <summary>
        /// Maps one result row into an OrderTemplate; every read query uses it, so each of those
        /// procedures must return all the columns named here.
        /// </summary>
        private OrderTemplate FromDbRow(DataRow row)
        {
            var result = new OrderTemplate();
            // PKID and CustID are cast directly, so these columns must be present and non-null
            // ints; the other fields go through GetFromDB.
            result.id = (int)row["PKID"];
            result.custId = (int)row["CustID"];
            result.inetUserName = row.GetFromDB("InetUserID");
            result.templateName = row.GetFromDB("TemplateName");

            result.origin = new Address();
            result.origin.id = row.GetFromDB<int>("OriginInetAddressPoint");
            result.origin.name = row.GetFromDB("OriginName");
            result.origin.address1 = row.GetFromDB("OriginAddress");
            result.origin.address2 = row.GetFromDB("OriginAddress2");
            result.origin.city = row.GetFromDB("OriginCity");
            result.origin.state = row.GetFromDB("OriginState");
            // Zip and plus-4 are sent as fixed-length Char columns, which SQL Server pads with
            // spaces, so they are trimmed on the way back; for example "123  " becomes "123".
            result.origin.dbZip = row.GetFromDB("OriginZip")?.Trim();
            result.origin.dbPlus4 = row.GetFromDB("OriginPlus4")?.Trim();
            // OriginCountry must be non-null, since .Value on an empty nullable throws
            // InvalidOperationException; the byte is then mapped to a COUNTRY_CODE, with US as the
            // fallback.
            result.origin.country = EnumUtility.GetByIndex<AddressEnums.COUNTRY_CODE>(row.GetFromDB<byte>("OriginCountry").Value, AddressEnums.COUNTRY_CODE.US);
            result.origin.phone = row.GetFromDB("OriginPhone");
            result.origin.originComments = row.GetFromDB("OriginComments");
            // The validation state is stored as a tinyint and mapped back to ADDRESS_VALIDATION,
            // with NOT_VALIDATED as the fallback.
            result.origin.validated = EnumUtility.GetByIndex<AddressEnums.ADDRESS_VALIDATION>(row.GetFromDB<byte>("OriginValidated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED);
            result.origin.lat = row.GetFromDB<decimal>("OriginLat");
            result.origin.lon = row.GetFromDB<decimal>("OriginLon");

            result.destination = new Address();
            result.destination.id = row.GetFromDB<int>("DestInetAddressPoint");
            result.destination.name = row.GetFromDB("DestName");
            result.destination.address1 = row.GetFromDB("DestAddress");
            result.destination.address2 = row.GetFromDB("DestAddress2");
            result.destination.city = row.GetFromDB("DestCity");
            result.destination.state = row.GetFromDB("DestState");
            result.destination.dbZip = row.GetFromDB("DestZip")?.Trim();
            result.destination.dbPlus4 = row.GetFromDB("DestPlus4")?.Trim();
            // The destination country is cast straight from the row, so DestCountry must also be a
            // non-null tinyint.
            result.destination.country = EnumUtility.GetByIndex<AddressEnums.COUNTRY_CODE>((byte)row["DestCountry"], AddressEnums.COUNTRY_CODE.US);
            result.destination.phone = row.GetFromDB("DestPhone");
            result.destination.destComments = row.GetFromDB("DestComments");
            result.destination.validated = EnumUtility.GetByIndex<AddressEnums.ADDRESS_VALIDATION>(row.GetFromDB<byte>("DestValidated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED);
            result.destination.lat = row.GetFromDB<decimal>("DestLat");
            result.destination.lon = row.GetFromDB<decimal>("DestLon");

            result.readyTimeFrom = row.GetFromDB<TimeSpan>("ReadyTimeFrom");
            result.dueTimeFrom = row.GetFromDB<TimeSpan>("DueTimeFrom");

            result.reference1 = row.GetFromDB("Reference1");
            result.reference2 = row.GetFromDB("Reference2");

            result.customerBillingGroup = row.GetFromDB("CustomerBillingGroup");

            result.serviceType = row.GetFromDB<int>("ServiceType");

            // Pieces and weight are read with 0 as the value passed for a missing column.
            result.pieces = row.GetFromDB<int>("Pieces", 0);
            result.weight = row.GetFromDB<int>("Weight", 0);

            result.lastUsed = row.GetFromDB<DateTime>("LastUsed");

            result.contact = row.GetFromDB("Contact");
            result.attentionTo = row.GetFromDB("AttentionTo");
            result.orderTypeId = row.GetFromDB<int>("OrderType");
            result.emailPod = row.GetFromDB("EmailPod");
            // The three notification flags use .Value, so these columns must be non-null bits, or
            // the mapping throws.
            result.confirmedNotif = row.GetFromDB<bool>("ConfirmedNotif").Value;
            result.deliveredNotif = row.GetFromDB<bool>("DeliveredNotif").Value;
            result.pickedUpNotif = row.GetFromDB<bool>("PickedUpNotif").Value;

            // The row version is kept so a later UpdateOrderTemplate can send it back for the
            // out-of-sync check.
            result.rowVersion = row.GetFromDB<Byte[]>("RowVersion", null);

            //Perform special check on valid ids
            result.originIdIsValid = row.GetFromDB<int>("ValidOriginAddressPoint") != null;
            // Each Valid* column counts only by being non-null: a null means the linked address
            // point or service type is treated as invalid, and any value means valid.
            result.destIdIsValid = row.GetFromDB<int>("ValidDestAddressPoint") != null;
            result.serviceTypeIdIsValid = row.GetFromDB<int>("ValidServiceTypeID") != null;

            return result;
        }

        /// <summary>
        /// Shared by create and update; it checks that the template, both addresses and a non-empty
        /// name are present before building any parameter, so a bad template fails with no
        /// parameters made.
        /// </summary>
        private static List<SqlParameter> CreateUpsertParameters(OrderTemplate template)
        {
            ValidationUtility.ValidateArgumentNonNull(template, "order template");
            ValidationUtility.ValidateArgumentNonNull(template.origin, nameof(template.origin));
            ValidationUtility.ValidateArgumentNonNull(template.destination, nameof(template.destination));
            ValidationUtility.ValidateStringNonNullNonEmpty(template.templateName, "template name", EMPTY_TEMPLATE_NAME_ERR);
            // String sizes here set the declared VarChar and Char lengths of the parameters, such
            // as 2 for state, 5 for zip, 4 for plus-4 and 1200 for the POD email list.
            var parameters = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, template.custId),
                SqlParameterHelper.createSqlParameter("@InetUserID", SqlDbType.VarChar, template.inetUserName, 50),
                SqlParameterHelper.createSqlParameter("@TemplateName", SqlDbType.VarChar, template.templateName, 50),

                SqlParameterHelper.createSqlParameter("@OriginInetAddressPoint", SqlDbType.Int, template.origin.id),
                SqlParameterHelper.createSqlParameter("@OriginName", SqlDbType.VarChar, template.origin.name, 50),
                SqlParameterHelper.createSqlParameter("@OriginAddress", SqlDbType.VarChar, template.origin.address1, 50),
                SqlParameterHelper.createSqlParameter("@OriginAddress2", SqlDbType.VarChar, template.origin.address2, 50),
                SqlParameterHelper.createSqlParameter("@OriginCity", SqlDbType.VarChar, template.origin.city, 50),
                SqlParameterHelper.createSqlParameter("@OriginState", SqlDbType.Char, template.origin.state, 2),
                SqlParameterHelper.createSqlParameter("@OriginZip", SqlDbType.Char, template.origin.dbZip, 5),
                SqlParameterHelper.createSqlParameter("@OriginPlus4", SqlDbType.Char, template.origin.dbPlus4, 4),
                SqlParameterHelper.createSqlParameter("@OriginCountry", SqlDbType.TinyInt, (byte)template.origin.country),
                SqlParameterHelper.createSqlParameter("@OriginPhone", SqlDbType.VarChar, template.origin.phone, 50),
                SqlParameterHelper.createSqlParameter("@OriginComments", SqlDbType.VarChar, template.origin.originComments, 50),
                SqlParameterHelper.createSqlParameter("@OriginValidated", SqlDbType.TinyInt, template.origin.validated),

                SqlParameterHelper.createSqlParameter("@DestInetAddressPoint", SqlDbType.Int, template.destination.id),
                SqlParameterHelper.createSqlParameter("@DestName", SqlDbType.VarChar, template.destination.name, 50),
                SqlParameterHelper.createSqlParameter("@DestAddress", SqlDbType.VarChar, template.destination.address1, 50),
                SqlParameterHelper.createSqlParameter("@DestAddress2", SqlDbType.VarChar, template.destination.address2, 50),
                SqlParameterHelper.createSqlParameter("@DestCity", SqlDbType.VarChar, template.destination.city, 50),
                SqlParameterHelper.createSqlParameter("@DestState", SqlDbType.Char, template.destination.state, 2),
                SqlParameterHelper.createSqlParameter("@DestZip", SqlDbType.Char, template.destination.dbZip, 5),
                SqlParameterHelper.createSqlParameter("@DestPlus4", SqlDbType.Char, template.destination.dbPlus4, 4),
                SqlParameterHelper.createSqlParameter("@DestCountry", SqlDbType.TinyInt, (byte)template.destination.country),
                SqlParameterHelper.createSqlParameter("@DestPhone", SqlDbType.VarChar, template.destination.phone, 50),
                SqlParameterHelper.createSqlParameter("@DestComments", SqlDbType.VarChar, template.destination.destComments, 50),
                SqlParameterHelper.createSqlParameter("@DestValidated", SqlDbType.TinyInt, template.destination.validated),

                SqlParameterHelper.createSqlParameter("@Reference1", SqlDbType.VarChar, template.reference1, 50),
                SqlParameterHelper.createSqlParameter("@Reference2", SqlDbType.VarChar, template.reference2, 50),
                SqlParameterHelper.createSqlParameter("@CustomerBillingGroup", SqlDbType.VarChar, template.customerBillingGroup, 50),
                SqlParameterHelper.createSqlParameter("@Contact", SqlDbType.VarChar, template.contact, 50),
                SqlParameterHelper.createSqlParameter("@AttentionTo", SqlDbType.VarChar, template.attentionTo, 50),
                SqlParameterHelper.createSqlParameter("@OrderType", SqlDbType.Int, template.orderTypeId),
                SqlParameterHelper.createSqlParameter("@EmailPod", SqlDbType.VarChar, template.emailPod, 1200),
                SqlParameterHelper.createSqlParameter("@ConfirmedNotif", SqlDbType.Bit, template.confirmedNotif),
                SqlParameterHelper.createSqlParameter("@PickedUpNotif", SqlDbType.Bit, template.pickedUpNotif),
                SqlParameterHelper.createSqlParameter("@DeliveredNotif", SqlDbType.Bit, template.deliveredNotif),
            };
            // Optional values are added only when set, so unset ones are left out of the call
            // rather than sent as null.
            if (template.readyTimeFrom.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@ReadyTimeFrom", SqlDbType.Time, template.readyTimeFrom.Value));
            if (template.dueTimeFrom.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@DueTimeFrom", SqlDbType.Time, template.dueTimeFrom.Value));

            if (template.serviceType.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@ServiceType", SqlDbType.Int, template.serviceType.Value));

            if (template.pieces.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@Pieces", SqlDbType.Int, template.pieces.Value));
            if (template.weight.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@Weight", SqlDbType.Int, template.weight.Value));

            // Only added when set; CreateOrderTemplate adds its own @LastUsed when it is absent.
            if (template.lastUsed.HasValue)
                parameters.Add(SqlParameterHelper.createSqlParameter("@LastUsed", SqlDbType.DateTime, template.lastUsed.Value));

            // Coordinates are sent only when both latitude and longitude are present, as
            // decimal(9,6): six places after the point and up to three before, so 41.878113 and
            // -87.629799 both fit.
            if (template.origin.lat.HasValue && template.origin.lon.HasValue)
            {
                parameters.Add(SqlParameterHelper.createSqlParameter("@OriginLat", SqlDbType.Decimal,
                    template.origin.lat.Value, (byte)9, (byte)6));
                parameters.Add(SqlParameterHelper.createSqlParameter("@OriginLon", SqlDbType.Decimal,
                    template.origin.lon.Value, (byte)9, (byte)6));
            }
            if (template.destination.lat.HasValue && template.destination.lon.HasValue)
            {
                parameters.Add(SqlParameterHelper.createSqlParameter("@DestLat", SqlDbType.Decimal,
                    template.destination.lat.Value, (byte)9, (byte)6));
                parameters.Add(SqlParameterHelper.createSqlParameter("@DestLon", SqlDbType.Decimal,
                    template.destination.lon.Value, (byte)9, (byte)6));
            }

            return parameters;
        }

        private static List<SqlParameter> CreateUpdateParameters(OrderTemplate template, int pkid)
        {
            // Adds the record key to the shared list so the update procedure knows which row to
            // change; the insert path never sends @PKID.
            var parameters = CreateUpsertParameters(template);
            parameters.Add(SqlParameterHelper.createSqlParameter("@PKID", SqlDbType.Int, pkid));

            return parameters;
        }

    }
}
