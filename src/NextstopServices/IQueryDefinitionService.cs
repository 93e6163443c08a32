/*
 * Declares the contract for stored query definitions. It covers paged and batch lookup, create,
 * edit and remove, and sync with a remote copy by version. It also turns a definition into query
 * text, result tables, a download stream or an email. Run, DownloadResults and EmailResults take a
 * caller enum and a filterByBusinessUnits flag that defaults to true.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IQueryDefinitionService
    {
        /// <summary>
        /// When omitted, pageNum and pageSize are 0, sorting is by ID ascending, the search covers
        /// all columns with empty text, and includeInactive is false.
        /// </summary>
        PaginatedQueryDefinitions Get(User user, int pageNum = 0, int pageSize = 0, QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN? sortColumn = QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN? searchColumn = QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN.ALL, string searchText = "", bool includeInactive = false);
        QueryDefinition Get(int id, User user);
        QueryDefinitions Get(List<int> ids, User user, QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN? sortColumn = QueryDefinitionEnums.QUERY_DEFINITION_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);
        int Create(QueryDefinition queryDefinition, User user);
        void Edit(QueryDefinition queryDefinition, User user, bool skipRowVersionCheck = false);
        int Remove(int id, User user);
        int Remove(List<int> ids, User user);

        AdvancedFinds GetRemoteStatusList(User user);
        int DownloadFromRemoteAndUpdate(decimal remoteVersion, User user);

        string CreateQuery(QueryDefinition queryDefinition, User user, bool filterByBusinessUnits = true);
        (List<DataTable>, FindEnums.BASE_TABLE?, List<string>) Run(QueryDefinition queryDefinition, User user, QueryDefinitionEnums.CALLER caller, bool filterByBusinessUnits = true, bool runForPdf = false);
        Stream DownloadResults(QueryDefinition queryDefinition, User user, QueryDefinitionEnums.CALLER caller, int? reportFormatId, bool filterByBusinessUnits = true, int tableId = 0);

        void EmailResults(QueryDefinition queryDefinition, InetEmail emails, User user, QueryDefinitionEnums.CALLER caller, int? reportFormatId, int messageFormatIds, bool filterByBusinessUnits = true, int tableId = 0);
    }
}
