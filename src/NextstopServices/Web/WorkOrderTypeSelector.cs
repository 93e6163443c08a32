/*
 * Chooses between an on-demand action and a routed action from a work order ID's first letter, in
 * either case. 'r' runs the routed action, and 'd' or 'p' runs the on-demand action. An empty ID
 * or any other prefix throws DataValidationException, and only one delegate runs per call. The
 * non-generic class adapts int-returning and void delegates onto the generic Int32 selector.
 */
using LordeVan.Utilities.General.Exceptions;
using System;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    internal class WorkOrderTypeSelector<T>
    {
        public T performAction(string workOrderID, Func<T> onDemandAction, Func<T> routedAction)
        {
            // Checked before indexing [0], so an empty string gives a validation error instead of
            // an index error.
            if (workOrderID.Length == 0)
            {
                throw new DataValidationException("Work Order Id cannot be an empty string.");
            }
            char woType = workOrderID.ToLower()[0];
            if (woType == 'r')
            {
                return routedAction.Invoke();
            }
            else if (woType == 'd' || woType == 'p')
            {
                return onDemandAction.Invoke();
            }
            else
            {
                throw new DataValidationException($"Invalid work order id {workOrderID}. Work order IDs must start with a 'd', 'r', or 'p'");
            }
        }
    }

    internal class WorkOrderTypeSelector
    {
        private WorkOrderTypeSelector<Int32> _selector = new WorkOrderTypeSelector<Int32>();

        public Int32 performAction(string workOrderID, Func<Int32> onDemandAction, Func<Int32> routedAction)
        {
            Int32 result = 0;
            // Result starts at 0, so the chosen delegate's value is returned unchanged.
            result += _selector.performAction(workOrderID, () => { return onDemandAction.Invoke(); }, () => { return routedAction.Invoke(); });
            return result;
        }

        public void performAction(string workOrderID, Action onDemandAction, Action routedAction)
        {
            // Void actions are wrapped to return 0, and that value is discarded.
            _selector.performAction(workOrderID, () => { onDemandAction.Invoke(); return 0; }, () => { routedAction.Invoke(); return 0; });
        }
    }
}
