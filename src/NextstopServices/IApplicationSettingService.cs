using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IApplicationSettingService
    {
        /// <summary>
        /// Gets a page of application settings.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="pageNum">Page number to retrieve</param>
        /// <param name="pageSize">Number of records to return</param>
        /// <param name="sortColumn">Column to sort by</param>
        /// <param name="sortDirection">Direction to sort the column by</param>
        /// <param name="searchColumn">Column to search against</param>
        /// <param name="searchText">Search criteria to pass to the specified column</param>
        /// <returns>A paginated collection of application settings.</returns>
        PaginatedApplicationSettings Get(User user, int pageNum = 0, int pageSize = 0, ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN? sortColumn = ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN? searchColumn = ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ALL, string searchText = "");

        /// <summary>
        /// Gets a specific application setting based on the id.
        /// </summary>
        /// <param name="id">The id of the application setting to return.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The application setting for the specified id.</returns>
        ApplicationSetting Get(int id, User user);

        /// <summary>
        /// Gets a list of application settings based on a list of ids.
        /// </summary>
        /// <param name="ids">The ids of the application settings to return.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="sortColumn">Column to sort by</param>
        /// <param name="sortDirection">Direction to sort the column by</param>
        /// <returns>The application settings for the ids passed into the method.</returns>
        ApplicationSettings Get(List<int> ids, User user, ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN? sortColumn = ApplicationSettingEnums.APPLICATION_SETTING_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Gets the application settings for an application, section and key.
        /// </summary>
        /// <param name="application">The application name.</param>
        /// <param name="section">The section name.</param>
        /// <param name="key">The setting key.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The matching application settings.</returns>
        ApplicationSettings Get(string application, string section, string key, User user);

        /// <summary>
        /// Inserts a new application setting.
        /// </summary>
        /// <param name="applicationSetting">The application setting to be inserted into the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>Unique identifier of the inserted application setting.</returns>
        int Create(ApplicationSetting applicationSetting, User user);

        /// <summary>
        /// Edits an application setting.
        /// </summary>
        /// <param name="applicationSetting">The application setting to be updated in the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        void Edit(ApplicationSetting applicationSetting, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Removes an application setting.
        /// </summary>
        /// <param name="id">The id of the application setting to remove from the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted from the database.</returns>
        int Remove(int id, User user);

        /// <summary>
        /// Removes a collection of application settings.
        /// </summary>
        /// <param name="ids">The ids of the application settings to remove from the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted from the database.</returns>
        int Remove(List<int> ids, User user);
    }
}
