using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

using ExpressMapper;
using ExpressMapper.Extensions;
using LordeVan.MiddleTier.Utilities;

using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;

using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.BusinessLogic;

namespace LordeVan.MiddleTier.NextstopServices
{

    /// <summary>
    /// Widget persistence over stored procedures through IdbUtility. A widget's column and row are
    /// written to a separate per-dashboard location table, and FromDbRow never reads them back.
    /// </summary>
    public class WidgetService : IWidgetService
    {
        // Data Members
        private IdbUtility db;

        // T-SQL Stored Procedures
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllWidgetIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectWidgetsByIds";
        private const string SP_INSERT = "spWS_InsertWidget";
        private const string SP_UPDATE = "spWS_UpdateWidget";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteWidgetsByIds";
        /// <summary>
        /// Removes every widget position of one dashboard. AdjustDashboardLayout calls it before
        /// re-inserting all positions.
        /// </summary>
        private const string SP_DELETE_LAYOUT_BY_DASHBOARD_ID = "spWS_DeleteDashboardWidgetLocationsByDashboardID";
        private const string SP_INSERT_LAYOUT = "spWS_InsertDashboardWidgetLocation";

        // Error Messages
        public const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No widget with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The widget with ID '{0}' has been modified by another user";

        /// <summary>
        /// In both layout messages, {0} receives the offending widget IDs joined by ", ", e.g. "3,
        /// 8, 0". Every widget not yet created shows as 0.
        /// </summary>
        public const string LAYOUT_INFO_NOT_DEFINED = "The following widgets do not have layout info defined: {0}";
        public const string INCORRECT_LAYOUT_INFO_DEFINED = "The following widgets have invalid layout info defined: {0}";

        // Constructors
        public WidgetService() : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }
        /// <summary>
        /// Lets callers supply the database utility. The parameterless constructor builds one from
        /// the configured connection string.
        /// </summary>
        public WidgetService(IdbUtility db)
        {
            this.db = db;
        }


        /// <summary>
        /// Get all of the widgets in the dashboard area
        /// </summary>
        /// <param name="user">The user</param>
        /// <returns Widgets></returns>
        public Widgets Get(User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Execute stored procedure
            List<int> ids = new List<int>();
            DataTable resultsTable = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            foreach (DataRow row in resultsTable.Rows)
            {
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // Reuses the by-IDs query so both paths map rows the same way. With no IDs this
            // returns an empty collection without a second query.
            return Get(ids, user);
        }

        /// <summary>
        /// Get a widget by ID
        /// </summary>
        /// <param name="id">The ID</param>
        /// <param name="user">The user</param>
        /// <returns Widget></returns>
        public Widget Get(int id, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Get by IDs
            Widgets results = Get(new List<int>() { id }, user);
            // Only one ID was asked for, so an empty result means it doesn't exist. This overload
            // throws where the list overload just returns fewer items.
            if (results.Count == 0)
            {
                throw new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return results[0];
        }

        /// <summary>
        /// Get a collection of widgets by IDs
        /// </summary>
        /// <param name="ids">The IDs</param>
        /// <param name="user">The user</param>
        /// <returns Widgets></returns>
        public Widgets Get(List<int> ids, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            Widgets widgets = new Widgets();

            // Null was already rejected above, so this only short-circuits an empty list: an empty
            // collection comes back with no database call.
            if (ids.IsNullOrEmpty()) return widgets;
            // Repeated IDs are sent once, e.g. [4, 4, 7] becomes a two-row table.
            ids = ids.Distinct().ToList();

            // Execute stored procedure
            List<SqlParameter> spParameters = new List<SqlParameter>();
            // One row per ID in a column named "ID", passed as a table-valued parameter.
            DataTable dtIds = LordeVan.MiddleTier.Utilities.DataTableUtility.ListToDataTable(ids, "ID");
            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dtIds)
            );
            // IDs with no matching widget are simply absent from the result. No error is raised
            // here.
            DataTable resultsTable = db.FetchSP(SP_SELECT_BY_IDS, spParameters).GetFirstTable();
            foreach (DataRow row in resultsTable.Rows)
            {
                widgets.Add(FromDbRow(row));
            }

            return widgets;
        }

        /// <summary>
        /// Insert a widget
        /// </summary>
        /// <param name="widget">The widget to insert</param>
        /// <param name="user">The user</param>
        /// <returns int></returns>
        public int Create(Widget widget, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(widget, "widget");
            // Both checks run before any parameter is built, so an invalid widget never reaches
            // the database.
            ValidationUtility.ValidateObject(widget);

            // Prepare parameters
            List<SqlParameter> spParameters = GetParameters(widget, user);

            // Out parameter - ID
            SqlParameter idParam = SqlParameterHelper.createSqlParameter(
                "@ID", SqlDbType.Int, ParameterDirection.Output);
            // The procedure fills @ID with the new key, which is read only after FetchSP returns.
            spParameters.Add(idParam);

            // Execute stored procedure
            db.FetchSP(SP_INSERT, spParameters);

            // Return Id
            return (int)idParam.Value;
        }

        /// <summary>
        /// Edit a widget
        /// </summary>
        /// <param name="widget">The widget to update</param>
        /// <param name="user">The user</param>        
        public void Edit(Widget widget, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(widget, "widget");
            ValidationUtility.ValidateObject(widget);

            // Prepare parameters
            List<SqlParameter> spParameters = GetParameters(widget, user);

            // ID Param
            spParameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, widget.id));
            // Output Params
            SqlParameter recordExistsParam = SqlParameterHelper.createSqlParameter(
                "RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            spParameters.Add(recordExistsParam);
            SqlParameter recordInSyncParam = SqlParameterHelper.createSqlParameter(
                "RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            spParameters.Add(recordInSyncParam);

            // Execute stored procedure
            db.FetchSP(SP_UPDATE, spParameters);

            // Output validations
            SqlParameterHelper.ValidateSpResult(recordExistsParam, String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, widget.id));
            // Existence is checked first, so a missing widget reports "No widget..." rather than
            // the out-of-sync message.
            SqlParameterHelper.ValidateDataSync(recordInSyncParam, String.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, widget.id));
        }

        /// <summary>
        /// Delete a single widget by ID
        /// </summary>
        /// <param name="id">The ID</param>
        /// <param name="user">The user</param>
        /// <returns int></returns>
        public int Remove(int id, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Remove by IDs
            int deletedCount = Remove(new List<int>() { id }, user);
            // A single-ID delete that removes nothing counts as not found, whereas the list
            // overload just returns 0.
            if (deletedCount == 0)
            {
                throw new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return deletedCount;
        }

        /// <summary>
        /// Delete a collection of widgets by IDs
        /// </summary>
        /// <param name="ids">The IDs</param>
        /// <param name="user">The user</param>
        /// <returns int></returns>
        public int Remove(List<int> ids, User user)
        {
            // Validate
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            // An empty list deletes nothing and returns 0 without calling the database. IDs are
            // not deduplicated here.
            if (ids.IsNullOrEmpty()) return 0;

            // Execute stored procedure
            List<SqlParameter> spParameters = new List<SqlParameter>();
            DataTable dtIds = LordeVan.MiddleTier.Utilities.DataTableUtility.ListToDataTable(ids, "ID");
            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dtIds)
            );
            SqlParameter rowCountResult = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            spParameters.Add(rowCountResult);
            DataTable resultsTable = db.FetchSP(SP_DELETE_BY_IDS, spParameters).GetFirstTable();

            // The count is whatever the procedure reports in @RowCount, not the number of IDs
            // passed.
            return (int)rowCountResult.Value;
        }

        /// <summary>
        /// Takes a list of widgets, all of which requested for a dashboard,
        /// Determines which widgets already exist, and which are brand new
        /// Deletes all widgets that previously existed but are no longer present
        /// Creates all new widgets (those with ID = 0)
        /// Edits the remaining (those whose ID's were loaded and are still active)
        /// Adjusts dashboard layout
        /// </summary>
        /// <param name="dashboardId"></param>
        /// <param name="requestWidgets"></param>
        /// <param name="user"></param>
        public void DelUpsert(int dashboardId, Widgets requestWidgets, User user)
        {
            // Extract widget IDs from the dashboard
            IDashboardService dashSvc = new DashboardService();
            // The current widget IDs come from the dashboard's columns, loaded through a new
            // DashboardService rather than this instance's db.
            DashboardColumns columns = dashSvc.Get(dashboardId, user).columns;
            List<int> widgetIdsFromDashboard = ExtractWidgetIdsFromDashboard(columns);

            // Create new widgets (ID = 0)
            // Widgets already on the dashboard will be updated
            List<int> widgetIdsFromRequest = requestWidgets.Select(x => x.id).ToList();
            // New widgets are the request entries with ID 0. They are the same objects held in
            // requestWidgets, so the keys Create assigns later are the IDs AdjustDashboardLayout
            // writes. Example: dashboard [1, 2, 3] and request IDs [2, 3, 0, 0] give edits [2, 3],
            // delete [1] and two creates.
            Widgets newWidgets = new Widgets(requestWidgets.Where(x => x.id == 0));

            // Inner join for edits
            List<int> widgetIdsToEdit = widgetIdsFromDashboard.Intersect(widgetIdsFromRequest).ToList();

            // Get all of the existing widget ids not in the updated list
            // Delete these widgets
            List<int> widgetIdsToDelete = widgetIdsFromDashboard.Except(widgetIdsToEdit).ToList();

            // Make sure that the widgets contain valid layout information
            ValidateDashboardLayout(requestWidgets);

            // Perform Deletes
            Remove(widgetIdsToDelete, user);

            // Perform updates
            foreach (int id in widgetIdsToEdit)
            {
                // Layout validation ran before the deletes, so a bad layout throws with nothing
                // changed. IDs to edit came from the request, so a match always exists. A nonzero
                // request ID that is not on the dashboard is neither edited nor created, yet it
                // still gets a layout row.
                Widget widget = requestWidgets.Find(x => x.id == id);
                Edit(widget, user);
            }

            // Perform creates
            foreach (Widget widget in newWidgets) widget.id = Create(widget, user);

            // Adjust dashboard layout
            AdjustDashboardLayout(requestWidgets, dashboardId);
        }

        /// <summary>
        /// Flattens the columns, one column after another, into a single ID list. Duplicates are
        /// kept, but the Intersect and Except in DelUpsert yield each ID only once.
        /// </summary>
        private List<int> ExtractWidgetIdsFromDashboard(DashboardColumns columns)
        {
            List<int> widgetIds = new List<int>();
            columns.ForEach(x => widgetIds.AddRange(x));
            return widgetIds;
        }

        /// <summary>
        /// Replaces the dashboard's layout wholesale: every stored position is deleted, then one
        /// row is inserted per widget passed in. Validation runs again because the creates have
        /// turned ID 0 into real keys, which the duplicate-ID check now covers.
        /// </summary>
        private void AdjustDashboardLayout(Widgets widgets, int dashboardId)
        {
            // Make sure that the widgets contain valid layout information
            ValidateDashboardLayout(widgets);

            // Delete all widget positions for this dashboard
            List<SqlParameter> spParameters = new List<SqlParameter>();
            // Params
            spParameters.Add(SqlParameterHelper.createSqlParameter("@DashboardID", SqlDbType.Int, dashboardId));
            // Execute
            db.FetchSP(SP_DELETE_LAYOUT_BY_DASHBOARD_ID, spParameters);

            // Insert all new rows one at a time
            foreach (Widget widget in widgets)
            {
                // Fresh list and fresh parameters for every call, since an SqlParameter already in
                // one command's collection cannot be added to another.
                spParameters = new List<SqlParameter>();
                // Params
                spParameters.Add(SqlParameterHelper.createSqlParameter("@DashboardID", SqlDbType.Int, dashboardId));
                spParameters.Add(SqlParameterHelper.createSqlParameter("@ColumnNum", SqlDbType.Int, widget.columnNum));
                spParameters.Add(SqlParameterHelper.createSqlParameter("@RowNum", SqlDbType.Int, widget.rowNum));
                // For a widget created in DelUpsert, this is the key Create returned, not 0.
                spParameters.Add(SqlParameterHelper.createSqlParameter("@WidgetID", SqlDbType.Int, widget.id));
                // Execute
                db.FetchSP(SP_INSERT_LAYOUT, spParameters);
            }
        }

        /// <summary>
        /// Layout rules: column and row must be non-zero, the column at most 3, no widget ID twice
        /// in one column, and each column's rows must run 1, 2, ... n with no gap or repeat. Every
        /// offending ID is collected before a single exception is thrown.
        /// </summary>
        private void ValidateDashboardLayout(Widgets widgets)
        {
            // Cannot have any zeros for layout information
            HashSet<int> badWidgetIds = widgets.FindAll(x => x.columnNum == 0 || x.rowNum == 0).Select(x => x.id).ToHashSet();
            // Missing values stop validation here, so the later checks only see widgets with both
            // numbers set.
            if (badWidgetIds.Count > 0) throw new DataValidationException(String.Format(LAYOUT_INFO_NOT_DEFINED, String.Join(", ", badWidgetIds)));

            // Group widgets by column
            Dictionary<int, List<Widget>> widgetColumnDict = new Dictionary<int, List<Widget>>();
            foreach (Widget widget in widgets)
            {
                // A column above 3 is still grouped, so its rows are checked and reported in the
                // same exception.
                if (widget.columnNum > 3) badWidgetIds.Add(widget.id);
                widgetColumnDict.AddIfNotExists(widget.columnNum, new List<Widget>());
                widgetColumnDict[widget.columnNum].Add(widget);
            }

            // Check each column for valid row info
            foreach (int columnKey in widgetColumnDict.Keys)
            {
                // Widget IDs within a column must be unique
                List<int> columnNums = widgetColumnDict[columnKey].Where(x => x.id != 0).Select(x => x.id).ToList();
                // Removing one occurrence of each distinct ID leaves only the repeats: [5, 7, 5,
                // 5] leaves [5, 5] and flags 5. ID 0 is excluded above, so several new widgets may
                // share a column.
                var setDifference = columnNums.Distinct().ToList();
                foreach (int columnNum in setDifference) columnNums.Remove(columnNum);
                if (columnNums.Count > 0)
                {
                    foreach (int columnNum in columnNums) badWidgetIds.Add(columnNum);
                }

                // rowNum must be equal to the index of widgets after ordering
                Widgets columnWidgets = new Widgets(widgetColumnDict[columnKey].OrderBy(x => x.rowNum));
                // OrderBy is stable, so ties keep request order. Rows [1, 1, 2] flag the second
                // and third widgets, which were expected at 2 and 3. Rows [1, 2, 4] flag the
                // third.
                for (int i = 0; i < columnWidgets.Count; i++)
                {
                    if (columnWidgets[i].rowNum != (i + 1)) badWidgetIds.Add(columnWidgets[i].id);
                }
            }

            // Report any bad widget info
            if (badWidgetIds.Count > 0) throw new DataValidationException(String.Format(INCORRECT_LAYOUT_INFO_DEFINED, String.Join(", ", badWidgetIds)));
        }


        /// <summary>
        /// Transform a database row into an Widget object
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Widget FromDbRow(DataRow row)
        {
            Widget widget = new Widget();

            widget.id = row.GetFromDB<int>("ID").Value;
            widget.title = row.GetFromDB("Title");
            // Type is stored as an integer. GetParameters writes it as (int)widget.type.
            widget.type = EnumUtility.GetByIndex<Enums.DashboardEnums.WIDGET_TYPE>(row.GetFromDB<int>("Type").Value).Value;
            widget.colorName = row.GetFromDB("ColorName");
            widget.colorHex = row.GetFromDB("ColorHex");
            widget.data = row.GetFromDB("Data");


            return widget;
        }

        /// <summary>
        /// Get standard parameters for insert or edit
        /// </summary>
        /// <param name="widget"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private List<SqlParameter> GetParameters(Widget widget, User user)
        {
            // Shared by Create and Edit, which each add their own @ID and output parameters
            // afterwards. The numbers are the VarChar lengths passed to the helper, and -1 is the
            // SqlClient size for varchar(max).
            List<SqlParameter> spParameters = new List<SqlParameter>();

            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@Title", SqlDbType.VarChar, widget.title, 100)
            );
            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@Type", SqlDbType.Int, (int)widget.type)
            );
            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@ColorName", SqlDbType.VarChar, widget.colorName, 50)
            );
            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@ColorHex", SqlDbType.VarChar, widget.colorHex, 50)
            );
            spParameters.Add(
                SqlParameterHelper.createSqlParameter("@Data", SqlDbType.VarChar, widget.data, -1)
            );

            return spParameters;
        }

    }
}
