using System;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.RatingServices;

namespace Example
{
    /// <summary>
    /// What the web API does for a customer-portal user who prices an order: look up the customer the user may see,
    /// then rate an order for it. The services reach the SQL Server stand-in in Data/ through the RemoteServer setting.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            User user = User.CreateInetUser(args.Length > 0 ? args[0] : "area8-portal");

            Customer customer = new CustomerService().GetCustomer(8101, user);
            Console.WriteLine($"Customer {customer.id}: {customer.customerName}, {customer.localAddress.city}");

            var order = new OnDemandOrder
            {
                custId = customer.id, orderType = 1, serviceType = 2, pieces = 2, weight = 10, distance = 3.5,
                readyTimeFrom = new DateTime(2026, 1, 5, 9, 0, 0), readyTimeTo = new DateTime(2026, 1, 5, 9, 30, 0),
                dueTimeFrom = new DateTime(2026, 1, 5, 11, 0, 0), dueTimeTo = new DateTime(2026, 1, 5, 12, 0, 0),
                origin = { name = customer.customerName, address1 = "2 Quay St", city = "Leith", state = "SC", zip = "10001" },
                destination = { name = "Mill Lane Bakery", address1 = "4 Mill Ln", city = "Leith", state = "SC", zip = "10002" }
            };
            var flags = new RateOrderFlags { rateDistance = false, applyDistanceOverrides = false, recalculateSurcharges = false, rateDriverPay = false };
            RateReturnValue rate = new RateOrderService().GetRateForOrder(order, user, new AccessorialItemSimplifiedList(), false, flags);

            foreach (OrderItem item in rate.orderItems)
                Console.WriteLine($"  {item.itemDescription ?? item.comment,-20} {item.quantity,6} {item.price,10:0.00}");
            Console.WriteLine($"Order total: {rate.orderItems.Sum(i => i.price ?? 0):0.00}");
            return 0;
        }
    }
}
