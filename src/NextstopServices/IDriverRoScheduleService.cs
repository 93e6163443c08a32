/*
 * Declares get, create, edit and remove operations for driver schedule records keyed by int id,
 * plus a whole-set DelUpSert for one driver. Every member takes a User.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions.CrossDockingRoutes;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DriverRoSchedules;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IDriverRoScheduleService
    {
        DriverRoSchedules Get(User user);
        DriverRoSchedule Get(int id, User user);
        DriverRoSchedules Get(List<int> ids, User user);
        int Create(DriverRoSchedule driverRoSchedule, User user);
        /// <summary>
        /// skipRowVersionCheck defaults to false, so the check is kept unless a caller asks to skip
        /// it.
        /// </summary>
        void Edit(DriverRoSchedule driverRoSchedule, User user, bool skipRowVersionCheck = false);
        int Remove(int id, User user);
        int Remove(List<int> ids, User user);
        /// <summary>
        /// Takes a full DriverRoSchedules collection and the driverId it belongs to, not single
        /// records.
        /// </summary>
        void DelUpSert(DriverRoSchedules driverRoSchedules, int driverId, User user);
    }
}
