/*
 * Wraps RouteStopRepository reads and updates for route stops. Most reads pass the current user
 * name from SyradexDataAccessUtils along with their filters, and each try block logs the exception
 * message as a warning before rethrowing it unchanged. The two date-range reads turn a null result
 * into an exception, which their own catch then logs. UpdateOrderRouteStop and CompleteRouteStop
 * look up the stop first and refuse to write when that lookup yields null. Those lookups sit
 * outside any try, so their failures are not logged here.
 */
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using log4net;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public static class RouteStopBusinessLogic
    {
        /// <summary>
        /// One logger for the class, shared by the methods that log warnings before rethrowing.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(RouteStopBusinessLogic));
        public static RouteStopDTO GetPostedRouteStop(int pkID)
        {

            try
            {
                return RouteStopRepository.GetPostedRouteStop(pkID, SyradexDataAccessUtils.GetCurrentUserName());
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }

        public static List<RouteStopDTO> GetRouteStops()
        {
            try
            {
                return RouteStopRepository.GetRouteStops();
            }
            catch(Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }

        public static List<RouteStopDTO> GetPostedRouteStops(string routeID, DateTime postDate)
        {
            try
            {
                return RouteStopRepository.GetPostedRouteStops(routeID, postDate, SyradexDataAccessUtils.GetCurrentUserName());
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// routeIDs is a single string passed whole to the repository.
        /// </summary>
        public static List<RouteStopDTO> GetPostedRouteStopsETA(string routeIDs, DateTime postDate)
        {
            try
            {
                return RouteStopRepository.GetPostedRouteStopsETA(routeIDs, postDate, SyradexDataAccessUtils.GetCurrentUserName());
            }
            catch(Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }
        /// <summary>
        /// A null driverId is passed to the repository unchanged.
        /// </summary>
        public static List<RouteStopDTO> GetPostedRouteStopsByDateRange(String routeId, DateTime beginDate, DateTime endDate, int? driverId)
        {
            try
            {
                List<RouteStopDTO> stops = RouteStopRepository.GetPostedRouteStopsByDateRange(routeId, beginDate, endDate, SyradexDataAccessUtils.GetCurrentUserName(), driverId);
                // A null list is treated as a missing or inaccessible stop; an empty list is
                // returned as is.
                if (stops == null) {
                    throw new Exception("Route stop does not exist or you do not have access.");
                }

                return stops;
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }
        public static List<RouteStopDTO> GetPostedRouteStopsAndParcelsByDateRange(DateTime beginDate, DateTime endDate, int? driverId)
        {
            try
            {
                List<RouteStopDTO> stops = RouteStopRepository.GetPostedRouteStopsAndParcelsByDateRange(beginDate, endDate, SyradexDataAccessUtils.GetCurrentUserName(), driverId);
                if (stops == null)
                {
                    throw new Exception("Route stop does not exist or you do not have access.");
                }

                return stops;
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }
        public static bool UpdateOrderRouteStop(RouteStopDTO stop)
        {
            //First check to see if the Route Stop requested is the logged in users route stop
            RouteStopDTO checkstop = RouteStopRepository.GetRouteStopExists(stop.PKID)[0];
            // If the repository returns an empty result, the [0] index above throws before this
            // null check runs.
            if (checkstop == null)
                throw new Exception("Parcel does not exist or you do not have access.");

            try
            {
                return RouteStopRepository.UpdateOrderRouteStop(stop);
            }
            catch { throw; }
        }
        public static bool CompleteRouteStop(RouteStopDTO routeStop)
        {
           
            // The lookup uses the current user name, and a null result stops the update; the write
            // then uses the caller's routeStop, not checkStop.
            RouteStopDTO checkStop = RouteStopRepository.GetPostedRouteStop(routeStop.PKID, SyradexDataAccessUtils.GetCurrentUserName());
            if (checkStop == null)
                throw new Exception("Route stop does not exist or you do not have access.");

            try
            {
                return RouteStopRepository.CompleteRouteStop(routeStop);
            }
            catch { throw; }
        }
        /// <summary>
        /// Returns the internet user's customer IDs as a comma-terminated string such as "12,34,",
        /// or null when there are none, logging any failure before rethrowing.
        /// </summary>
        private static String GetInternetUserCustomers(string inetUserID)
        {

            try
            {
                return InetUserBusinessLogic.GetInternetUserCustomers(inetUserID);
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }
    }
}
