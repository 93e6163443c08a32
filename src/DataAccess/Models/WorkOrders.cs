using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Container class for a list of <see cref="WorkOrder"/> entities.
    /// </summary>
    public class WorkOrders : List<WorkOrder>
    {
        #region Constructors
        /// <summary>
        /// Container for WorkOrder entries, derived directly from List rather than SyradexList.
        /// </summary>
        public WorkOrders() : base() { }
        public WorkOrders(IEnumerable<WorkOrder> workOrders) : base(workOrders) { }
        #endregion constructors
    }
}
