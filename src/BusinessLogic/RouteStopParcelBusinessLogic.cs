using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using log4net;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// Route stop parcel reads and the pre-checked create and update operations.
    /// </summary>
    public static class RouteStopParcelBusinessLogic
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(RouteStopParcelBusinessLogic));

        public static List<RouteStopParcelDTO> GetRouteStopParcels(int routeStopID, byte type)
        {
            try
            {
                return RouteStopParcelRepository.GetRouteStopParcels(routeStopID, type);
            }
            catch(Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }

        public static List<RouteStopParcelDTO> GetRouteStopParcelsByDateRange(byte type, DateTime beginDate, DateTime endDate, int? driverId)
        {
            try
            {
                return RouteStopParcelRepository.GetRouteStopParcelsByDateRange(type, beginDate, endDate, driverId);
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }
        public static List<RouteStopParcelDTO> GetRouteStopParcelDetails(int parcelID, decimal? routeStopId)
        {

            try
            {
                return RouteStopParcelRepository.GetRouteStopParcelDetails(parcelID, routeStopId);
            }
            catch(Exception ex)
            {
                _log.Warn(ex.Message, ex);
                throw;
            }
        }
        public static bool UpdateOrderRouteStopParcel(RouteStopParcelDTO parcel)
        {
            //First check to see if the Route Stop Parcel requested is the logged in users route stop parcel
            RouteStopParcelDTO checkparcel = RouteStopParcelRepository.GetRouteStopParcelExists(parcel.PKID)[0];
            // This only catches a null first element. An empty list throws on the [0] index above.
            if (checkparcel == null)
                throw new Exception("Parcel does not exist or you do not have access.");

            try
            {
                return RouteStopParcelRepository.UpdateOrderRouteStopParcel(parcel);
            }
            catch { throw; }
        }
        public static bool UpdateOrderRouteStopParcelAssigned(RouteStopParcelDTO parcel)
        {
            //First check to see if the Route Stop Parcel requested is the logged in users route stop parcel and that the check in was not already done
            ErrorDTO item = RouteStopParcelRepository.GetRouteStopParcelExistForAssigned(parcel.ParcelID, parcel.ORSID, parcel.RemotePPKID,1)[0]; //1 = UPDATE
            // A null row is reported as a database error. A row with Result 0 is a rejection, and
            // its ErrMsg becomes the exception message.
            if (item == null)
            {
                throw new Exception("There was an error accessing the database");
            }
            else
            {
                if (item.Result == 0)
                {
                    throw new Exception(item.ErrMsg);
                }
            }

            try
            {
                // Response1 from the check row must convert to int. It is passed into the update,
                // so the check must run first.
                return RouteStopParcelRepository.UpdateOrderRouteStopParcelAssigned(parcel, Convert.ToInt32(item.Response1));
            }
            catch { throw; }
        }

        public static bool CreateOrderRouteStopParcelAssigned(RouteStopParcelDTO parcel)
        {
            //First check to see if the Route Stop Parcel requested is the logged in users route stop parcel and that the check in was not already done
            ErrorDTO item = RouteStopParcelRepository.GetRouteStopParcelAssignedCreateCheck(Convert.ToInt32(parcel.ORSID),parcel.ParcelID,parcel.PKID,parcel.RemotePPKID)[0];
            // A null row is reported as a database error. A row with Result 0 is a rejection, and
            // its ErrMsg becomes the exception message.
            if (item == null)
            {
                throw new Exception("There was an error accessing the database");
            }
            else
            {
                if (item.Result == 0)
                {
                    throw new Exception(item.ErrMsg);
                }
            }

            try
            {
                // Unlike the other two operations, the create uses nothing from the check row.
                return RouteStopParcelRepository.CreateOrderRouteStopParcelAssigned(parcel);
            }
            catch { throw; }
        }

        public static bool CreateOrderRouteStopParcel(RouteStopParcelDTO parcel)
        {
            //First check to see if the Route Stop Parcel requested is the logged in users route stop and that the check in was not already done
            ErrorDTO item = RouteStopParcelRepository.GetRouteStopParcelCreateCheck(Convert.ToInt32(parcel.ORSID), parcel.PKID)[0];
            // A null row is reported as a database error. A row with Result 0 is a rejection, and
            // its ErrMsg becomes the exception message.
            if (item == null)
            {
                throw new Exception("There was an error accessing the database");
            }
            else
            {
                if (item.Result == 0)
                {
                    throw new Exception(item.ErrMsg);
                }
            }         

            try
            {
                // Response1 from the check row must convert to int. It is passed into the create,
                // so the check must run first.
                return RouteStopParcelRepository.CreateOrderRouteStopParcel(parcel, Convert.ToInt32(item.Response1));
            }
            catch { throw; }
        }

    }
}
