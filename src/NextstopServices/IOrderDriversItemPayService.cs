using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Order ids here are nullable decimals, while order driver, item and order item ids are ints.
    /// There are two order-level reads. GetOrderDriversItemPayByOrder takes (orderId, user,
    /// isRecurring), where isRecurring is optional and false by default, and returns
    /// OrderDriversItemPays. GetOrderDriverPay takes (orderId, isRecurring, user), where
    /// isRecurring is required, and returns List&lt;OrderDriversItemPay&gt;. Because the argument
    /// order differs, swapping one call for the other needs the arguments reordered as well. Each
    /// Delete variant matches a Get variant keyed by the same id kind.
    /// </summary>
    public interface IOrderDriversItemPayService
    {
        /// <summary>
        /// Create Order Drivers Item Pay
        /// </summary>
        /// <param name="orderDriversItemPay">order drivers item pay object to create</param>
        /// <param name="user">requesting user</param>
        /// <returns>id of created order drivers item pay</returns>
        int CreateOrderDriversItemPay(OrderDriversItemPay orderDriversItemPay, User user);

        /// <summary>
        /// Retrieve order drivers item pay by id
        /// </summary>
        /// <param name="id">order drivers item pay id</param>
        /// <param name="user">requesting user</param>
        /// <returns>order drivers item pay</returns>
        OrderDriversItemPay GetOrderDriversItemPayById(int id, User user);

        /// <summary>
        /// Retrieve order drivers item pay by order id
        /// </summary>
        /// <param name="orderId">order id</param>
        /// <param name="user">requesting user</param>
        /// <param name="isRecurring">recurring order flag</param>
        /// <returns>order drivers item pay</returns>
        OrderDriversItemPays GetOrderDriversItemPayByOrder(decimal? orderId, User user, bool isRecurring = false);

        /// <summary>
        /// Retrieve order drivers item pays by order driver
        /// </summary>
        /// <param name="orderDriverId">order driver id</param>
        /// <param name="user">requesting user</param>
        /// <returns>order drivers item pays</returns>
        OrderDriversItemPays GetOrderDriversItemPaysByOrderDriver(int orderDriverId, User user);

        /// <summary>
        /// Retrieve order drivers item pays by item
        /// </summary>
        /// <param name="itemId">item id</param>
        /// <param name="user">requesting user</param>
        /// <returns>order drivers item pays</returns>
        OrderDriversItemPays GetOrderDriversItemPaysByItem(int itemId, User user);

        /// <summary>
        /// Retrieve order drivers item pays by order item
        /// </summary>
        /// <param name="orderItemId">order item id</param>
        /// <param name="user">requesting user</param>
        /// <returns>order drivers item pays</returns>
        OrderDriversItemPays GetOrderDriversItemPaysByOrderItem(int orderItemId, User user);

        /// <summary>
        /// Update order drivers item pay
        /// </summary>
        /// <param name="orderDriversItemPay">order drivers item pay object to update</param>
        /// <param name="user">requesting user</param>
        /// <returns>status code</returns>
        int UpdateOrderDriversItemPay(OrderDriversItemPay orderDriversItemPay, User user);

        /// <summary>
        /// Delete order drivers item pay by id
        /// </summary>
        /// <param name="id">id of order drivers item pay to delete</param>
        /// <param name="user">requesting user</param>
        /// <returns>status code</returns>
        int DeleteOrderDriversItemPayById(int id, User user);

        /// <summary>
        /// Delete order drivers item pay by order driver
        /// </summary>
        /// <param name="orderDriverId">order driver id</param>
        /// <param name="user">requesting user</param>
        /// <returns>status code</returns>
        int DeleteOrderDriversItemPayByOrderDriver(int orderDriverId, User user);

        /// <summary>
        /// Delete order drivers item pay by item
        /// </summary>
        /// <param name="itemId">item id</param>
        /// <param name="user">requesting user</param>
        /// <returns>status code</returns>
        int DeleteOrderDriversItemPayByItem(int itemId, User user);

        /// <summary>
        /// Delete order drivers item pay by order item
        /// </summary>
        /// <param name="orderItemId">order item id</param>
        /// <param name="user">requesting user</param>
        /// <returns>status code</returns>
        int DeleteOrderDriversItemPayByOrderItem(int orderItemId, User user);

        /// <summary>
        /// Retrieves pay information for a single order
        /// </summary>
        /// <param name="orderId">order id</param>
        /// <param name="isRecurring">order is recurring flag</param>
        /// <param name="user">requesting user</param>
        /// <returns>list of driver pay object</returns>
        List<OrderDriversItemPay> GetOrderDriverPay(decimal? orderId, bool isRecurring, User user);
    }
}
