/*
 * Defines shipment statuses and types together with helpers that convert between them. RS_PLACED
 * and OD_PLACED share the description "PLACED", so GetFromDescription needs the shipment type to
 * choose between them. getStatusType relies on the numbering of STATUS: route stop statuses are
 * odd and on-demand statuses even.
 */
using LordeVan.Utilities.General.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LordeVan.MiddleTier.Enums
{
    public class ShipmentEnums
    {
        /// <summary>
        /// A null description throws on the Equals call. For "PLACED" the switch returns by type,
        /// since SingleOrDefault would find two matching members and throw. Any other text is
        /// compared case-sensitively with each member's GetDescription() result, and text that
        /// matches none returns default(STATUS), which is 0, OD_PLACED.
        /// </summary>
        public static STATUS GetFromDescription(String description, ShipmentEnums.SHIPMENT_TYPE type)
        {
            List<STATUS> values = ((STATUS[])Enum.GetValues(typeof(STATUS))).ToList();

            if (description.Equals(PLACED))
            {
                switch (type)
                {
                    case SHIPMENT_TYPE.ONDEMAND: return STATUS.OD_PLACED;
                    case SHIPMENT_TYPE.ROUTESTOP: return STATUS.RS_PLACED;
                }
            }

            return values.SingleOrDefault(s => s.GetDescription().Equals(description));
        } 

        /// <summary>
        /// Any type other than ONDEMAND yields RS_PLACED.
        /// </summary>
        public static Func<SHIPMENT_TYPE, STATUS> getPlacedStatusType = (type) =>
        {
            return type == SHIPMENT_TYPE.ONDEMAND ? STATUS.OD_PLACED : STATUS.RS_PLACED;
        };

        /// <summary>
        /// Parity picks the type: ARRIVED is 3, which is odd, so ROUTESTOP; CANCELED is 12, which
        /// is even, so ONDEMAND.
        /// </summary>
        public static Func<STATUS, SHIPMENT_TYPE> getStatusType = (status) =>
        {
            return ((int)status % 2 == 0) ? SHIPMENT_TYPE.ONDEMAND : SHIPMENT_TYPE.ROUTESTOP;
        };

        /// <summary>
        /// Members are not in numeric order, and 0, 1, 3 and 4 are unused.
        /// </summary>
        public enum REPORT_TYPE
        {
            SHIPPING_LABEL = 5,
            ORDER_REPORT = 6,
            XD_SHIPPING_LABEL = 7,
            DISPATCH_TICKET = 2,
            ExpressUserShippingLabel = 8,
            CloudExpressUserShippingLabel = 9
        }

        public enum SHIPMENT_TYPE
        {
            [Description("OnDemand")]
            ONDEMAND,
            [Description("RouteStop")]
            ROUTESTOP
        }

        public enum SHIPPING_LABEL_TYPE
        {
            URL,
            PROCEDURE
        }

        /// <summary>
        /// Matches the Description of both placed statuses, which is why GetFromDescription tests
        /// it first.
        /// </summary>
        public const String PLACED = "PLACED";

        /// <summary>
        /// New members must keep the parity rule getStatusType reads: odd numbers for route stop
        /// statuses, even for on-demand.
        /// </summary>
        public enum STATUS
        {
            [Description("PLACED")]
            RS_PLACED = 1,
            [Description("ARRIVED")]
            ARRIVED = 3,
            [Description("COMPLETED")]
            COMPLETED = 5,
            [Description("PLACED")]
            OD_PLACED = 0,
            [Description("CONFIRMED")]
            CONFIRMED = 2,
            [Description("AT PICKUP")]
            AT_PICKUP = 4,
            [Description("PICKED UP")]
            PICKED_UP = 6,
            [Description("AT DELIVERY")]
            AT_DELIVERY = 8,
            [Description("DELIVERED")]
            DELIVERED = 10,
            [Description("CANCELED")]
            CANCELED = 12
        }

        public enum TRACKING_TYPE
        {
            TRACKING,
            LOCATION,
            ADDRESS,
            CITY,
            STATE,
            POSTAL,
            DATE_ONLY,
            TEMPLATE
        }
    }
}
