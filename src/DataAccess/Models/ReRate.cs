/*
 * Shapes the results of re-rating orders and route stops. A shared base holds old and new price
 * and driver pay, their changes and a message; two subclasses add either order distance or route
 * stop identity. The new and change values carry [Stored], while the old values and the message do
 * not. Each response type has a matching List subclass, built empty or from a sequence.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ReRateResponseBase : SyradexBase
    {
        public decimal? oldPrice { get; set; }
        [Stored]
        public decimal? newPrice { get; set; }
        [Stored]
        public decimal? priceChange { get; set; }
        [Stored]
        public decimal? oldDriverTotalPay { get; set; }
        [Stored]
        public decimal? newDriverTotalPay { get; set; }
        [Stored]
        public decimal? driverTotalPayChange { get; set; }
        /// <summary>
        /// Explicitly null, so a response without a note carries no message.
        /// </summary>
        public string message { get; set; } = null;
    }
    
    public class OrderReRateResponse : ReRateResponseBase
    {
        public decimal orderId { get; set; }
        public double? oldDistance { get; set; }
        [Stored]
        public double? newDistance { get; set; }
        [Stored]
        public double? distanceChange { get; set; }
    }

    /// <summary>
    /// Derives from plain List rather than SyradexList, unlike the other collections in these
    /// models.
    /// </summary>
    public class OrderReRateResponses : System.Collections.Generic.List<OrderReRateResponse>
    {
        public OrderReRateResponses() : base() { }

        public OrderReRateResponses(System.Collections.Generic.IEnumerable<OrderReRateResponse> reRateResponses) : base(reRateResponses) { }
    }

    public class RouteStopReRateResponse : ReRateResponseBase
    {
        public int routeStopId { get; set; }
        public DateTime postDate { get; set; }
        public string routeId { get; set; }
    }

    public class RouteStopReRateResponses : System.Collections.Generic.List<RouteStopReRateResponse>
    {
        public RouteStopReRateResponses() : base() { }

        public RouteStopReRateResponses(System.Collections.Generic.IEnumerable<RouteStopReRateResponse> reRateResponses) : base(reRateResponses) { }
    }
}
