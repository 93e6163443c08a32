using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Container class for a list of <see cref="InetUser"/> entities.
    /// </summary>
    public class InetUsers : SyradexList<InetUser>
    {
        #region Constructors
        /// <summary>
        /// Container for InetUser entries. The second constructor starts the list from an existing
        /// sequence.
        /// </summary>
        public InetUsers() : base() { }
        public InetUsers(IEnumerable<InetUser> inetUsers) : base(inetUsers) { }
        #endregion constructors
    }

    /// <summary>
    /// Container class for <see cref="InetUser"/> entities paginated for use by ajaxified tables.
    /// </summary>
    public class PaginatedInetUsers
    {
        /// <summary>
        /// Holds only one page of users and is null until assigned. Page counts should come from
        /// totalCount, not from inetUsers.Count.
        /// </summary>
        public InetUsers inetUsers { get; set; }
        /// <summary>
        /// The total number of <see cref="InetUser"/> records returned by a query without taking memory-saving list indexes into account (e.g. full result set before indexing).
        /// </summary>
        public int totalCount { get; set; }
    }
}
