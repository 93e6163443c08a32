/*
 * Provides a typed collection of driver GPS locations, built on SyradexList, that can start empty
 * or from an existing sequence.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DriverGPSLocations : SyradexList<DriverGPSLocation>
    {
        #region Constructors
        public DriverGPSLocations() : base() { }

        public DriverGPSLocations(IEnumerable<DriverGPSLocation> locations) : base(locations) { }
        #endregion
    }
}
