using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using static LordeVan.MiddleTier.Enums.MessageFormatEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Has overloaded Get methods. Get(user) and Get(user, 2) bind to the paginated overload, and
    /// Get(5, user) binds to the single-record one, because the first parameter's type decides. The
    /// optional defaults below are compiled into each call made through this interface. A call made
    /// through the implementing class uses that class's own defaults instead. Note that the
    /// paginated Get's sortColumn default in the signature is MESSAGE_FORMAT_SEARCH_COLUMN.ID,
    /// whatever the parameter text says. The two display methods return a named tuple, so callers
    /// can read .Description and .Format. Both take topLevelTypeId as a decimal.
    /// PopulateMessageFormatForDisplay takes a message format id. MessageFormatForDisplay takes the
    /// MessageFormat object itself.
    /// </summary>
    public interface IMessageFormatService
    {
        /// <summary>
        /// Returns a paginated message formats object
        /// </summary>
        /// <param name="user">requesting user</param>
        /// <param name="pageNum">page number to retrieve, defaults to 0</param>
        /// <param name="pageSize">number of entries to retrieve per page, defaults to core system "data core page count" parameter</param>
        /// <param name="sortColumn">column to optionally sort the returned results on, defaults to none</param>
        /// <param name="sortDirection">optional sort direction, defaults to ascending</param>
        /// <param name="searchColumn">column to optionally filter the results on, defaults to all (this should be unused)</param>
        /// <param name="searchText">optional value to filter the results on, defaults to empty string</param>
        /// <returns>PaginatedMessageFormats object</returns>
        PaginatedMessageFormats Get(User user, int pageNum = 0, int pageSize = 0, MESSAGE_FORMAT_SEARCH_COLUMN? sortColumn = MESSAGE_FORMAT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, MESSAGE_FORMAT_SEARCH_COLUMN? searchColumn = MESSAGE_FORMAT_SEARCH_COLUMN.ALL, string searchText = "");

        /// <summary>
        /// Returns a single MessageFormat record corresponding to the input id
        /// </summary>
        /// <param name="id">database id</param>
        /// <param name="user">requesting user</param>
        /// <returns>MessageFormat object</returns>
        MessageFormat Get(int id, User user);

        /// <summary>
        /// Returns a list of MessageFormat records corresponding to the input ids.  Actual search criteria specified by
        /// optional sortColumn/sortDirection parameters
        /// </summary>
        /// <param name="ids">list of database ids</param>
        /// <param name="user">user</param>
        /// <param name="sortColumn">optional column to sort on, defaults to ID</param>
        /// <param name="sortDirection">optional sort direction, defaults to ascending</param>
        /// <returns>MessageFormats object</returns>
        MessageFormats Get(List<int> ids, User user, MESSAGE_FORMAT_SEARCH_COLUMN? sortColumn = MESSAGE_FORMAT_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        #region CRUD operations

        /// <summary>
        /// Creates the messageFormat
        /// </summary>
        /// <param name="messageFormat">model object with creation parameters</param>
        /// <param name="user">user</param>
        /// <returns>integer database id of created message format</returns>
        int Create(MessageFormat messageFormat, User user);

        /// <summary>
        /// Updates an exising message format
        /// </summary>
        /// <param name="messageFormat">object with information to update</param>
        /// <param name="user">user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(MessageFormat messageFormat, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove an existing messageFormat
        /// </summary>
        /// <param name="id">id of messageFormat to remove</param>
        /// <param name="user">user</param>
        int Remove(int id, User user);

        /// <summary>
        /// Remove the list of message formats
        /// </summary>
        /// <param name="ids">ids of message formats to remove</param>
        /// <param name="user">user for context</param>
        int Remove(List<int> ids, User user);

        #endregion

        #region Special use / obsolete methods

        /// <summary>
        /// Populates the message format description and format fields for display for some
        /// parent object connected to the input message format
        /// </summary>
        /// <param name="messageFormatId">message format id</param>
        /// <param name="topLevelTypeId">top level type</param>
        /// <param name="user">requesting user</param>
        /// <returns>string tuple of MessageFormat.Description and MessageFormat.Format</returns>
        (string Description, string Format) PopulateMessageFormatForDisplay(int messageFormatId, decimal topLevelTypeId, User user);

        /// <summary>
        /// Sets the description and format fields on a MessageFormat object based on the supplied top
        /// level type id and requesting user
        /// </summary>
        /// <param name="topLevelTypeId">top level type id</param>
        /// <param name="user">requesting user</param>
        /// <param name="msgFmt">message format operate on</param>
        /// <returns>string tuple of MessageFormat.Description and MessageFormat.Format</returns>
        (string Description, string Format) MessageFormatForDisplay(decimal topLevelTypeId, User user, MessageFormat msgFmt);

        #endregion
    }
}
