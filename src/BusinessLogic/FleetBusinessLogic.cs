using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// Thin wrapper over FleetRepository. Every method passes its arguments straight through, and
    /// each catch rethrows with a bare throw. Repository exceptions therefore reach callers
    /// unchanged, with their original stack trace.
    /// </summary>
    public static class FleetBusinessLogic
    {
        /// <summary>
        /// This gets a list of all Fleets for this customer. The customer is defined by the database.
        /// </summary>
        /// <returns></returns>
        public static List<FleetDTO> GetFleets()
        {
            try
            {
                return FleetRepository.GetFleets();
            }
            catch { throw; }
        }

        /// <summary>
        /// This creates a Fleet for this customer. The customer is defined by the database.
        /// </summary>
        /// <returns></returns>
        public static FleetDTO CreateFleet(FleetDTO fleet)
        {
            try
            {
                return FleetRepository.CreateFleet(fleet);
            }
            catch { throw; }
        }

        /// <summary>
        /// This updates a Fleet for this customer. The customer is defined by the database.
        /// </summary>
        /// <returns></returns>
        public static bool UpdateFleet(FleetDTO fleet)
        {
            try
            {
                return FleetRepository.UpdateFleet(fleet);
            }
            catch { throw; }
        }

        /// <summary>
        /// This updates a list of Fleets for this customer. The customer is defined by the database. 
        /// </summary>
        /// <returns></returns>
        public static bool UpdateFleets(List<FleetDTO> fleets)
        {
            try
            {
                return FleetRepository.UpdateFleets(fleets);
            }
            catch { throw; }
        }

        /// <summary>
        /// This deletes a Fleet from the database.
        /// </summary>
        /// <param name="fleet"></param>
        /// <returns></returns>
        public static void DeleteFleet(FleetDTO fleet)
        {
            try
            {
                FleetRepository.DeleteFleet(fleet);
            }
            catch { throw; }
        }
        
        /// <summary>
        /// This deletes a Fleet from the database.
        /// </summary>
        /// <param name="fleetID"></param>
        /// <returns></returns>
        public static void DeleteFleetByID(int fleetID)
        {
            try
            {
                FleetRepository.DeleteFleetByID(fleetID);
            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This submits created, updated and deleted Fleets
        /// </summary>
        /// <returns></returns>
        public static bool SubmitFleetChanges(List<FleetDTO> created, List<FleetDTO> updated, List<FleetDTO> deleted)
        {
            try
            {
                return FleetRepository.SubmitFleetChanges(created, updated, deleted); 
            }
            catch { throw; }
        }


    }
}
