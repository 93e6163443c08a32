/*
 * Filters parcel assignments down to those belonging to one work order. The work order is named by
 * a string whose first letter, in either case, selects the kind and whose remainder is a decimal
 * order number. 'r' keeps assignments with a matching parent id. 'd' and 'p' also require a
 * delivery or pickup type. An unparsable number or any other prefix throws
 * DataValidationException.
 */
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Models;
using static LordeVan.MiddleTier.Enums.ParcelEnums;
using System;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.Web
{
    internal static class WorkOrderHelperFunctions
    {
        public static ParcelAssignment[] pruneParcelAssignments(ParcelAssignment[] assignments, string workOrderID)
        {
            decimal orderID;

            // For example, "D1042" gives woType 'd' and orderID 1042.
            char woType = workOrderID.ToLower()[0];
            if (!Decimal.TryParse(workOrderID.Substring(1), out orderID))
            {
                throw new DataValidationException($"Invalid work order id ({workOrderID}). Work order IDs must start with 'd','r', or 'p' followed by a decimal order number.");
            }

            if (woType == 'r')
            {
                // Route stops match on parent id alone, whatever the assignment type.
                return (from ParcelAssignment a in assignments
                        where a.parcelParentId == orderID
                        select a).ToArray<ParcelAssignment>();
            }
            else if (woType == 'd')
            {
                return (from ParcelAssignment a in assignments
                        where (((a.parcelParentId == orderID) && (a.type == PARCEL_ASSIGNMENT_TYPE.DELIVERY)))
                        select a).ToArray<ParcelAssignment>();
            }
            else if (woType == 'p')
            {
                return (from ParcelAssignment a in assignments
                        where (((a.parcelParentId == orderID) && (a.type == PARCEL_ASSIGNMENT_TYPE.PICKUP)))
                        select a).ToArray<ParcelAssignment>();
            }
            else
            {
                throw new DataValidationException($"Invalid work order id ({workOrderID}). Work order IDs must start with 'd','r', or 'p' followed by a decimal order number.");
            }
        }
    }
}
