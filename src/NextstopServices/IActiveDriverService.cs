using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static LordeVan.MiddleTier.Enums.DispatchEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IActiveDriverService
    {
        /// <summary>
        /// Gets all the active drivers.
        /// </summary>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>
        /// A list of ActiveDrivers
        /// </returns>
        ActiveDrivers Get(User user);

        /// <summary>
        /// Gets an active driver by the specified driver identifier.
        /// </summary>
        /// <param name="id">The driver identifier.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>
        /// The active driver with the given ID.
        /// </returns>
        ActiveDriver Get(int id, User user);

        /// <summary>
        /// Gets a collection of active drivers.
        /// </summary>
        /// <param name="ids">The identifiers.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>
        /// The active drivers with the IDs that were passed to this method.
        /// </returns>
        ActiveDrivers Get(List<int> ids, User user);

        /// <summary>
        /// Creates the specified active driver.
        /// </summary>
        /// <param name="activeDriver">The active driver to create.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        void Create(ActiveDriver activeDriver, User user);

        /// <summary>
        /// Edits the specified active driver.
        /// </summary>
        /// <param name="activeDriver">The active driver update information.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        void Edit(ActiveDriver activeDriver, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Removes the specified active driver.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted from the database.</returns>
        int Remove(int id, User user);

        /// <summary>
        /// Removes the specified collection of active driver(s).
        /// </summary>
        /// <param name="ids">The identifiers.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>The number of records deleted from the database.</returns>
        int Remove(List<int> ids, User user);

        /// <summary>
        /// Gets the status of whether or not the driver is currently checked in.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>True - driver is checked in; false - driver is checked out or hasn't been defined in the table</returns>
        bool GetDriverCheckInStatus(int driverId, User user);

        /// <summary>
        /// Sets the status of whether or not the driver is currently checked in.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="checkIn">If set to <c>true</c> if the driver is being checked in; false if checking out.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        /// <returns>
        /// The number of records updated - should be 1.
        /// </returns>
        int SetDriverCheckInStatus(int driverId, bool checkIn, User user);

        /// <summary>
        /// Updates the active driver next stop.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="stopType">Type of the stop.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        void UpdateActiveDriverNextStop(int driverId, decimal? orderId, ORDER_STOP_TYPE? stopType, User user);

        /// <summary>
        /// Get Active driver ids for order.
        /// </summary>
        /// <param name="orderId">The Order Id.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        List<int> GetActiveDriverIdsForOrder(decimal orderId, User user);

        /// <summary>
        /// Changes the driver's zip code for metering rate accessorials.
        /// </summary>
        /// <param name="driverId">The driver identifier.</param>
        /// <param name="zip">The zip code.</param>
        /// <param name="user">The authenticated entity on behalf of whom the call is made.</param>
        void PositionDriver(int driverId, string zip, User user);
    }
}
