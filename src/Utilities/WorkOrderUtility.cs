/*
 * Converts work order ids, which are an order or route stop id behind a one-letter prefix (r, p or
 * d, in either case), into plain ids and work order types, and maps parcel assignment types back
 * to that prefix. The lowercase prefix constants are shared by the parsing methods.
 * GetTypeFromWorkOrderId checks its input through ValidationUtility and reports bad input as a
 * DataValidationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Utilities;
using static LordeVan.MiddleTier.Enums.WorkOrderEnums;
using LordeVan.MiddleTier.Enums.WorkOrder;
using LordeVan.MiddleTier.Constants;

namespace LordeVan.MiddleTier.Utilities
{
    public static class WorkOrderUtility
    {
        private const string INVALID_WORK_ORDER_TYPE_PREFIX = "Prefix '{0}' is not a valid work order type. Valid work order types are: 'R', 'P', or 'D' (case insensitive)";
        private const string PICKUP_PREFIX = "p";
        private const string DELIVERY_PREFIX = "d";
        private const string ROUTE_PREFIX = "r";

        /// <summary>
        /// Strips the first character (which should be 'p', 'd', or 'r') to separate workorderid's + actions that we need to prepend for UI purposes from the actual workorderid's
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static string StripActionFromWorkOrderId(string orderId)
        {
            // Only the first character is checked, so "P123" becomes "123", while "x123", null and
            // "" are returned unchanged.
            List<char> prefixes = new List<char>() { 'r', 'p', 'd', 'R', 'P', 'D' };
            if (!string.IsNullOrEmpty(orderId) && prefixes.Contains(orderId[0]))
            {
                return orderId.Substring(1);
            }

            return orderId;
        }

        /// <summary>
        /// Returns a list of route stop id's and order id's
        /// </summary>
        /// <param name="workOrderIds"></param>
        /// <returns></returns>
        public static (List<decimal>, List<int>) GetOrderIdsAndRouteStopIdsByWorkOrderIds(List<string> workOrderIds)
        {
            var orderIds = new List<decimal>();
            var routeStopIds = new List<int>();

            // A null list or a null entry throws. An entry whose prefix is not p, d or r is
            // skipped without error.
            foreach (var workOrderId in workOrderIds)
            {
                if (workOrderId.ToLower().StartsWith(PICKUP_PREFIX) || workOrderId.ToLower().StartsWith(DELIVERY_PREFIX))
                {
                    // The rest of the id must convert to a decimal, or Convert throws; for example
                    // "d12" adds 12.
                    orderIds.Add(Convert.ToDecimal(workOrderId.Substring(1)));
                }
                else if (workOrderId.ToLower().StartsWith(ROUTE_PREFIX))
                {
                    // Any sub-stop suffix after the dot is dropped, so "r45.2" and "r45" both add
                    // 45.
                    routeStopIds.Add(Convert.ToInt32(workOrderId.Substring(1).Split('.')[0]));
                }
            }

            // Duplicates are removed from each list separately, so "p5" and "d5" together yield
            // the order id 5 once.
            return (orderIds.Distinct().ToList(), routeStopIds.Distinct().ToList());
        }



        /// <summary>
        /// Returns the <see cref="WorkOrderEnums.WORKORDER_TYPE"/> for a given work order id prefix
        /// </summary>
        /// <param name="workOrderId">the workorder id prefixed by p: (pickup) d: (delivery) r: (route stop)</param>
        /// <exception cref="DataValidationException">Throws a DataValidationException if the workOrderId is invalid ie not of the p/d/r formats</exception>
        /// <returns></returns>
        public static WORKORDER_TYPE GetTypeFromWorkOrderId(string workOrderId)
        {
            ValidationUtility.ValidateStringNonNullNonEmpty(workOrderId, "WorkOrderId", "WorkOrderId cannot be null or empty");
            WORKORDER_TYPE workOrderType;

            // The prefix is lowered so that "R7" and "r7" both match the lowercase constants.
            // Substring cannot fail here because the check above rejects null and "".
            var prefix = workOrderId.Substring(0, 1).ToLower();
            var idString = workOrderId.Substring(1);
            ValidationUtility.ValidateStringNonNullNonEmpty(workOrderId, "WorkOrderId", "WorkOrderId cannot be null or empty");

            // For example, "r45.2" leaves "45" to be parsed.
            if (idString.Contains(".")) // for sub-stops
                idString = idString.Split('.')[0];

            // The id is checked before the prefix, so "x12y" reports a bad id rather than a bad
            // prefix. A bare "p" fails here because its id is empty.
            if (!Int32.TryParse(idString, out _))
                throw new DataValidationException($"{idString} is not a valid order/route stop ID");

            switch (prefix)
            {
                case DELIVERY_PREFIX:
                    workOrderType = WORKORDER_TYPE.ONDEMAND_DELIVERY;
                    break;

                case PICKUP_PREFIX:
                    workOrderType = WORKORDER_TYPE.ONDEMAND_PICKUP;
                    break;

                case ROUTE_PREFIX:
                    workOrderType = WORKORDER_TYPE.ROUTE_STOP;
                    break;

                default:
                    throw new DataValidationException(String.Format(INVALID_WORK_ORDER_TYPE_PREFIX, prefix));
            }

            return workOrderType;
        }

        /// <summary>
        /// Returns the lowercase prefix used by the parsing methods above. A null type or any
        /// unlisted value gives null.
        /// </summary>
        public static string GetWorkOrderPrefixForAssignmentType(ParcelEnums.PARCEL_ASSIGNMENT_TYPE? type)
        {
            string workOrderPrefix = null;
            if (type != null)
            {
                switch (type)
                {
                    case ParcelEnums.PARCEL_ASSIGNMENT_TYPE.DELIVERY:
                        workOrderPrefix = "d";
                        break;
                    case ParcelEnums.PARCEL_ASSIGNMENT_TYPE.PICKUP:
                        workOrderPrefix = "p";
                        break;
                    case ParcelEnums.PARCEL_ASSIGNMENT_TYPE.ROUTE_STOP:
                        workOrderPrefix = "r";
                        break;
                }
            }

            return workOrderPrefix;
        }

    }
}
