/*
 * Reads and writes worker records through a LINQ to SQL data context, opening a fresh context on
 * each call with the connection string from BusinessLogicHelperMethods. GetWorkerExists runs the
 * context's XInternetGetWorkerExists query, turns its rows into ErrorDTO objects, and logs and
 * rethrows any failure. CreateWorker and UpdateWorker copy a WorkerDTO onto a Worker entity by the
 * same rules: one fixed group of fields is always copied, and every other field only when the DTO
 * holds a value. CreateWorker inserts a new entity, while UpdateWorker edits the stored one. Both
 * methods either return true or throw.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;

namespace LordeVan.MiddleTier.DataAccess
{
    /// <summary>
    /// Holds no instance state; the logger is its only shared member. Each method creates and
    /// disposes its own context, so calls never share tracked entities.
    /// </summary>
    public static class WorkerRepository
    {
        /// <summary>
        /// One logger for the class, named after the type that declares this field, which
        /// reflection finds when the type is initialized.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns one ErrorDTO for each row that XInternetGetWorkerExists yields for the given id.
        /// A null workerid is passed to the query unchanged, and the list may hold any number of
        /// rows, including none.
        /// </summary>
        public static List<ErrorDTO> GetWorkerExists(int? workerid)
        {
            // The context is disposed when control leaves this block, whether by return or by
            // exception, so the rows must be fully read before then.
            using (var context = new SyradexDataDataContext(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // ToList reads every row while the context is still open, so the caller gets a
                    // plain list that no longer needs the database connection.
                    return
                            (from p in context.XInternetGetWorkerExists(workerid)
                             select new ErrorDTO
                             {
                                 // Only Result, ErrMsg and Response1 are copied from each row;
                                 // every other ErrorDTO member keeps its default.
                                 Result = p.Result,
                                 ErrMsg = p.ErrMsg,
                                 Response1 = p.Response1
                             }).ToList();
                }
                catch (Exception e)
                {
                    // Logs at warning level with both the message and the full exception before
                    // passing it on.
                    _log.Warn(e.Message, e);
                    // A bare throw keeps the original exception type and stack trace for the
                    // caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a new Worker from the DTO and inserts it. The method returns true after a
        /// successful submit and has no path that returns false, so callers learn of a failure only
        /// through an exception.
        /// </summary>
        public static bool CreateWorker(WorkerDTO worker)
        {
            // A new context for this call, disposed after the insert is submitted or when an
            // exception leaves the block.
            using (var context = new SyradexDataDataContext(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
            {
                // Any field that is not assigned below keeps the value the Worker constructor
                // gives it.
                var updateWorker = new Worker();

                try
                {
                    // Every field from here down to ShowZip is copied with no check, so a null or
                    // default value in the DTO is written as it stands; WorkerID comes from the
                    // caller.
                    updateWorker.WorkerID = worker.WorkerID;
                    updateWorker.FirstName = worker.FirstName;
                    updateWorker.LastName = worker.LastName;
                    updateWorker.LicenseNumber = worker.LicenseNumber;
                    updateWorker.Dba = worker.Dba;
                    updateWorker.BusinessUnitID = worker.BusinessUnitID;
                    updateWorker.NonUsAddress = worker.NonUsAddress;
                    updateWorker.ShowTotals = worker.ShowTotals;
                    updateWorker.HideItems = worker.HideItems;
                    updateWorker.ShowPieces = worker.ShowPieces;
                    updateWorker.ShowWeight = worker.ShowWeight;
                    updateWorker.ShowOrderType = worker.ShowOrderType;
                    updateWorker.ShowGroup = worker.ShowGroup;
                    updateWorker.ShowReference = worker.ShowReference;
                    updateWorker.ShowZip = worker.ShowZip;

                    // From here on a field is copied only when the DTO holds something: a nullable
                    // value needs HasValue, and a string must be neither null nor empty. For
                    // example, with City = "" and HireDate = null but Zip = "12345", only Zip is
                    // set, and City and HireDate keep the Worker's initial values.
                    if (worker.ClassID.HasValue) updateWorker.ClassID = worker.ClassID;
                    if (!String.IsNullOrEmpty(worker.Nickname)) updateWorker.Nickname = worker.Nickname;
                    if (!String.IsNullOrEmpty(worker.Address)) updateWorker.Address = worker.Address;
                    if (!String.IsNullOrEmpty(worker.City)) updateWorker.City = worker.City;
                    if (!String.IsNullOrEmpty(worker.State)) updateWorker.State = worker.State;
                    if (!String.IsNullOrEmpty(worker.Zip)) updateWorker.Zip = worker.Zip;
                    if (!String.IsNullOrEmpty(worker.Plus4)) updateWorker.Plus4 = worker.Plus4;
                    if (!String.IsNullOrEmpty(worker.Phone)) updateWorker.Phone = worker.Phone;
                    if (!String.IsNullOrEmpty(worker.PagerPhone)) updateWorker.PagerPhone = worker.PagerPhone;
                    if (!String.IsNullOrEmpty(worker.MobilePhone)) updateWorker.MobilePhone = worker.MobilePhone;
                    if (worker.SSN.HasValue) updateWorker.SSN = worker.SSN;
                    if (!String.IsNullOrEmpty(worker.State)) updateWorker.State = worker.State;
                    if (worker.PayStyle.HasValue) updateWorker.PayStyle = worker.PayStyle;

                    // A zero rate or percentage still has HasValue true, so it is copied; only
                    // null is skipped.
                    if (worker.HourlyRate.HasValue) updateWorker.HourlyRate = worker.HourlyRate;
                    if (worker.CommissionPercent.HasValue) updateWorker.CommissionPercent = worker.CommissionPercent;
                    if (worker.ReimPercent.HasValue) updateWorker.ReimPercent = worker.ReimPercent;
                    if (worker.ReimPerMile.HasValue) updateWorker.ReimPerMile = worker.ReimPerMile;
                    if (!String.IsNullOrEmpty(worker.LicenseClass)) updateWorker.LicenseClass = worker.LicenseClass;
                    if (worker.LicenseExpires.HasValue) updateWorker.LicenseExpires = worker.LicenseExpires;
                    if (!String.IsNullOrEmpty(worker.InsCompany)) updateWorker.InsCompany = worker.InsCompany;
                    if (!String.IsNullOrEmpty(worker.InsAgent)) updateWorker.InsAgent = worker.InsAgent;
                    if (!String.IsNullOrEmpty(worker.InsPhone)) updateWorker.InsPhone = worker.InsPhone;
                    if (worker.InsExpires.HasValue) updateWorker.InsExpires = worker.InsExpires;
                    if (!String.IsNullOrEmpty(worker.VehMake)) updateWorker.VehMake = worker.VehMake;
                    if (!String.IsNullOrEmpty(worker.VIN)) updateWorker.VIN = worker.VIN;
                    if (worker.Birthdate.HasValue) updateWorker.Birthdate = worker.Birthdate;
                    if (worker.DMVDate.HasValue) updateWorker.DMVDate = worker.DMVDate;
                    if (worker.HireDate.HasValue) updateWorker.HireDate = worker.HireDate;
                    // Audit fields such as CreatedBy and CreatedWhen are taken only from the DTO;
                    // nothing here fills them in, so they stay unset unless the caller supplies
                    // them.
                    if (!String.IsNullOrEmpty(worker.CreatedBy)) updateWorker.CreatedBy = worker.CreatedBy;
                    if (worker.CreatedWhen.HasValue) updateWorker.CreatedWhen = worker.CreatedWhen;
                    if (!String.IsNullOrEmpty(worker.UpdatedBy)) updateWorker.UpdatedBy = worker.UpdatedBy;
                    if (worker.UpdatedWhen.HasValue) updateWorker.UpdatedWhen = worker.UpdatedWhen;
                    if (!String.IsNullOrEmpty(worker.TaxID)) updateWorker.TaxID = worker.TaxID;
                    if (worker.TerminationDate.HasValue) updateWorker.TerminationDate = worker.TerminationDate;
                    if (!String.IsNullOrEmpty(worker.TerminationReason)) updateWorker.TerminationReason = worker.TerminationReason;
                    if (!String.IsNullOrEmpty(worker.InsPolicy)) updateWorker.InsPolicy = worker.InsPolicy;
                    if (!String.IsNullOrEmpty(worker.LicenseState)) updateWorker.LicenseState = worker.LicenseState;
                    if (!String.IsNullOrEmpty(worker.UserData1)) updateWorker.UserData1 = worker.UserData1;
                    if (!String.IsNullOrEmpty(worker.UserData2)) updateWorker.UserData2 = worker.UserData2;
                    if (!String.IsNullOrEmpty(worker.UserData3)) updateWorker.UserData3 = worker.UserData3;
                    if (!String.IsNullOrEmpty(worker.UserData4)) updateWorker.UserData4 = worker.UserData4;
                    if (!String.IsNullOrEmpty(worker.UserData5)) updateWorker.UserData5 = worker.UserData5;
                    if (!String.IsNullOrEmpty(worker.UserData6)) updateWorker.UserData6 = worker.UserData6;
                    if (!String.IsNullOrEmpty(worker.UserData7)) updateWorker.UserData7 = worker.UserData7;
                    if (!String.IsNullOrEmpty(worker.UserData8)) updateWorker.UserData8 = worker.UserData8;
                    // PayChart, ItemPayChart and SurchargePayChart are each tested on their own,
                    // so supplying one has no effect on the others.
                    if (worker.PayChart.HasValue) updateWorker.PayChart = worker.PayChart;
                    if (worker.EligibleForRehire.HasValue) updateWorker.EligibleForRehire = worker.EligibleForRehire;
                    if (worker.FirstDayWorked.HasValue) updateWorker.FirstDayWorked = worker.FirstDayWorked;
                    if (worker.LastDayWorked.HasValue) updateWorker.LastDayWorked = worker.LastDayWorked;
                    if (worker.LastReview.HasValue) updateWorker.LastReview = worker.LastReview;
                    if (worker.NextReview.HasValue) updateWorker.NextReview = worker.NextReview;
                    if (worker.empGender.HasValue) updateWorker.empGender = worker.empGender;
                    if (!String.IsNullOrEmpty(worker.empNationalOrigin)) updateWorker.empNationalOrigin = worker.empNationalOrigin;
                    if (!String.IsNullOrEmpty(worker.Branch)) updateWorker.Branch = worker.Branch;
                    if (!String.IsNullOrEmpty(worker.Department)) updateWorker.Department = worker.Department;
                    if (!String.IsNullOrEmpty(worker.JobTitle)) updateWorker.JobTitle = worker.JobTitle;
                    if (!String.IsNullOrEmpty(worker.ImmigrationCard)) updateWorker.ImmigrationCard = worker.ImmigrationCard;
                    if (worker.ImmigrationCardExpires.HasValue) updateWorker.ImmigrationCardExpires = worker.ImmigrationCardExpires;
                    if (!String.IsNullOrEmpty(worker.IdentificationBadge)) updateWorker.IdentificationBadge = worker.IdentificationBadge;
                    if (worker.DOTPhysicalExpires.HasValue) updateWorker.DOTPhysicalExpires = worker.DOTPhysicalExpires;
                    if (worker.CommissionPercentRoute.HasValue) updateWorker.CommissionPercentRoute = worker.CommissionPercentRoute;
                    if (!String.IsNullOrEmpty(worker.MobilePhone2)) updateWorker.MobilePhone2 = worker.MobilePhone2;
                    if (!String.IsNullOrEmpty(worker.PagerPhone2)) updateWorker.PagerPhone2 = worker.PagerPhone2;
                    if (!String.IsNullOrEmpty(worker.BusinessPhone)) updateWorker.BusinessPhone = worker.BusinessPhone;
                    if (!String.IsNullOrEmpty(worker.FaxPhone)) updateWorker.FaxPhone = worker.FaxPhone;
                    if (!String.IsNullOrEmpty(worker.Email1)) updateWorker.Email1 = worker.Email1;
                    if (!String.IsNullOrEmpty(worker.Email2)) updateWorker.Email2 = worker.Email2;
                    // Photo is first checked for null and then by its ToString text. It is copied
                    // only when both checks pass, and a null Photo is never dereferenced.
                    if (worker.Photo != null && !String.IsNullOrEmpty(worker.Photo.ToString())) updateWorker.Photo = worker.Photo;
                    if (worker.ItemPayChart.HasValue) updateWorker.ItemPayChart = worker.ItemPayChart;
                    if (worker.SurchargePayChart.HasValue) updateWorker.SurchargePayChart = worker.SurchargePayChart;
                    if (worker.AgentID.HasValue) updateWorker.AgentID = worker.AgentID;
                    if (!String.IsNullOrEmpty(worker.Password)) updateWorker.Password = worker.Password;
                    // Approved and the Show flags that follow are copied only when they have a
                    // value, so a flag left out of the DTO keeps the new Worker's initial value.
                    if (worker.Approved.HasValue) updateWorker.Approved = worker.Approved;
                    if (worker.ShowPrice.HasValue) updateWorker.ShowPrice = worker.ShowPrice;
                    if (worker.ShowDriverSplit.HasValue) updateWorker.ShowDriverSplit = worker.ShowDriverSplit;
                    if (worker.ShowPercentOrder.HasValue) updateWorker.ShowPercentOrder = worker.ShowPercentOrder;
                    if (!String.IsNullOrEmpty(worker.Address)) updateWorker.Address = worker.Address;
                    if (worker.ShowNames.HasValue) updateWorker.ShowNames = worker.ShowNames;
                    if (worker.ShowBaseAmount.HasValue) updateWorker.ShowBaseAmount = worker.ShowBaseAmount;
                    // Lat and Lon are checked separately, so one can be set without the other.
                    if (worker.Lat.HasValue) updateWorker.Lat = worker.Lat;
                    if (worker.Lon.HasValue) updateWorker.Lon = worker.Lon;
                    if (!String.IsNullOrEmpty(worker.Notes)) updateWorker.Notes = worker.Notes;

                    // InsertOnSubmit only queues the new entity in the context; nothing reaches
                    // the database until SubmitChanges runs.
                    context.Workers.InsertOnSubmit(updateWorker);
                    // Writes the queued insert. Any failure here leaves the method through one of
                    // the catch blocks below.
                    context.SubmitChanges();
                    return true;
                }
                catch (ChangeConflictException ex)
                {
                    // A ChangeConflictException is wrapped in a plain Exception with a fixed
                    // message, and the original is kept as InnerException. Callers that catch
                    // ChangeConflictException directly will not see it at the top level.
                    throw new Exception("Conflict occurred.", ex);
                }
                catch
                {
                    // Every other exception is rethrown unchanged with its stack trace; unlike
                    // GetWorkerExists, this method logs nothing.
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the stored Worker with the DTO's WorkerID, applies the DTO's values by the same
        /// rules as CreateWorker, and submits. Conditional fields are skipped when empty, so a
        /// caller cannot clear them to null or empty through this method; they keep their stored
        /// values. Returns true on success and otherwise throws.
        /// </summary>
        public static bool UpdateWorker(WorkerDTO worker)
        {
            // The entity is loaded and changed in this one context, so its change tracking sees
            // the edits made below.
            using (var context = new SyradexDataDataContext(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
            {
                // Single throws InvalidOperationException when no worker or more than one worker
                // matches. This call sits outside the try, so that exception reaches the caller
                // directly and is not wrapped.
                var updateWorker = context.Workers.Single(w => w.WorkerID == worker.WorkerID);

                try
                {
                    // This is the same value that selected the row, so the key does not change.
                    // The fields from here down to ShowZip overwrite the stored values even when
                    // the DTO holds null or default values.
                    updateWorker.WorkerID = worker.WorkerID;
                    updateWorker.FirstName = worker.FirstName;
                    updateWorker.LastName = worker.LastName;
                    updateWorker.LicenseNumber = worker.LicenseNumber;
                    updateWorker.Dba = worker.Dba;
                    updateWorker.BusinessUnitID = worker.BusinessUnitID;
                    updateWorker.NonUsAddress = worker.NonUsAddress;
                    updateWorker.ShowTotals = worker.ShowTotals;
                    updateWorker.HideItems = worker.HideItems;
                    updateWorker.ShowPieces = worker.ShowPieces;
                    updateWorker.ShowWeight = worker.ShowWeight;
                    updateWorker.ShowOrderType = worker.ShowOrderType;
                    updateWorker.ShowGroup = worker.ShowGroup;
                    updateWorker.ShowReference = worker.ShowReference;
                    updateWorker.ShowZip = worker.ShowZip;

                    // Each field below replaces the stored value only when the DTO has one. For
                    // example, if the stored City is "Springfield" and the DTO sends City = null,
                    // the row keeps "Springfield"; sending "Salem" replaces it.
                    if (worker.ClassID.HasValue) updateWorker.ClassID = worker.ClassID;
                    if (!String.IsNullOrEmpty(worker.Nickname)) updateWorker.Nickname = worker.Nickname;
                    if (!String.IsNullOrEmpty(worker.Address)) updateWorker.Address = worker.Address;
                    if (!String.IsNullOrEmpty(worker.City)) updateWorker.City = worker.City;
                    if (!String.IsNullOrEmpty(worker.State)) updateWorker.State = worker.State;
                    if (!String.IsNullOrEmpty(worker.Zip)) updateWorker.Zip = worker.Zip;
                    if (!String.IsNullOrEmpty(worker.Plus4)) updateWorker.Plus4 = worker.Plus4;
                    if (!String.IsNullOrEmpty(worker.Phone)) updateWorker.Phone = worker.Phone;
                    if (!String.IsNullOrEmpty(worker.PagerPhone)) updateWorker.PagerPhone = worker.PagerPhone;
                    if (!String.IsNullOrEmpty(worker.MobilePhone)) updateWorker.MobilePhone = worker.MobilePhone;
                    if (worker.SSN.HasValue) updateWorker.SSN = worker.SSN;
                    if (!String.IsNullOrEmpty(worker.State)) updateWorker.State = worker.State;
                    if (worker.PayStyle.HasValue) updateWorker.PayStyle = worker.PayStyle;

                    // A zero rate or percentage counts as supplied and overwrites the stored
                    // value; only null leaves the stored value in place.
                    if (worker.HourlyRate.HasValue) updateWorker.HourlyRate = worker.HourlyRate;
                    if (worker.CommissionPercent.HasValue) updateWorker.CommissionPercent = worker.CommissionPercent;
                    if (worker.ReimPercent.HasValue) updateWorker.ReimPercent = worker.ReimPercent;
                    if (worker.ReimPerMile.HasValue) updateWorker.ReimPerMile = worker.ReimPerMile;
                    if (!String.IsNullOrEmpty(worker.LicenseClass)) updateWorker.LicenseClass = worker.LicenseClass;
                    if (worker.LicenseExpires.HasValue) updateWorker.LicenseExpires = worker.LicenseExpires;
                    if (!String.IsNullOrEmpty(worker.InsCompany)) updateWorker.InsCompany = worker.InsCompany;
                    if (!String.IsNullOrEmpty(worker.InsAgent)) updateWorker.InsAgent = worker.InsAgent;
                    if (!String.IsNullOrEmpty(worker.InsPhone)) updateWorker.InsPhone = worker.InsPhone;
                    if (worker.InsExpires.HasValue) updateWorker.InsExpires = worker.InsExpires;
                    if (!String.IsNullOrEmpty(worker.VehMake)) updateWorker.VehMake = worker.VehMake;
                    if (!String.IsNullOrEmpty(worker.VIN)) updateWorker.VIN = worker.VIN;
                    if (worker.Birthdate.HasValue) updateWorker.Birthdate = worker.Birthdate;
                    if (worker.DMVDate.HasValue) updateWorker.DMVDate = worker.DMVDate;
                    if (worker.HireDate.HasValue) updateWorker.HireDate = worker.HireDate;
                    // The same rule applies to CreatedBy and CreatedWhen, so a DTO that carries
                    // them changes the stored creation details.
                    if (!String.IsNullOrEmpty(worker.CreatedBy)) updateWorker.CreatedBy = worker.CreatedBy;
                    if (worker.CreatedWhen.HasValue) updateWorker.CreatedWhen = worker.CreatedWhen;
                    if (!String.IsNullOrEmpty(worker.UpdatedBy)) updateWorker.UpdatedBy = worker.UpdatedBy;
                    if (worker.UpdatedWhen.HasValue) updateWorker.UpdatedWhen = worker.UpdatedWhen;
                    if (!String.IsNullOrEmpty(worker.TaxID)) updateWorker.TaxID = worker.TaxID;
                    // TerminationDate and TerminationReason are handled independently, so
                    // supplying one leaves the other as stored.
                    if (worker.TerminationDate.HasValue) updateWorker.TerminationDate = worker.TerminationDate;
                    if (!String.IsNullOrEmpty(worker.TerminationReason)) updateWorker.TerminationReason = worker.TerminationReason;
                    if (!String.IsNullOrEmpty(worker.InsPolicy)) updateWorker.InsPolicy = worker.InsPolicy;
                    if (!String.IsNullOrEmpty(worker.LicenseState)) updateWorker.LicenseState = worker.LicenseState;
                    if (!String.IsNullOrEmpty(worker.UserData1)) updateWorker.UserData1 = worker.UserData1;
                    if (!String.IsNullOrEmpty(worker.UserData2)) updateWorker.UserData2 = worker.UserData2;
                    if (!String.IsNullOrEmpty(worker.UserData3)) updateWorker.UserData3 = worker.UserData3;
                    if (!String.IsNullOrEmpty(worker.UserData4)) updateWorker.UserData4 = worker.UserData4;
                    if (!String.IsNullOrEmpty(worker.UserData5)) updateWorker.UserData5 = worker.UserData5;
                    if (!String.IsNullOrEmpty(worker.UserData6)) updateWorker.UserData6 = worker.UserData6;
                    if (!String.IsNullOrEmpty(worker.UserData7)) updateWorker.UserData7 = worker.UserData7;
                    if (!String.IsNullOrEmpty(worker.UserData8)) updateWorker.UserData8 = worker.UserData8;
                    if (worker.PayChart.HasValue) updateWorker.PayChart = worker.PayChart;
                    if (worker.EligibleForRehire.HasValue) updateWorker.EligibleForRehire = worker.EligibleForRehire;
                    if (worker.FirstDayWorked.HasValue) updateWorker.FirstDayWorked = worker.FirstDayWorked;
                    if (worker.LastDayWorked.HasValue) updateWorker.LastDayWorked = worker.LastDayWorked;
                    if (worker.LastReview.HasValue) updateWorker.LastReview = worker.LastReview;
                    if (worker.NextReview.HasValue) updateWorker.NextReview = worker.NextReview;
                    if (worker.empGender.HasValue) updateWorker.empGender = worker.empGender;
                    if (!String.IsNullOrEmpty(worker.empNationalOrigin)) updateWorker.empNationalOrigin = worker.empNationalOrigin;
                    if (!String.IsNullOrEmpty(worker.Branch)) updateWorker.Branch = worker.Branch;
                    if (!String.IsNullOrEmpty(worker.Department)) updateWorker.Department = worker.Department;
                    if (!String.IsNullOrEmpty(worker.JobTitle)) updateWorker.JobTitle = worker.JobTitle;
                    if (!String.IsNullOrEmpty(worker.ImmigrationCard)) updateWorker.ImmigrationCard = worker.ImmigrationCard;
                    if (worker.ImmigrationCardExpires.HasValue) updateWorker.ImmigrationCardExpires = worker.ImmigrationCardExpires;
                    if (!String.IsNullOrEmpty(worker.IdentificationBadge)) updateWorker.IdentificationBadge = worker.IdentificationBadge;
                    if (worker.DOTPhysicalExpires.HasValue) updateWorker.DOTPhysicalExpires = worker.DOTPhysicalExpires;
                    if (worker.CommissionPercentRoute.HasValue) updateWorker.CommissionPercentRoute = worker.CommissionPercentRoute;
                    if (!String.IsNullOrEmpty(worker.MobilePhone2)) updateWorker.MobilePhone2 = worker.MobilePhone2;
                    if (!String.IsNullOrEmpty(worker.PagerPhone2)) updateWorker.PagerPhone2 = worker.PagerPhone2;
                    if (!String.IsNullOrEmpty(worker.BusinessPhone)) updateWorker.BusinessPhone = worker.BusinessPhone;
                    if (!String.IsNullOrEmpty(worker.FaxPhone)) updateWorker.FaxPhone = worker.FaxPhone;
                    if (!String.IsNullOrEmpty(worker.Email1)) updateWorker.Email1 = worker.Email1;
                    if (!String.IsNullOrEmpty(worker.Email2)) updateWorker.Email2 = worker.Email2;
                    // Uses the same two-step Photo check as CreateWorker; a null Photo leaves the
                    // stored photo in place.
                    if (worker.Photo != null && !String.IsNullOrEmpty(worker.Photo.ToString())) updateWorker.Photo = worker.Photo;
                    if (worker.ItemPayChart.HasValue) updateWorker.ItemPayChart = worker.ItemPayChart;
                    if (worker.SurchargePayChart.HasValue) updateWorker.SurchargePayChart = worker.SurchargePayChart;
                    if (worker.AgentID.HasValue) updateWorker.AgentID = worker.AgentID;
                    if (!String.IsNullOrEmpty(worker.Password)) updateWorker.Password = worker.Password;
                    // An omitted Approved or Show flag keeps its stored value; only a supplied
                    // value changes it.
                    if (worker.Approved.HasValue) updateWorker.Approved = worker.Approved;
                    if (worker.ShowPrice.HasValue) updateWorker.ShowPrice = worker.ShowPrice;
                    if (worker.ShowDriverSplit.HasValue) updateWorker.ShowDriverSplit = worker.ShowDriverSplit;
                    if (worker.ShowPercentOrder.HasValue) updateWorker.ShowPercentOrder = worker.ShowPercentOrder;
                    if (!String.IsNullOrEmpty(worker.Address)) updateWorker.Address = worker.Address;
                    if (worker.ShowNames.HasValue) updateWorker.ShowNames = worker.ShowNames;
                    if (worker.ShowBaseAmount.HasValue) updateWorker.ShowBaseAmount = worker.ShowBaseAmount;
                    if (worker.Lat.HasValue) updateWorker.Lat = worker.Lat;
                    if (worker.Lon.HasValue) updateWorker.Lon = worker.Lon;
                    if (!String.IsNullOrEmpty(worker.Notes)) updateWorker.Notes = worker.Notes;

                    // SubmitChanges sends an update built from what changed since the row was
                    // loaded; if nothing changed, nothing is written. A failed concurrency check
                    // surfaces as a ChangeConflictException.
                    context.SubmitChanges();
                    // Reached only after a successful submit.
                    return true;
                }
                catch (ChangeConflictException ex)
                {
                    // Wrapped in the same way as in CreateWorker, with the conflict details kept
                    // in InnerException.
                    throw new Exception("Conflict occurred.", ex);
                }
                catch
                {
                    // Other exceptions, including database errors from SubmitChanges, pass through
                    // unchanged and are not logged.
                    throw;
                }
            }
        }
    }
}
