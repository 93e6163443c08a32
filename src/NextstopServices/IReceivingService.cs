/*
 * Declares a facility listing and receive-stop lookups. The whole interface carries an Obsolete
 * attribute that points callers to the route stop service, so each use raises a compiler warning.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using LordeVan.Library.DataAccess;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utility;
using LordeVan.MiddleTier.DataAccess;

namespace LordeVan.MiddleTier.NextstopServices
{
    [Obsolete("USE ROUTE STOP SERVICE INSTEAD")]
    public interface IReceivingService
    {
        Facilities GetFacilities();
        ReceiveStops GetActiveReceiveStops(User user, int facilityId, DateTime? currentDate, DateTime? additionalDate, int lookbackMinutes);
        ReceiveStopData GetReceiveStopData(int orsid, User user);
    }
}
