/*
 * Reads route stops, with their parcels and status exceptions, from the database through LINQ to
 * SQL, and writes stop edits and completions back. Reads come from the OrderRouteStops table or
 * from stored procedures, and each row is mapped into a RouteStopDTO. Each method opens its own
 * data context from BusinessLogicHelperMethods.GetConnectionString and disposes it before
 * returning, so calls share no state except the static logger. Read methods materialize their
 * results inside the using block, log any failure as a warning and rethrow it. The two write
 * methods load a stop row by PKID, shift the completed time by a time-zone adjustment in minutes,
 * and submit the changes.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using log4net;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using LordeVan.MiddleTier.BusinessLogic;

namespace LordeVan.MiddleTier.DataAccess
{
    public static class RouteStopRepository
    {
        /// <summary>
        /// Entries from every method in this class are written under the logger named for
        /// RouteStopParcelRepository, not RouteStopRepository.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(RouteStopParcelRepository));

        /// <summary>
        /// Returns every row of OrderRouteStops with no filter, mapped to the address,
        /// proof-of-delivery and completion fields only.
        /// </summary>
        public static List<RouteStopDTO> GetRouteStops()
        {
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // The query is deferred and is translated to SQL only when ToList runs.
                    var routeStps = from rs in dataContext.OrderRouteStops
                                    select new RouteStopDTO
                                    {
                                        RouteID = rs.RouteID,
                                        Sequence = rs.Sequence,
                                        Name = rs.Name,
                                        Address = rs.Address,
                                        City = rs.City,
                                        State = rs.State,
                                        Zip = rs.Zip,
                                        PODName = rs.POD,
                                        ShortRemarks = rs.CurrentShortRemarks,
                                        CompletedTime = rs.CompletedTime
                                    };

                    // Materializing here, inside the using block, is required: a deferred query
                    // returned as is would be enumerated after the data context is disposed and
                    // would fail.
                    var routeStopsJaso = routeStps.ToList();

                    return routeStopsJaso;
                }
                catch (Exception ex)
                {
                    // Rethrowing with a bare throw keeps the original stack trace; the log entry
                    // only adds a warning record.
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Maps the rows returned by spXI_GetPostedRouteStops for one route, post date and user
        /// into DTOs, including the driver's position, heading and ETA.
        /// </summary>
        public static List<RouteStopDTO> GetPostedRouteStops( string routeID, DateTime postDate, string userId)
        {
            
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    string countryCode = string.Empty;

                    // The stored procedure receives null for the country code, because this
                    // assignment replaces the empty string set just above.
                    countryCode = null;

                    var routeStps = from rs in dataContext
                                    .spXI_GetPostedRouteStops(routeID, postDate, userId, countryCode)
                                    select new RouteStopDTO 
                                    {
                                        StopID = rs.PKID,
                                        Sequence = rs.Sequence,
                                        StopAddress = rs.Stop_Address,
                                        Type = rs.Type,
                                        Pieces = rs.Pieces,
                                        Weight = rs.Weight,
                                        ShortRemarks = rs.Short_Remarks,
                                        Time = rs.Time,
                                        TimeZone = rs.TimeZone,
                                        CompletedTime = rs.Completed_Time,
                                        ArrivedTime = rs.Arrived_Time,
                                        StopStatus = rs.Stop_Status,
                                        PreferredTime = rs.PreferredTime,
                                        StopLat = rs.StopLat,
                                        StopLon = rs.StopLon,
                                        DriverLat = rs.DriverLat,
                                        DriverLon = rs.DriverLon,
                                        DriverLastCheckin = rs.DriverLastCheckin,
                                        DriverHeading = rs.DriverHeading,
                                        DriverETA = rs.DriverETA
                                    };

                    // ToList both runs the procedure and keeps the results usable after the data
                    // context is disposed.
                    var stops = routeStps.ToList();

                    return stops;
                }
                catch (Exception ex)
                {
                    // Procedure or mapping errors are logged as warnings and passed on unchanged
                    // to the caller.
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Works like GetPostedRouteStops, but the routeIDs string goes to
        /// spXI_GetPostedRouteStopsETA and each DTO also gets its RouteID, so the caller can tell
        /// the routes apart in one combined list.
        /// </summary>
        public static List<RouteStopDTO> GetPostedRouteStopsETA(string routeIDs, DateTime postDate, string userId)
        {

            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    string countryCode = string.Empty;

                    // As in GetPostedRouteStops, the procedure is called with a null country code.
                    countryCode = null;

                    var routeStps = from rs in dataContext
                                    .spXI_GetPostedRouteStopsETA(routeIDs, postDate, userId, countryCode)
                                    select new RouteStopDTO
                                    {
                                        StopID = rs.PKID,
                                        RouteID = rs.RouteID,
                                        Sequence = rs.Sequence,
                                        StopAddress = rs.Stop_Address,
                                        Type = rs.Type,
                                        Pieces = rs.Pieces,
                                        Weight = rs.Weight,
                                        ShortRemarks = rs.Short_Remarks,
                                        Time = rs.Time,
                                        TimeZone = rs.TimeZone,
                                        CompletedTime = rs.Completed_Time,
                                        ArrivedTime = rs.Arrived_Time,
                                        StopStatus = rs.Stop_Status,
                                        PreferredTime = rs.PreferredTime,
                                        StopLat = rs.StopLat,
                                        StopLon = rs.StopLon,
                                        DriverLat = rs.DriverLat,
                                        DriverLon = rs.DriverLon,
                                        DriverLastCheckin = rs.DriverLastCheckin,
                                        DriverHeading = rs.DriverHeading,
                                        DriverETA = rs.DriverETA
                                    };

                    var stops = routeStps.ToList();

                    return stops;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the posted stops in the date range, each with the parcels assigned to it, by
        /// loading the two result sets separately and joining them in memory.
        /// </summary>
        public static List<RouteStopDTO> GetPostedRouteStopsAndParcelsByDateRange(DateTime beginDate, DateTime endDate, string userId, int? driverId)
        {
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // All parcels in the range are materialized into a list first, so that each
                    // stop below filters this in-memory list rather than querying again.
                    var parcels = dataContext
                        .spXI_GetParcelsAssignedByDateRange(1, beginDate, endDate, driverId, userId)
                        .Select(p => new RouteStopParcelDTO
                        {
                            ParcelID = p.ParcelID,
                            Pieces = p.Pieces,
                            Weight = p.Weight,
                            Reference = p.Reference,
                            ParcelType = p.ParcelType,
                            ORSID = p.ORSID
                        })
                        .ToList();

                    // Each stop gets the parcels whose ORSID equals its PKID. For example, a stop
                    // with PKID 42 and two parcels with ORSID 42 gets a two-item list. A stop with
                    // no match gets an empty list, and parcels that match no stop are dropped.
                    var routeStps = dataContext
                        .spXI_GetPostedRouteStopsByDateRange(beginDate, endDate, userId, driverId)
                        .Select(rs => new RouteStopDTO
                        {
                            PostDate = rs.PostDate,
                            StopID = rs.PKID,
                            PKID = rs.PKID,
                            Sequence = rs.Sequence,
                            StopAddress = rs.Stop_Address,
                            Type = rs.Type,
                            Pieces = rs.Pieces,
                            Weight = rs.Weight,
                            ShortRemarks = rs.Short_Remarks,
                            Time = rs.Time,
                            TimeZone = rs.TimeZone,
                            CompletedTime = rs.Completed_Time,
                            StopStatus = rs.Stop_Status,
                            Parcels = parcels
                                .Where(pcl => pcl.ORSID == rs.PKID)
                                .ToList()
                        })
                        .ToList();

                    return routeStps;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps the rows of spXI_GetPostedRouteStopsByDateRange for the dates, user and optional
        /// driver into DTOs without parcels; the procedure is called only with the dates, user and
        /// driver.
        /// </summary>
        public static List<RouteStopDTO> GetPostedRouteStopsByDateRange(string routeId, DateTime beginDate, DateTime endDate, string userId, int? driverId)
        {
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    var routeStps = from rs in dataContext.spXI_GetPostedRouteStopsByDateRange(beginDate, endDate, userId, driverId)
                                    select new RouteStopDTO
                                    {
                                        PostDate = rs.PostDate,
                                        StopID = rs.PKID,
                                        Sequence = rs.Sequence,
                                        StopAddress = rs.Stop_Address,
                                        Type = rs.Type,
                                        Pieces = rs.Pieces,
                                        Weight = rs.Weight,
                                        ShortRemarks = rs.Short_Remarks,
                                        Time = rs.Time,
                                        TimeZone = rs.TimeZone,
                                        CompletedTime = rs.Completed_Time,
                                        StopStatus = rs.Stop_Status
                                    };

                    // ToList runs the procedure while the data context is still open.
                    var stops = routeStps.ToList();

                    return stops;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds one posted stop from spXI_GetPostedRouteStop and attaches its status-code
        /// exceptions, which are loaded by the same pkID.
        /// </summary>
        public static RouteStopDTO GetPostedRouteStop(int pkID, string userId)
        {
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {

                    // The status codes are materialized before the stop query, so the finished
                    // list can be assigned to the stop's Exceptions. The cast of orderID to int
                    // throws if a row's orderID is null.
                    var exceptions = dataContext.spXI_GetOrderStatusCodes(pkID, 1)
                         .Select(e => new RouteStopExceptionDTO
                         {
                             ORSID = (int)e.orderID,
                             updatedWhen = e.updatedWhen,
                             updatedBy = e.updatedBy,
                             createdWhen = e.createdWhen,
                             createdBy = e.createdBy,
                             statusCode = e.statusCode,
                             statusComment = e.statusComment,
                             ExceptionDesc = e.ExceptionDesc,
                             DeliveryTimezone = e.DeliveryTimezone
                         }).ToList();

                    // Pieces and Weight are turned into strings here, which is the form that
                    // UpdateOrderRouteStop later converts back with Convert.ToInt32.
                    var routeStp = from rs in dataContext
                                    .spXI_GetPostedRouteStop(pkID, userId)
                                    select new RouteStopDTO
                                    {
                                        PKID = rs.PKID,
                                        StopID = rs.PKID,
                                        RouteID = rs.RouteID,
                                        ContractStopID = rs.ContractStopID,
                                        Sequence = rs.Sequence,
                                        StopType = rs.StopType,
                                        Name = rs.Name,
                                        Address = rs.Address,
                                        City = rs.City,
                                        State = rs.State,
                                        Zip = rs.Zip,
                                        PODName = rs.POD,
                                        Pieces = rs.Pieces.ToString(),
                                        Weight = rs.Weight.ToString(),
                                        ShortRemarks = rs.CurrentShortRemarks,
                                        CompletedTime = rs.CompletedTime,
                                        TimeZone = rs.TimeZone,
                                        Reference1 = rs.Reference1,
                                        Reference2 = rs.Reference2,
                                        Timestamp = rs.Timestamp,
                                        CustID = rs.CustID,
                                        CompletionType = rs.CompletionType,
                                        Exceptions = exceptions
                                    };

                    // SingleOrDefault returns null when the procedure yields no row and throws
                    // InvalidOperationException when it yields more than one.
                    var stop = routeStp.SingleOrDefault();

                    return stop;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Returns the rows that XInternetGetStopExist yields for the given PKID. The list is empty
        /// when there is no match and may hold more than one row; PKID is passed through even when
        /// null.
        /// </summary>
        public static List<RouteStopDTO> GetRouteStopExists(int? PKID)
        {
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {

                    var stop = from s in dataContext.XInternetGetStopExist(PKID)
                                    select new RouteStopDTO
                                    {
                                        PKID = s.PKID,
                                        RemoteOPKID = s.RemoteOPKID,
                                        CustID = s.CustID,
                                        RouteID = s.RouteID,
                                        Pieces = s.Pieces,
                                        Reference1 = s.Reference1,
                                        Weight = s.Weight
                                    };

                    List<RouteStopDTO> thisStop;

                    // The list is filled while the data context is still open, since the query is
                    // deferred until this point.
                    thisStop = stop.ToList();

                    return thisStop;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Copies the editable fields of the DTO onto the stored OrderRouteStop row with the same
        /// PKID and submits them. It returns true on success and otherwise throws; it never returns
        /// false.
        /// </summary>
        public static bool UpdateOrderRouteStop(RouteStopDTO stop)
        {
            _log.Debug("Starting update stop");
            _log.Debug(stop.ToString());

            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                // A row with this PKID must exist: SingleOrDefault returns null otherwise, and the
                // next line dereferences it.
                var routeStop = dataContext.OrderRouteStops.Where(rs => rs.PKID == stop.PKID).SingleOrDefault();

                _log.Debug(routeStop.PKID);

                // Weight and Pieces are strings in the DTO. Convert.ToInt32 turns "12" into 12 and
                // a null string into 0, and throws FormatException for text that is not a number.
                routeStop.Weight = Convert.ToInt32(stop.Weight);
                routeStop.Pieces = Convert.ToInt32(stop.Pieces);

                routeStop.Address = stop.Address;
                routeStop.City = stop.City;

                int offset = 0;
                // TimeZone must not be null, because Equals is called on it. An empty string
                // leaves the offset at 0, so the completed time is stored unchanged.
                if (! stop.TimeZone.Equals(string.Empty))
                {
                    offset = DateTimeBusinessLogic.GetTimeZoneAdjustment(stop.TimeZone);
                }

                // CompletedTime must have a value, or .Value throws InvalidOperationException. The
                // adjustment is in minutes: an offset of 60 turns 10:00 into 11:00.
                routeStop.CompletedTime = stop.CompletedTime.Value.AddMinutes(offset);

                routeStop.CompletionType = stop.CompletionType;

                routeStop.Name = stop.Name;
                routeStop.POD = stop.PODName;

                routeStop.Reference1 = stop.Reference1;
                routeStop.Reference2 = stop.Reference2;

                // Concatenating with string.Empty stores an empty string instead of null when
                // ShortRemarks is null.
                routeStop.CurrentShortRemarks = string.Empty + stop.ShortRemarks;

                routeStop.State = stop.State;

                // The DTO's StopStatus is saved into the row's StopNotes column, with null
                // becoming an empty string.
                routeStop.StopNotes = string.Empty + stop.StopStatus;

                routeStop.StopType = stop.StopType;
                routeStop.Zip = stop.Zip;

                _log.Debug("Finished setting all values to the record");

                // Only SubmitChanges is guarded; errors in loading the row or converting the
                // values above pass to the caller without these log entries.
                try
                {
                    _log.Debug("Submit changes");
                    dataContext.SubmitChanges();
                    return true;
                }
                catch (ChangeConflictException cce)
                {
                    _log.Debug("Error message1", cce);
                    throw new Exception("Conflict occurred.", cce);
                }
                catch
                {
                    _log.Debug("Error message 2");
                    throw;
                }

            }
        }

        /// <summary>
        /// Marks a stop complete. It writes only UpdatedBy, CompletedTime, POD and CompletionType
        /// on the row with the DTO's PKID, and leaves every other column as stored.
        /// </summary>
        public static bool CompleteRouteStop(RouteStopDTO routeStop)
        {
            using (var dataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                // As in UpdateOrderRouteStop, the row must exist, because the null that
                // SingleOrDefault returns for a missing PKID is dereferenced on the next line.
                OrderRouteStop theRouteStop = dataContext.OrderRouteStops.Where(rs => rs.PKID == routeStop.PKID).SingleOrDefault();

                // UpdatedBy records the user name that SyradexDataAccessUtils reports at the time
                // of the call, not a value taken from the DTO.
                theRouteStop.UpdatedBy = SyradexDataAccessUtils.GetCurrentUserName();

                int offset = 0;
                // The same rules apply as in UpdateOrderRouteStop: TimeZone must not be null, and
                // an empty string means no adjustment.
                if (!routeStop.TimeZone.Equals(string.Empty))
                {
                    offset = DateTimeBusinessLogic.GetTimeZoneAdjustment(routeStop.TimeZone);
                }

                // The adjusted time needs a non-null CompletedTime. For example, with a TimeZone
                // whose adjustment is -300 minutes, 15:00 is stored as 10:00.
                theRouteStop.CompletedTime = routeStop.CompletedTime.Value.AddMinutes(offset);
                theRouteStop.POD = routeStop.PODName;
                theRouteStop.CompletionType = routeStop.CompletionType;

                try
                {
                    dataContext.SubmitChanges();
                    return true;
                }
                catch (ChangeConflictException cce)
                {
                    _log.Debug(cce.Message, cce);
                    throw new Exception("Conflict occurred.", cce);
                }
                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }
    }
}
