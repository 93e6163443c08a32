/*
 * Lets a group of WorkOrderStatus items be passed as a named list, either empty or copied from any
 * sequence.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WorkOrderStatuses : List<WorkOrderStatus>
    {
        #region Constructors

        public WorkOrderStatuses()
        {
        }

        public WorkOrderStatuses(IEnumerable<WorkOrderStatus> lst)
            : base(lst)
        {
        }

        #endregion
    }
}
