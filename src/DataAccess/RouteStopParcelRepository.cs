/*
 * Reads and updates parcel records tied to route stops and orders, using a LINQ to SQL data
 * context over the connection string from BusinessLogicHelperMethods. Each public method opens its
 * own context in a using block and disposes it before returning, so the only state shared between
 * calls is the logger. Read methods call stored procedures and project each row into a
 * RouteStopParcelDTO or ErrorDTO list. Write methods load or build Parcel and ParcelAssigned
 * entities and commit them with SubmitChanges. CreateOrderRouteStopParcel calls
 * UpdateRouteParcelAssignment after its own commit, so that call runs in a second, separate
 * context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;

namespace LordeVan.MiddleTier.DataAccess
{
    public static class RouteStopParcelRepository
    {

        /// <summary>
        /// Shared by every method; the read methods log the exception message at warning level and
        /// then rethrow.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(RouteStopParcelRepository));

        public static List<RouteStopParcelDTO> GetRouteStopParcels(int routeStopID, byte type)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // ToList runs the procedure and copies every row while the context is still
                    // open; a lazy query enumerated after the using block ends would touch a
                    // disposed context. A non-null ScannedWhen goes through Convert.ToDateTime,
                    // and a null one is copied as null.
                    var result = _db.XInternetGetParcelsAssigned(routeStopID, type).Select(p =>
                        new RouteStopParcelDTO()
                        {
                            ParcelID = p.ParcelID,
                            ScannedWhen = p.ScannedWhen != null ? Convert.ToDateTime(p.ScannedWhen) : p.ScannedWhen,
                            TimeZone = p.TimeZone,
                            Comment = p.Comment,
                            Pieces = p.Pieces,
                            Weight = p.Weight,
                            Reference = p.Reference,
                            ParcelType = p.ParcelType,
                            CreationType = p.CreationType,
                            ManualScan = p.ManualScan,
                            ExceptionID = p.ExceptionID,
                            ExceptionDesc = p.ExceptionDesc
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    // A bare throw keeps the original exception and stack trace, so the caller
                    // still sees the failure after it has been logged.
                    throw;
                }
            }

        }

        public static List<RouteStopParcelDTO> GetRouteStopParcelsByDateRange(byte type, DateTime beginDate, DateTime endDate, int? driverId)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Besides the filters, passes the current user name from
                    // SyradexDataAccessUtils. driverId may be null. Only six DTO fields are
                    // filled, and the rest keep their defaults.
                    var result = _db.spXI_GetParcelsAssignedByDateRange(type, beginDate, endDate, driverId, SyradexDataAccessUtils.GetCurrentUserName()).Select(p => new RouteStopParcelDTO()
                    {
                        PostDate = p.PostDate,
                        ParcelID = p.ParcelID,
                        Pieces = p.Pieces,
                        Weight = p.Weight,
                        Reference = p.Reference,
                        ParcelType = p.ParcelType,
                    }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }
        public static List<RouteStopParcelDTO> GetRouteStopParcelDetails(int? parcelID, decimal? routeStopID)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Both ORSID and RouteStopID are filled from the row's ORSID column, so the
                    // two DTO properties always hold the same value here.
                    var result = _db.XInternetGetParcelDetails(parcelID, routeStopID).Select(p =>
                        new RouteStopParcelDTO()
                        {
                            PKID = p.PKID,
                            ORSID = p.ORSID,
                            RouteStopID = p.ORSID,
                            ScannedWhen = p.ScannedWhen != null ? Convert.ToDateTime(p.ScannedWhen) : p.ScannedWhen,
                            TimeZone = p.TimeZone,
                            ManualScan = p.ManualScan,
                            Stop = p.Stop,
                            Reference = p.Reference,
                            Description = p.Description,
                            MasterBarcode = p.MasterBarcode,
                            ParcelID = p.ParcelID,
                            Comment = p.Comment,
                            ExceptionID = p.ExceptionID,
                            ParcelType = p.ParcelType,
                            Pieces = p.Pieces,
                            Reference2 = p.Reference2,
                            Weight = p.Weight
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

      

        public static List<RouteStopParcelDTO> GetRouteStopParcelExists(int? parcelID)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Only the parcel's own descriptive fields are filled. ParcelID and the scan
                    // fields stay at their defaults.
                    var result = _db.XInternetGetParcelExist(parcelID).Select(p =>
                        new RouteStopParcelDTO()
                        {
                            PKID = p.PKID,                           
                            Reference = p.Reference,
                            Description = p.Description,
                            MasterBarcode = p.MasterBarcode,                           
                            Pieces = p.Pieces,
                            Reference2 = p.Reference2,
                            Weight = p.Weight
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        public static List<ErrorDTO> UpdateRouteParcelAssignment(int? PPKID, decimal? OPKID)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // The first argument is the server's local DateTime.Now. Convert.ToInt32 turns
                    // a null OPKID into 0 and rounds a fractional value to the nearest integer,
                    // with ties going to the even one: 12.5 becomes 12.
                    var result = _db.XInternetUpdateRouteParcelAssignment(DateTime.Now, Convert.ToInt32(OPKID), PPKID).Select(p =>
                        new ErrorDTO()
                        {
                            Result = p.Result,
                            ErrMsg = p.ErrMsg,
                            Response1 = p.Response1,
                
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        public static List<ErrorDTO> GetRouteStopParcelExistForAssigned(int? PPKID, decimal? OPKID, int? RemotePPKID, byte? ODRType)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // The nullable arguments are passed to the procedure unchanged. The returned
                    // Result, ErrMsg and Response1 rows are the check's outcome.
                    var result = _db.XInternetGetParcelExistForAssigned(PPKID, OPKID, RemotePPKID, ODRType).Select(p =>
                        new ErrorDTO()
                        {
                            Result = p.Result,
                            ErrMsg = p.ErrMsg,
                            Response1 = p.Response1                     
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        public static List<ErrorDTO> GetRouteStopParcelAssignedCreateCheck(int opkid, int? ppkid,  int papkid, int? remoteppkid)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Mixes required and optional ids; null ppkid or remoteppkid values are passed
                    // to the procedure as they are.
                    var result = _db.XInternetGetParcelAssignedCreateCheck(opkid, ppkid, papkid, remoteppkid).Select(p =>
                        new ErrorDTO()
                        {
                            Result = p.Result,
                            ErrMsg = p.ErrMsg,
                            Response1 = p.Response1
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        public static List<ErrorDTO> GetRouteStopParcelCreateCheck(int opkid, int? ppkid)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Same result shape as the other check methods, with just the order id and an
                    // optional parcel id.
                    var result = _db.XInternetGetParcelCreateCheck(opkid, ppkid).Select(p =>
                        new ErrorDTO()
                        {
                            Result = p.Result,
                            ErrMsg = p.ErrMsg,
                            Response1 = p.Response1
                        }).ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }

        }

        public static bool UpdateOrderRouteStopParcel(RouteStopParcelDTO parcel)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                // A null or zero RemotePPKID yields 0, which selects the lookup by local PKID. Any
                // other value selects the lookup by RemotePPKID.
                var parcelId = parcel.RemotePPKID.HasValue ? parcel.RemotePPKID.Value : 0;
                var p = new Parcel();

                try
                {
                    if (parcelId == 0)
                    {
                        // SingleOrDefault throws when more than one row matches. When none match,
                        // p is null, and the first assignment below throws NullReferenceException,
                        // which reaches the caller through the bare catch.
                        p = _db.Parcels.Where(rs => rs.PKID == parcel.PKID).SingleOrDefault();
                    }
                    else
                    {
                        p = _db.Parcels.Where(rs => rs.RemotePPKID == parcel.RemotePPKID).SingleOrDefault();
                    }

                    // Only these five columns are copied from the DTO. The context tracks the
                    // loaded entity, so SubmitChanges writes just the changed values.
                    p.Weight = parcel.Weight;
                    p.Pieces = parcel.Pieces;
                    p.Description = parcel.Description;
                    p.Reference = parcel.Reference;
                    p.Reference2 = parcel.Reference2;

                     // Throws ChangeConflictException when the row changed in the database after
                     // it was loaded.
                     _db.SubmitChanges();
                    return true;
                }
                catch (System.Data.Linq.ChangeConflictException e)
                {
                    // Conflicts are rethrown as a plain Exception with the original attached as
                    // the inner exception. Every other exception passes through unchanged.
                    throw new Exception("Conflict occurred.", e);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// PPKID defaults to 0 and is only used when the DTO's ParcelID is 0.
        /// </summary>
        public static bool UpdateOrderRouteStopParcelAssigned(RouteStopParcelDTO parcel, int? PPKID = 0)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                var rsp = new ParcelAssigned();

                try
                {
                    // Only an exact 0 is replaced. A null ParcelID stays null and is matched as
                    // null below.
                    if (parcel.ParcelID == 0)
                    {
                        parcel.ParcelID = PPKID;
                    }
                    // The assignment row is identified by the pair of order id (ORSID) and parcel
                    // id. If no row matches, rsp is null and the later assignments throw.
                    rsp = _db.ParcelAssigneds.Where(rs => rs.OrderID == parcel.ORSID && rs.ParcelID == parcel.ParcelID).SingleOrDefault();
                    var timeZoneAdjustment = 0;
                    // An empty TimeZone keeps the adjustment at 0. A null TimeZone throws here,
                    // because Equals is called on it.
                    if (!parcel.TimeZone.Equals(string.Empty))
                    {
                        // The returned value is treated as minutes. For example, an adjustment of
                        // -300 turns a 14:00 scan into 09:00.
                        timeZoneAdjustment = DateTimeBusinessLogic.GetTimeZoneAdjustment(parcel.TimeZone);
                    }
                    // new DateTime().Date is the default DateTime value. A null ScannedWhen makes
                    // the lifted comparison false, so null and default timestamps leave the stored
                    // ScannedWhen unchanged.
                    if (parcel.ScannedWhen > new DateTime().Date)
                    {
                        rsp.ScannedWhen = parcel.ScannedWhen.Value.AddMinutes(timeZoneAdjustment);
                    }
                    // "Y" stores 1 and any other string stores 0. A null ManualScan throws.
                    rsp.ManualScan = (byte)(parcel.ManualScan.Equals("Y") ? 1 : 0);
                    rsp.Comment = parcel.Comment;
                    rsp.ExceptionID = parcel.ExceptionID;                    
                    _db.SubmitChanges();
                    return true;
                }
                catch (System.Data.Linq.ChangeConflictException e)
                {
                    throw new Exception("Conflict occurred.", e);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The new row takes its PKID from the caller instead of generating one. The DTO's PKID is
        /// kept as RemotePPKID, which the later RemotePPKID lookups use to find this row.
        /// </summary>
        public static bool CreateOrderRouteStopParcel(RouteStopParcelDTO parcel, int PKID)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                var p = new Parcel();

                try
                {
                    p.PKID = PKID;
                    p.RemotePPKID = parcel.PKID;
                    p.Type = 1;
                    p.OrderID = parcel.ORSID;
                    // Throws OverflowException when ParcelType lies outside the byte range 0–255,
                    // before anything is inserted.
                    p.ParcelType = Convert.ToByte(parcel.ParcelType);
                    p.Weight = parcel.Weight;
                    p.Pieces = parcel.Pieces;
                    p.Description = parcel.Description;
                    p.Reference = parcel.Reference;
                    p.Reference2 = parcel.Reference2;
                    p.Comment = parcel.Comment;

                    _db.Parcels.InsertOnSubmit(p);
                    _db.SubmitChanges();

                    // Runs only after the insert has committed, in its own context. Its ErrorDTO
                    // list is discarded. If it throws, the new Parcel row remains saved and the
                    // exception reaches the caller.
                    UpdateRouteParcelAssignment(p.PKID, p.OrderID);

                    return true;

                }
                catch (System.Data.Linq.ChangeConflictException e)
                {
                    throw new Exception("Conflict occurred.", e);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static bool CreateOrderRouteStopParcelAssigned(RouteStopParcelDTO parcel)
        {
            using (var _db = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                // Decides below whether RemotePPKID is stored directly as the parcel id or a local
                // Parcel is looked up.
                var parcelId = parcel.RemotePPKID.HasValue ? parcel.RemotePPKID.Value : 0;
                var p = new ParcelAssigned();

                try
                {
                    // ODRType and CreationType are fixed at 1 for assignments created here.
                    p.ODRType = 1;
                    p.OrderID = parcel.ORSID;
                    p.CreationType = 1;
                    var timeZoneAdjustment = 0;
                    if (!parcel.TimeZone.Equals(string.Empty))
                    {
                        timeZoneAdjustment = DateTimeBusinessLogic.GetTimeZoneAdjustment(parcel.TimeZone);
                    }
                    // .Value throws InvalidOperationException when CreatedWhen or ScannedWhen is
                    // null. Both timestamps get the same adjustment, so their difference is
                    // preserved.
                    p.CreatedWhen = parcel.CreatedWhen.Value.AddMinutes(timeZoneAdjustment);
                    p.ScannedWhen = parcel.ScannedWhen.Value.AddMinutes(timeZoneAdjustment);
                    p.Comment = parcel.Comment;
                    p.ManualScan = (byte)(parcel.ManualScan.Equals("Y") ? 1 : 0);
                    // The DTO's PKID is kept as RemotePAPKID, while the new row's own key is left
                    // to the database.
                    p.RemotePAPKID = parcel.PKID;
                    if (parcelId != 0)
                    {
                        p.ParcelID = parcel.RemotePPKID; 
                    }
                    else
                    {
                        var z = new Parcel();
                        // Finds the local Parcel whose RemotePPKID equals the DTO's ParcelID,
                        // which is the row CreateOrderRouteStopParcel inserts, and uses that row's
                        // local PKID. If no row matches, z is null and the next line throws.
                        z = _db.Parcels.Where(rs => rs.RemotePPKID == parcel.ParcelID).SingleOrDefault();
                        p.ParcelID = z.PKID;
                    }

                    _db.ParcelAssigneds.InsertOnSubmit(p);
                    // Inserts the assignment in one commit. A conflict is wrapped the same way as
                    // in the other write methods.
                    _db.SubmitChanges();
                    return true;
                }
                catch (System.Data.Linq.ChangeConflictException e)
                {
                    throw new Exception("Conflict occurred.", e);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
