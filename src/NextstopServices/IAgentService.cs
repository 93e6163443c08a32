using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IAgentService
    {
        /// <summary>
        /// Gets all of the agents for a carrier.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="pageNum">Page number to retrieve</param>
        /// <param name="pageSize">Number of records to return</param>
        /// <param name="sortColumn">Column to sort by</param>
        /// <param name="sortDirection">Direction to sort the column by</param>
        /// <param name="searchColumn">Column to search against</param>
        /// <param name="searchText">Search criteria to pass to the specified column</param>
        /// <returns>A list of agents from the table.</returns>
        PaginatedAgents Get(User user, int pageNum = 0, int pageSize = 0, AgentEnums.AGENT_SEARCH_COLUMN? sortColumn = AgentEnums.AGENT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING, AgentEnums.AGENT_SEARCH_COLUMN? searchColumn = AgentEnums.AGENT_SEARCH_COLUMN.ALL, string searchText = "");

        /// <summary>
        /// Gets a specific agent based on the id.
        /// </summary>
        /// <param name="id">The id of the agent to return.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The agent for the specified id.</returns>
        Agent Get(int id, User user);

        /// <summary>
        /// Gets a list of Agents based on a list of ids.
        /// </summary>
        /// <param name="ids">The ids of the agents to return.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="sortColumn">Column to sort by</param>
        /// <param name="sortDirection">Direction to sort the column by</param>
        /// <returns>The list of agents for the list of id passed into the method.</returns>
        Agents Get(List<int> ids, User user, AgentEnums.AGENT_SEARCH_COLUMN? sortColumn = AgentEnums.AGENT_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);

        /// <summary>
        /// Inserts a new record into the agent table for a carrier.
        /// </summary>
        /// <param name="agent">The agent object to be inserted into the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>Unique identifier of the inserted XD_AGENT.</returns>
        int Create(Agent agent, User user);

        /// <summary>
        /// Edits a record in the agent table for a carrier.
        /// </summary>
        /// <param name="agent">The agent object to be updated in the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        void Edit(Agent agent, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Removes a record in the agent table for a carrier.
        /// </summary>
        /// <param name="id">The id of the agent to remove from the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted from the database.</returns>
        int Remove(int id, User user);

        /// <summary>
        /// Removes a record in the agent table for a carrier.
        /// </summary>
        /// <param name="ids">The ids of the agent to remove from the database.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted from the database.</returns>
        int Remove(List<int> ids, User user);
    }
}
