// Stands in for a remote ROWS courier's order web service (the PlaceOrder SOAP endpoint another courier runs, not to
// be had here) that AssignDriverService posts an order to when it is dispatched to a "...@ROWS" driver. It reads the
// order out of the request's xmlData (the inner PlaceOrder envelope, sent as escaped text) and places it: an order
// without a user id or password, or without the local order id, gets a SOAP answer with Errors/Message; otherwise the
// order is kept (Orders) and numbered after those placed before it, and the answer carries that OrderID.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security;
using System.Xml.Linq;

namespace HttpStandIns
{
    public class RowsStandIn : StandInServer
    {
        private const string SOAP = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>The orders placed, each the inner PlaceOrder element it was sent.</summary>
        public ConcurrentQueue<XElement> Orders { get; } = new ConcurrentQueue<XElement>();

        private readonly object placing = new object();

        public RowsStandIn(string prefix, string servicePath) : base(prefix)
        {
            Handle(servicePath, r =>
            {
                XElement order = XDocument.Parse(r.Body).Descendants().First(e => e.Name.LocalName == "xmlData");
                XElement placeOrder = XDocument.Parse(order.Value).Descendants().First(e => e.Name.LocalName == "PlaceOrder");
                Func<string, string> field = name => placeOrder.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;

                if (string.IsNullOrEmpty(field("userId")) || string.IsNullOrEmpty(field("password")))
                    return Answer("<Errors><Message>Invalid login</Message></Errors>");
                if (string.IsNullOrEmpty(field("remoteOrderId")))
                    return Answer("<Errors><Message>remoteOrderId is required</Message></Errors>");

                int orderId;
                lock (placing)
                {
                    Orders.Enqueue(placeOrder);
                    orderId = Orders.Count;
                }
                return Answer("<PlaceOrderResponse xmlns=\"http://www.lordevan.com/webservices\"><OrderResponse><OrderID>" + orderId
                    + "</OrderID><Reference>" + SecurityElement.Escape(field("reference1")) + "</Reference></OrderResponse></PlaceOrderResponse>");
            });
        }

        private static string Answer(string body) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
    }
}
