/*
 * Declares work order types and maps each one to a one-letter identifier, throwing a
 * DataValidationException when a value has no mapping. It also declares location scan options and
 * completion types with their display text.
 */
using System;
using System.ComponentModel;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.Enums
{
    public static class WorkOrderEnums
    {
        /// <summary>
        /// The {0} placeholder receives the type's ToString(), which is a bare number for an
        /// undefined value.
        /// </summary>
        private const String WORKORDER_TYPE_NOT_FOUND = "WorkOrder type identifier could not be found found for type: {0}";

        public enum WORKORDER_TYPE
        {
            ONDEMAND_DELIVERY,
            ONDEMAND_PICKUP,
            ROUTE_STOP
        }

        /// <summary>
        /// The switch sets "D", "P" or "R" for the three named types; an out-of-range cast such as
        /// (WORKORDER_TYPE)7 leaves the identifier empty and reaches the throw with "7" in the
        /// message.
        /// </summary>
        public static String GetWorkOrderTypeIdentifier(WORKORDER_TYPE type)
        {
            String identifier = String.Empty;

            switch (type)
            {
                case WORKORDER_TYPE.ONDEMAND_DELIVERY:
                    identifier = "D";
                    break;
                case WORKORDER_TYPE.ONDEMAND_PICKUP:
                    identifier = "P";
                    break;
                case WORKORDER_TYPE.ROUTE_STOP:
                    identifier = "R";
                    break;
            }

            if (String.IsNullOrEmpty(identifier)) throw new DataValidationException(String.Format(WORKORDER_TYPE_NOT_FOUND, type.ToString()));

            return identifier;
        }

        /// <summary>
        /// NONE is 0 and so is the default, meaning no location scans.
        /// </summary>
        public enum LOCATION_SCANS
        {
            NONE,
            UPON_ARRIVAL,
            UPON_DEPARTURE,
            BOTH
        }

        /// <summary>
        /// contains details about the way work order was completed
        /// </summary>
        public enum COMPLETION_TYPE
        {
            [Description("Handheld Manifest Completion")]
            HANDHELD_MANIFEST_COMPLETION = 1,

            [Description("Handheld Scan Active Stop")]
            HANDHELD_SCAN_ACTIVE_STOP = 2,

            [Description("Handheld Scan Contract Stop")]
            HANDHELD_SCAN_CONTRACT_STOP = 3,

            [Description("CSR Manual Completion")]
            CSR_MANUAL_COMPLETION = 4,

            [Description("XInternet Completion")]
            XINTERNET_COMPLETION = 5,

            [Description("XInternet Driver Completion")]
            XINTERNET_DRIVER_COMPLETION = 6
        };
    }
}
