/*
 * Fetches routes for one post date, passing the current user name from SyradexDataAccessUtils to
 * the repository along with the date; any exception is rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public static class RouteBusinessLogic
    {
        public static List<RouteDTO> GetRoutes(DateTime postDate)
        {
            try
            {
                return RouteRepository.GetRoutes(postDate, SyradexDataAccessUtils.GetCurrentUserName());
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
