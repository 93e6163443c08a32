/*
 * Declares driver GPS fix storage: add one fix, fetch one by int id, or read a driver's history
 * narrowed by an optional count, time range and customer.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;

namespace LordeVan.MiddleTier.NextstopServices.Driver.Location
{
    public interface ILocationService
    {
        int AddDriverGpsFix(DriverGPSLocation gpsLocation);
        DriverGPSLocation GetGpsFix(int id);
        DriverGPSLocations GetDriverGpsLocationHistory(User user, int driverId, int maxResults = 0, DateTime? startDateTime = null, DateTime? endDateTime = null, int? custId = null);
    }
}
