using System;
using System.Collections.Generic;
using Vehicle = LordeVan.MiddleTier.DataAccess.Models.VehicleDeprecated;
using Vehicles = LordeVan.MiddleTier.DataAccess.Models.VehiclesDeprecated;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Vehicle and Vehicles are aliases for the deprecated models here, and no method takes a User.
    /// </summary>
    public interface IVehicleServiceDeprecated
    {
        int CreateVehicle(Vehicle vehicle);

        Vehicles GetAllVehicles();

        Vehicle GetVehicleById(int vehicleId);

        void UpdateVehicle(int vehicleId, Vehicle vehicle);

        List<String> GetAvailableClasses();
    }
}
