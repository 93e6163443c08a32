/*
 * Reads and creates dispatch ticket header records through stored procedures on an injected
 * database utility, and checks the caller's permission before each query. Every read first gets a
 * list of byte IDs, either all of them or one page filtered and sorted by the search procedure. It
 * then passes those IDs to the by-IDs overload, which sends them as a table-valued parameter and
 * maps each returned row to a header object. The single-ID lookup reuses that overload and turns
 * an empty result into a not-found exception. Creation builds the shared field parameters, adds
 * the ticket ID and an output ID parameter, and returns the ID the procedure writes back.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.SqlEnums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Constants;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class DispatchTicketHeaderService : IDispatchTicketHeaderService
    {
        /// <summary>
        /// The database utility that every query runs through; a constructor sets it once and
        /// nothing replaces it.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllDispatchTicketHeaderIds";
        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectDispatchTicketHeaderIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectDispatchTicketHeadersByIds";
        private const string SP_INSERT = "spWS_InsertDispatchTicketHeader";
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No dispatch ticket header with ID '{0}' was found";

        /// <summary>
        /// Builds a real database utility from the configured connection string; the other
        /// constructor lets callers supply their own IdbUtility.
        /// </summary>
        public DispatchTicketHeaderService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        public DispatchTicketHeaderService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Get all dispatch ticket headers
        /// </summary>
        public DispatchTicketHeaders Get(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadDispatchTickets(user);
            // IDs are bytes throughout the class, matching the TinyInt parameters, so they range
            // from 0 to 255.
            List<byte> ids = new List<byte>();

            DataTable dt = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();

            foreach (DataRow dr in dt.Rows)
            {
                // Each row's ID is read through .Value, so the procedure is expected to return a
                // non-null ID column.
                ids.Add(dr.GetFromDB<byte>("ID").Value);
            }

            // This method applies no ordering itself; the by-IDs procedure sorts the headers by ID
            // ascending.
            return Get(ids, user, DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING);
        }

        /// <summary>
        /// Get paginated list of dispatch ticket headers
        /// </summary>
        public PaginatedDispatchTicketHeaders Get(User user, int pageNum = 0, int pageSize = 0, DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN? sortColumn = DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING, DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN? searchColumn = DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ALL, string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadDispatchTickets(user);
            // Get a list of ids and the total number of value rows
            List<SqlParameter> paramList = new List<SqlParameter>();
            // Paging, filtering and sorting are all done by the search procedure; this method only
            // forwards the arguments, including the defaults of page 0, size 0 and empty search
            // text.
            paramList.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            paramList.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            paramList.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // The sort direction is sent as its integer value; because .Value is read,
            // sortDirection must not be null when this overload is called.
            paramList.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            // The procedure writes to this output parameter, so its value is only read after
            // FetchSP returns.
            SqlParameter totalCountParam = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            paramList.Add(totalCountParam);

            // Get the list of ids
            List<byte> ids = new List<byte>();
            DataTable dt = db.FetchSP(SP_SELECT_IDS_BY_SEARCH, paramList).GetFirstTable();

            foreach (DataRow dr in dt.Rows)
            {
                ids.Add(dr.GetFromDB<byte>("ID").Value);
            }

            // If the procedure leaves the total as DBNull, the count becomes 0 rather than failing
            // the int cast.
            int totalCount = totalCountParam.Value is DBNull ? 0 : (int)totalCountParam.Value;

            // Get the entities for this list of ids
            DispatchTicketHeaders dispatchTicketHeaders = Get(ids, user, sortColumn, sortDirection);

            return new PaginatedDispatchTicketHeaders()
            {
                dispatchTicketHeaders = dispatchTicketHeaders,
                totalCount = totalCount
            };
        }

        /// <summary>
        /// Get value with given ID
        /// </summary>
        public DispatchTicketHeader Get(byte id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            PermissionChecks.UserAccessChecks.UserCanReadDispatchTickets(user);
            // The one ID is wrapped in a list so the lookup goes through the same procedure and
            // row mapping as bulk reads.
            DispatchTicketHeaders values = Get(new List<byte>() { id }, user, DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ID, SORT_ORDER.ASCENDING);

            // An unknown ID returns no rows rather than an error, so the not-found case is raised
            // here; for example, a missing id 42 gives "No dispatch ticket header with ID '42' was
            // found".
            if (values.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }

            return values[0];
        }

        /// <summary>
        /// Get dispatch ticket headers with given IDs
        /// </summary>
        public DispatchTicketHeaders Get(List<byte> ids, User user, DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN? sortColumn = DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ID, SORT_ORDER? sortDirection = SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            PermissionChecks.UserAccessChecks.UserCanReadDispatchTickets(user);
            DispatchTicketHeaders values = new DispatchTicketHeaders();

            // An empty list returns an empty collection without a database call; the null check
            // above means only the empty case reaches this point.
            if (ids.IsNullOrEmpty())
                return values;

            List<SqlParameter> paramList = new List<SqlParameter>();
            // The IDs become a one-column table named ID so they can be sent as a Structured,
            // table-valued parameter.
            DataTable idTable = DataTableUtility.ListToDataTable(ids, "ID");
            paramList.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idTable));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            paramList.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));

            DataTable dt = db.FetchSP(SP_SELECT_BY_IDS, paramList).GetFirstTable();

            // Rows are added in the order the procedure returns them, so the requested sort column
            // and direction decide the output order, not the order of ids.
            foreach (DataRow dr in dt.Rows)
            {
                values.Add(FromDbRow(dr));
            }

            return values;
        }


        /// <summary>
        /// Create dispatch ticket header
        /// </summary>
        public byte Create(DispatchTicketHeader dispatchTicketHeader, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(dispatchTicketHeader, "dispatchTicketHeader");
            PermissionChecks.UserAccessChecks.UserCanCreateDispatchTickets(user);
            // Content validation runs after the permission check, so a caller without create
            // rights fails before its data is examined.
            ValidationUtility.ValidateObject(dispatchTicketHeader);

            List<SqlParameter> paramList = GetParameters(dispatchTicketHeader, user);
            // The header's own id is sent as @DispatchTicketID alongside the field parameters.
            paramList.Add(SqlParameterHelper.createSqlParameter("@DispatchTicketID", SqlDbType.TinyInt, dispatchTicketHeader.id));

            // The procedure returns the new record's ID through this TinyInt output parameter.
            SqlParameter idParam = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.TinyInt, ParameterDirection.Output);
            paramList.Add(idParam);

            db.FetchSP(SP_INSERT, paramList);

            // The output value is cast straight to byte, so the procedure must set it; a DBNull
            // here would make the cast throw.
            return (byte)idParam.Value;
        }




        /// <summary>
        /// Maps one result row to a header. FontBold, FontItalic and the EnumUtility.GetByIndex
        /// result for PrinterBin are read through .Value, so those must not be null. The stored
        /// PrinterBin byte is converted to the paper bin enum by that helper rather than by a
        /// direct cast.
        /// </summary>
        private DispatchTicketHeader FromDbRow(DataRow row)
        {
            DispatchTicketHeader header = new DispatchTicketHeader
            {
                id                  = (byte)row.GetFromDB<byte>("DispatchTicketID"),
                description         = row.GetFromDB("Description"),
                fontName            = row.GetFromDB("FontName"),
                fontSize            = row.GetFromDB<int>("FontSize"),
                fontBold            = row.GetFromDB<bool>("FontBold").Value,
                fontItalic          = row.GetFromDB<bool>("FontItalic").Value,
                lpi                 = row.GetFromDB<decimal>("LPI"),
                pageLength          = row.GetFromDB<decimal>("PageLength"),
                pageWidth           = row.GetFromDB<decimal>("PageWidth"),
                printer             = row.GetFromDB("Printer"),
                printerBin          = EnumUtility.GetByIndex<DispatchTicketHeaderEnums.DISPATCH_PAPER_BIN>(row.GetFromDB<byte>("PrinterBin")).Value,
                createdBy           = row.GetFromDB("CreatedBy"),
                createdWhen         = row.GetFromDB<DateTime>("CreatedWhen"),
                updatedBy           = row.GetFromDB("UpdatedBy"),
                updatedWhen         = row.GetFromDB<DateTime>("UpdatedWhen")                
            };
            return header;
        }


        private List<SqlParameter> GetParameters(DispatchTicketHeader dispatchTicketHeader, User user)
        {
            List<SqlParameter> paramList = new List<SqlParameter>();

            paramList.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, dispatchTicketHeader.description, 50));
            paramList.Add(SqlParameterHelper.createSqlParameter("@FontName", SqlDbType.VarChar, dispatchTicketHeader.fontName, 50));
            paramList.Add(SqlParameterHelper.createSqlParameter("@FontSize", SqlDbType.Int, dispatchTicketHeader.fontSize));
            paramList.Add(SqlParameterHelper.createSqlParameter("@FontBold", SqlDbType.Bit, dispatchTicketHeader.fontBold));
            paramList.Add(SqlParameterHelper.createSqlParameter("@FontItalic", SqlDbType.Bit, dispatchTicketHeader.fontItalic));
            paramList.Add(SqlParameterHelper.createSqlParameter("@LPI", SqlDbType.SmallMoney, dispatchTicketHeader.lpi));
            paramList.Add(SqlParameterHelper.createSqlParameter("@PageLength", SqlDbType.SmallMoney, dispatchTicketHeader.pageLength));
            paramList.Add(SqlParameterHelper.createSqlParameter("@PageWidth", SqlDbType.SmallMoney, dispatchTicketHeader.pageWidth));
            paramList.Add(SqlParameterHelper.createSqlParameter("@Printer", SqlDbType.VarChar, dispatchTicketHeader.printer, 50));
            paramList.Add(SqlParameterHelper.createSqlParameter("@PrinterBin", SqlDbType.TinyInt, dispatchTicketHeader.printerBin));
            paramList.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            return paramList;
        }
    }
}
