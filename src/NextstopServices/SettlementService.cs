/*
 * Reads driver settlement data through stored procedures on an IdbUtility and maps the returned
 * DataSets into overview lists and detail rollups, hiding fields according to a WorkerProfile.
 * Each public method first checks the user and the user's access to the driver, then builds SQL
 * parameters and fetches a DataSet. The detail methods check the table count before handing the
 * tables to private mappers. Those mappers build SettlementDetail objects, attach drivers and
 * matching items, group gross amounts by due date into DateTotals, and pass them with the
 * deduction rows to CalculateSettlementNet, which subtracts deductions from the rounded gross.
 */
using log4net;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class SettlementService : ISettlementService
    {
        #region log
        /// <summary>
        /// One static logger is shared by every instance; both detail methods write to it when a
        /// DataSet comes back with an unexpected number of tables.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(SettlementService));

        private static ILog log
        {
            get { return _log; }
        }
        #endregion

        #region private const string
        /// <summary>
        /// GetSettlementSummary reads only the first table of this procedure. GetSettlementDetails
        /// expects four tables from the static commissions procedure, and
        /// GetEstimatedSettlementDetails expects three from the estimate procedure.
        /// </summary>
        private const string SP_DRIVER_SETTLEMENTS        = "spWS_ListDriverSettlements";
        private const string SP_GET_SETTLEMENT_DETAILS    = "spWS_RptDriverCommissionsStatic";
        private const string SP_GET_EST_SETTLEMENT_DETAILS = "spWS_RptDriverCommissions";

        /// <summary>
        /// Public so callers can compare against the message of the DataValidationException thrown
        /// when a batch or driver id is zero.
        /// </summary>
        public const string MISSING_BATCH_ID_ERR    = "Batch ID is required";
        public const string MISSING_DRIVER_ID_ERR   = "Driver ID is required";

        /// <summary>
        /// Two-digit month, day and year, appended to the descriptions of deductions that apply to
        /// a single day.
        /// </summary>
        private const string DATE_DAY_FMT = "MM/dd/yy";
        /// <summary>
        /// Full month name and four-digit year, appended to the description of a
        /// first-settlement-of-the-month deduction.
        /// </summary>
        private const string DATE_MONTH_FMT = "MMMM yyyy";
        #endregion

        /// <summary>
        /// Set once by a constructor; every stored procedure call in this class goes through it.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// A typed list of deduction rows, filled by the mappers and consumed only by
        /// CalculateSettlementNet.
        /// </summary>
        private class SettlementDeductions : List<SettlementDeduction>
        {
            public SettlementDeductions() { }
            public SettlementDeductions(IEnumerable<SettlementDeduction> settlementDeductions)
                : base(settlementDeductions)
            { }
        }

        /// <summary>
        /// One row of the deduction table. amount is a flat sum, or a percentage when isPercent is
        /// set. minimum and maximum clamp only percentage results. deductionDate is matched against
        /// the rollup's DateTotals for schedules that apply per day.
        /// </summary>
        private class SettlementDeduction
        {
            public SettlementDeduction() { }
            public int id { get; set; }
            public int? workerOrAgentId { get; set; }
            public int? deductionId { get; set; }
            public decimal amount { get; set; }
            public bool isPercent { get; set; }
            public decimal minimum { get; set; }
            public decimal maximum { get; set; }
            public DateTime? startDate { get; set; }
            public DateTime? endDate { get; set; }
            public bool isAgent { get; set; }
            public SettlementDeductionEnums.SCHEDULE scheduleId { get; set; }
            public string description { get; set; }
            public DateTime deductionDate { get; set; }
        }

        #region Interface Inherited Methods

        /// <summary>
        /// Builds a dbUtility from the configured connection string; the second constructor accepts
        /// any IdbUtility instead.
        /// </summary>
        public SettlementService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { }
        public SettlementService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// get overview of driver's settlements
        /// </summary>
        /// <param name="driverId">desired driver</param>
        /// <param name="user">current use, for validation purposes</param>
        /// <returns>list of overviews</returns>
        public SettlementOverviews GetSettlementSummary(int driverId, User user)
        {
            // Both checks run before any database call, so a null user or a user without read
            // access never reaches the stored procedure.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadDriver(driverId, user);

            List<Parameter> parms = new List<Parameter>()
                                    {
                                        new Parameter("@DriverID", SqlDbType.Int, driverId)
                                    };

            SettlementOverviews overviews = new SettlementOverviews();

            DataTable tbl;

            // Only Tables[0] is read, and the using block disposes it. Each row becomes one
            // overview, in the order the procedure returns them.
            using (tbl = db.FetchSP(SP_DRIVER_SETTLEMENTS, parms).Tables[0])
            {
                foreach (DataRow row in tbl.Rows)
                    overviews.Add(GetSettlementOverviewsDbRow(row));
            }

            return overviews;
        }        

        /// <summary>
        /// get estimated settlement details
        /// </summary>
        /// <param name="driverId">desired driver to get estimated settlement for</param>
        /// <param name="beginDate">estimated settlement time frame begin</param>
        /// <param name="endDate">estimated settlement time frame end</param>
        /// <param name="profile">permissions to restrict data to</param>
        /// <param name="endDateType">whether to include items due today</param>
        /// <param name="user">current user for validation</param>
        /// <returns>rollup of estimated settlement details</returns>
        public SettlementDetailRollup GetEstimatedSettlementDetails(int driverId, DateTime beginDate, DateTime endDate, WorkerProfile profile, SettlementEnums.SETTLEMENT_DATE_BASIS endDateType, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadDriver(driverId, user);

            // Stays null if the DataSet is missing or has the wrong table count, so callers of
            // this method can receive null rather than an empty rollup.
            SettlementDetailRollup rollup = null;

            if (driverId == 0)
                throw new DataValidationException(MISSING_DRIVER_ID_ERR);

            // The enum value for the date basis is sent as an Int parameter alongside the date
            // range and driver id.
            List<Parameter> parms = new List<Parameter>()
                                    {
                                        new Parameter("@BeginDate", SqlDbType.DateTime, beginDate),
                                        new Parameter("@EndDate",   SqlDbType.DateTime, endDate),
                                        new Parameter("@Driver",    SqlDbType.Int,      driverId),
                                        new Parameter("@EndDateType", SqlDbType.Int, endDateType)
                                    };

            using (DataSet set = db.FetchSP(SP_GET_EST_SETTLEMENT_DETAILS, parms))
            {
                if (set != null && set.Tables != null)
                {
                    // A wrong table count is logged as a warning with the inputs, and null is
                    // returned instead of throwing.
                    if (set.Tables.Count != 3)
                        _log.Warn($@"Incorrect number of tables.  Expected 3; returned {set.Tables.Count}. 
                                    Parameters: driverId - {driverId}, beginDate {beginDate}, endDate {endDate}");
                    else
                        rollup = GetEstimatedSettlementDetailRollupFromDs(set, profile);
                }
            }

            return rollup;
        }

        /// <summary>
        /// get driver's settlement details
        /// </summary>
        /// <param name="batchId">desired batch to get data for</param>
        /// <param name="driverId">desired driver to get data for</param>
        /// <param name="workerProfile">permissions for users to restrict data to</param>
        /// <param name="user">current user for validation</param>
        /// <returns>rollup of settlement details</returns>
        public SettlementDetailRollup GetSettlementDetails(int batchId, int driverId, WorkerProfile workerProfile, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadDriver(driverId, user);

            // Zero counts as a missing id for both the batch and the driver; either one throws
            // before the database is queried.
            if (batchId == 0)
                throw new DataValidationException(MISSING_BATCH_ID_ERR);

            if (driverId == 0)
                throw new DataValidationException(MISSING_DRIVER_ID_ERR);

            // A null profile becomes the show-all profile, so the mappers below can read profile
            // flags without null checks.
            if (workerProfile == null)
                workerProfile = WorkerProfile.GetWorkerProfileShowAll();

            // Unlike the estimate path, this returns an empty rollup, not null, when the DataSet
            // is unusable.
            SettlementDetailRollup rollup = new SettlementDetailRollup();

            List<Parameter> parms = new List<Parameter>()
                                    {
                                        new Parameter("@BatchID", SqlDbType.Int, batchId),
                                        new Parameter("@DriverID", SqlDbType.Int, driverId),
                                    };

            using (DataSet set = db.FetchSP(SP_GET_SETTLEMENT_DETAILS, parms))
            {
                if (set != null && set.Tables != null)
                {
                    // Expects driver, result, item and deduction tables in that order; any other
                    // count is logged at Info level and the empty rollup is returned.
                    if (set.Tables.Count != 4)
                        _log.Info($"Incorrect number of tables.  Expected 4; returned {set.Tables.Count}");
                    else
                        rollup = GetSettlementDetailRollupFromDs(set, workerProfile);
                }
            }

            return rollup;
        }
        #endregion

        /// <summary>
        /// Each DBNull column becomes null. The direct casts require the columns to come back as
        /// int and DateTime; any other type throws InvalidCastException.
        /// </summary>
        private SettlementOverview GetSettlementOverviewsDbRow(DataRow row)
        {
            var overview = new SettlementOverview
            {
                batchId = row[ColumnNames.BatchID] is DBNull ? (int?)null : (int)row[ColumnNames.BatchID],
                beginDate = row[ColumnNames.BeginDate] is DBNull ? (DateTime?)null : (DateTime)row[ColumnNames.BeginDate],
                endDate = row[ColumnNames.EndDate] is DBNull ? (DateTime?)null : (DateTime)row[ColumnNames.EndDate],
                settlementNumber = row[ColumnNames.SettlementNumber] is DBNull ? (int?)null : (int)row[ColumnNames.SettlementNumber]
            };

            return overview;
        }

        /// <summary>
        /// Table positions are fixed: 0 drivers, 1 results, 2 items, 3 deductions. Each result row
        /// becomes one detail, and all deduction rows are loaded before the totals are built.
        /// </summary>
        private SettlementDetailRollup GetSettlementDetailRollupFromDs(DataSet set, WorkerProfile profile)
        {
            DataTable driverTbl = set.Tables[0];
            DataTable resultTbl = set.Tables[1];
            DataTable itemTbl   = set.Tables[2];
            DataTable deductionTbl = set.Tables[3];
            SettlementDetails details = new SettlementDetails();
            SettlementDeductions deductions = new SettlementDeductions();

            if (resultTbl?.Rows != null)
            {
                foreach (DataRow row in resultTbl.Rows)
                {
                    // The full driver and item tables are passed in so the mapper can attach
                    // drivers and pick out the items belonging to this row.
                    var detail = GetSettlementDetailFromDbRow(row, driverTbl, itemTbl, profile);
                    details.Add(detail);
                }
            }

            if (deductionTbl?.Rows != null)
            {
                foreach (DataRow dbRow in deductionTbl.Rows)
                {
                    var deduction = GetSettelmentDeductionFromDbRow(dbRow);
                    deductions.Add(deduction);
                }
            }

            // Details are grouped by due date, with a null date falling into the DateTime default
            // bucket, and their gross values are summed with null counted as zero. Example: gross
            // 40.00 and 25.50 due on the same day, plus 10.00 with no date, give two totals, 65.50
            // and 10.00.
            var dateTotals = new DateTotals(details
                                                .GroupBy(detail => detail.dueTimeTo.GetValueOrDefault())
                                                .Select(grp =>
                                                {
                                                    var dueTimeTo = grp.FirstOrDefault()?.dueTimeTo;
                                                    return new DateTotal(dueTimeTo.GetValueOrDefault(), grp.Sum(row => row.settlementGross.GetValueOrDefault()));
                                                })
                                                );
            
            SettlementDetailRollup rollup = new SettlementDetailRollup();
            rollup.dateTotals = dateTotals;
            rollup.settlementDetails = details;
            // The gross is the sum of the date totals, rounded to cents away from zero; for
            // example, totals of 10.125 and 5.000 give 15.13.
            rollup.settlementGross = Math.Round(dateTotals.Sum(t => t.total), 2, MidpointRounding.AwayFromZero);
            // Must run after dateTotals and settlementGross are set, because
            // CalculateSettlementNet reads both and appends deduction lines to this rollup.
            rollup.settlementNet = CalculateSettlementNet(deductions, rollup);

            return rollup;
        }


        /// <summary>
        /// The estimate DataSet has no separate result table. Table 0 holds one row per detail,
        /// which also carries the driver; table 1 holds items and table 2 holds deductions.
        /// </summary>
        private SettlementDetailRollup GetEstimatedSettlementDetailRollupFromDs(DataSet dataSet, WorkerProfile profile)
        {
            // Created up front, so this method returns an empty rollup rather than null when the
            // tables are missing.
            var rollup = new SettlementDetailRollup();
            DataTable driverTbl = dataSet.Tables[0];
            DataTable itemTbl = dataSet.Tables[1];
            DataTable deductionTbl = dataSet.Tables[2];
            SettlementDeductions deductions = new SettlementDeductions();

            // Deductions are loaded first because the net for each detail in the loop below
            // already needs them.
            if (deductionTbl?.Rows != null && deductionTbl.Rows != null)
            {
                foreach (DataRow dbRow in deductionTbl.Rows)
                {
                    var deduction = GetSettelmentDeductionFromDbRow(dbRow);
                    deductions.Add(deduction);
                }
            }

            if (driverTbl?.Rows != null && itemTbl?.Rows != null)
            {
                foreach (DataRow row in driverTbl.Rows)
                {
                    var detail = GetEstimatedSettlementDetailFromDbRow(row, itemTbl, profile);

                    // Each detail's own net is computed against a temporary rollup holding only
                    // that detail's gross and a single DateTotal for its due date. Day-based
                    // deductions therefore apply only when their date matches this detail. The
                    // deduction lines collected on the temporary rollup are not kept.
                    detail.settlementNet = CalculateSettlementNet(deductions, new SettlementDetailRollup { settlementGross = detail.settlementGross,
                        dateTotals = new DateTotals(new DateTotal(detail.dueTimeTo.GetValueOrDefault(), detail.settlementGross.GetValueOrDefault())) });

                    rollup.settlementDetails.Add(detail);
                }

                // The combined totals, gross and net are built only when the item table has rows.
                // Otherwise the details are returned with the rollup's other values as
                // constructed.
                if (itemTbl.Rows.Count > 0)
                {
                    // Uses the same per-date grouping as the final settlement path, with a null
                    // due date falling into the default date.
                    rollup.dateTotals = new DateTotals(rollup.settlementDetails
                                                            .GroupBy(detail => detail.dueTimeTo.GetValueOrDefault())
                                                            .Select(grp =>
                                                            {
                                                                var dueTimeTo = grp.FirstOrDefault()?.dueTimeTo;
                                                                return new DateTotal(dueTimeTo.GetValueOrDefault(), grp.Sum(row => row.settlementGross.GetValueOrDefault()));
                                                            })
                                                           );

                    rollup.settlementGross = Math.Round(rollup.dateTotals.Sum(t => t.total), 2, MidpointRounding.AwayFromZero);
                    // Computed after the gross and the date totals, so the rollup-level deduction
                    // lines reflect the whole time frame.
                    rollup.settlementNet = CalculateSettlementNet(deductions, rollup);
                }
            }

            return rollup;
        }


        /// <summary>
        /// The net starts as the gross, or zero when the gross is null. If the gross is null or
        /// there are no deductions, it is returned unchanged and no deduction lines are added.
        /// Otherwise each deduction adds a negative Deduction line to rollup.deductions, and the
        /// sum of the amounts is subtracted from the gross.
        /// </summary>
        private decimal CalculateSettlementNet(SettlementDeductions deductions, SettlementDetailRollup rollup)
        {
            decimal settlementNet = rollup.settlementGross.GetValueOrDefault();

            if (rollup.settlementGross != null && !deductions.IsNullOrEmpty())
            {
                decimal deductAmount = 0.00m;

                foreach (var deduction in deductions)
                {
                    // Amounts are rounded to cents before use; for example, 2.505 becomes 2.51.
                    decimal amt = Math.Round(deduction.amount, 2, MidpointRounding.AwayFromZero);

                    if (deduction.isPercent)
                    {
                        // Percentage deductions on a per-day schedule apply only when a DateTotal
                        // exists for the deduction's date. With no matching day, nothing is
                        // charged, not even the minimum.
                        if (deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.EVERY_DAY_WITHIN_SETTLEMENT ||
                            deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.EVERY_WEEKDAY_WITHIN_SETTLEMENT ||
                            deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.ONLY_WORKED_DAYS_WITHIN_SETTLEMENT)
                        {
                            if (rollup.dateTotals.Exists(x => x.dueTimeTo.Date == deduction.deductionDate.Date))
                            {
                                // The percentage is taken of that single day's total; for example,
                                // 10 percent of a day totalling 250.00 is 25.00.
                                decimal deductAmt = amt * rollup.dateTotals.Find(x => x.dueTimeTo.Date == deduction.deductionDate.Date).total / 100;

                                // The maximum is applied before the minimum, so the minimum wins
                                // if it is larger. A maximum read as zero from a null column caps
                                // any positive result at zero before the minimum is applied.
                                if (deductAmt > deduction.maximum)
                                    deductAmt = deduction.maximum;

                                if (deductAmt < deduction.minimum)
                                    deductAmt = deduction.minimum;

                                deductAmount += deductAmt;

                                // The day is appended so that several per-day lines for the same
                                // deduction can be told apart.
                                string deductionDescrip = deduction.description + " " + deduction.deductionDate.ToString(DATE_DAY_FMT);

                                rollup.deductions.Add(new Deduction(deductionDescrip, -deductAmt));
                            }
                        }
                        else
                        {
                            // Other percentage schedules are taken of the whole gross; for
                            // example, 5 percent of 400.00 is 20.00, which becomes 15.00 if the
                            // maximum is 15.
                            decimal deductAmt = amt * rollup.settlementGross.Value / 100;

                            if (deductAmt > deduction.maximum)
                                deductAmt = deduction.maximum;

                            if (deductAmt < deduction.minimum)
                                deductAmt = deduction.minimum;

                            deductAmount += deductAmt;

                            rollup.deductions.Add(new Deduction(deduction.description, -deductAmt));
                        }
                    }
                    else
                    {
                        // A flat worked-days deduction is charged only when the rollup has a
                        // DateTotal on the deduction's date, meaning the driver had a detail due
                        // that day.
                        if (deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.ONLY_WORKED_DAYS_WITHIN_SETTLEMENT)
                        {
                            if (rollup.dateTotals.Exists(x => x.dueTimeTo.Date == deduction.deductionDate.Date))
                            {
                                deductAmount += amt;

                                string deductionDescrip = deduction.description + " " + deduction.deductionDate.ToString(DATE_DAY_FMT);

                                rollup.deductions.Add(new Deduction(deductionDescrip, -amt));
                            }

                        }
                        else if (deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.EVERY_DAY_WITHIN_SETTLEMENT ||
                            deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.EVERY_WEEKDAY_WITHIN_SETTLEMENT ||
                            deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.ONLY_WORKED_DAYS_WITHIN_SETTLEMENT ||
                            deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.ONCE_A_WEEK_PER_SETTLEMENT)
                        {
                            // These flat scheduled deductions are charged whether or not any
                            // detail falls on their date, and each one is labelled with its day.
                            deductAmount += amt;

                            string deductionDescrip = deduction.description + " " + deduction.deductionDate.ToString(DATE_DAY_FMT);

                            rollup.deductions.Add(new Deduction(deductionDescrip, -amt));
                        }
                        else if (deduction.scheduleId == SettlementDeductionEnums.SCHEDULE.FIRST_SETTLEMENT_OF_THE_MONTH)
                        {
                            // Labelled with the month rather than the day.
                            deductAmount += amt;

                            string deductionDescrip = deduction.description + " " + deduction.deductionDate.ToString(DATE_MONTH_FMT);

                            rollup.deductions.Add(new Deduction(deductionDescrip, -amt));
                        }
                        else
                        {
                            // Any other schedule is charged as a flat amount with its plain
                            // description.
                            deductAmount += amt;
                            rollup.deductions.Add(new Deduction(deduction.description, -amt));
                        }
                    }
                }

                // The net can go below zero; for example, a gross of 500.00 with deductions of
                // 25.00 and 40.00 gives 435.00.
                settlementNet = rollup.settlementGross.Value - deductAmount;
            }

            return settlementNet;
        }

        /// <summary>
        /// Uses the show-all profile when none is given, then maps the row with isEstimate set. The
        /// detail gets only the driver named on its own row, plus the items from the item table
        /// that belong to it.
        /// </summary>
        private SettlementDetail GetEstimatedSettlementDetailFromDbRow(DataRow row, DataTable itemTbl, WorkerProfile profile)
        {
            profile = profile ?? WorkerProfile.GetWorkerProfileShowAll();

            var detail = GetSettlementDetailFromDbRow(row, profile, isEstimate: true);

            // Add driver
            detail.drivers.Add(new SimplifiedDriver
            {
                id = (int)row[ColumnNames.DriverID],
                firstName = row[ColumnNames.FirstName].ToString(),
                lastName = row[ColumnNames.LastName].ToString()
            });

            // Add settlementDetailItems
            if (itemTbl?.Rows == null)
                return detail;
            // An item belongs to the detail when its ParentID text equals the detail's displayId.
            // A route detail also requires the item's due date to equal its own, so a route with
            // no due date, or a detail with a null displayId, gets no items.
            foreach (DataRow tblRow in itemTbl.Rows)
            {
                if (!tblRow[ColumnNames.ParentID].ToString().Equals(detail.displayId)) continue;
                else if (!detail.isRoute || ((DateTime)tblRow[ColumnNames.DueTimeTo]).Date.Equals(detail.dueTimeTo))
                    detail.settlementDetailItems.Add(GetEstimatedSettlementDetailItemFromDbRow(tblRow, profile));
            }

            return detail;
        }

        /// <summary>
        /// The profile is not null-checked here; GetSettlementDetails replaces a null profile
        /// before calling. In totals-only mode there are no addresses, drivers or items.
        /// </summary>
        private SettlementDetail GetSettlementDetailFromDbRow(DataRow row, DataTable driverTbl, DataTable itemTbl, WorkerProfile profile)
        {
            // if totals only is specified, create a very simple result
            if (profile.showTotalsOnly)
            {
                // The net is read from the same gross column, so before deductions the two values
                // start out equal.
                var detail = new SettlementDetail
                {
                    // Set SettlementGross
                    settlementGross = row.GetFromDB<decimal>(ColumnNames.SettlementGross, decimal.Zero),

                    // Set SettlementNet
                    settlementNet = row.GetFromDB<decimal>(ColumnNames.SettlementGross, decimal.Zero),

                    // Set timeFrameBegin
                    timeFrameBegin = row[ColumnNames.BeginDate] is DBNull ? (DateTime?)null : ((DateTime)row[ColumnNames.BeginDate]).Date,

                    // Set timeFrameEnd
                    timeFrameEnd = row[ColumnNames.EndDate] is DBNull ? (DateTime?)null : ((DateTime)row[ColumnNames.EndDate]).Date,

                    dueTimeTo = row.GetFromDB<DateTime>(ColumnNames.DueTimeTo)
                };

                // In totals-only mode, the sales total is read only when prices are shown, and it
                // is rounded to cents away from zero.
                if (profile.showPrice)
                    detail.salesTotal = row[ColumnNames.SalesTotal] is DBNull ? (decimal?)null : Math.Round(Convert.ToDecimal(row[ColumnNames.SalesTotal]), 2, MidpointRounding.AwayFromZero);

                return detail;
            }

            // The full mapping uses the shared static mapper with isEstimate false, so the
            // settlement and batch ids are parsed from the row.
            var d = GetSettlementDetailFromDbRow(row, profile, false);

            // Every row of the driver table is added to every detail; the rows are not filtered by
            // detail.
            if (driverTbl?.Rows != null)
            {
                // Add drivers
                foreach (DataRow tblRow in driverTbl.Rows)
                {
                    d.drivers.Add(new SimplifiedDriver
                    {
                        id = (int)tblRow[ColumnNames.DriverID],
                        firstName = tblRow[ColumnNames.FirstName].ToString(),
                        lastName = tblRow[ColumnNames.LastName].ToString()
                    });
                }
            }

            // Add settlementDetailItems
            if (!profile.hideItems && itemTbl?.Rows != null)
            {
                // Items are skipped entirely when the profile hides them. Otherwise they are
                // matched by ParentID and, for routes, by due date, the same as in the estimate
                // mapping.
                foreach (DataRow tblRow in itemTbl.Rows)
                {
                    if (tblRow[ColumnNames.ParentID].ToString().Equals(d.displayId) 
                        && (!d.isRoute || ((DateTime)tblRow[ColumnNames.DueTimeTo]).Date.Equals(d.dueTimeTo)))
                        d.settlementDetailItems.Add(GetSettlementDetailItemFromDbRow(tblRow, profile));
                }
            }

            return d;
        }

        /// <summary>
        /// Shared by both paths. Fields the profile hides become null. The dates are cut to their
        /// date part, so due dates group by day and compare against item dates. RouteFlag must come
        /// back as a byte, where 1 marks a route. The ids are parsed from text into long only when
        /// this is not an estimate.
        /// </summary>
        private static SettlementDetail GetSettlementDetailFromDbRow(DataRow row, WorkerProfile profile, bool isEstimate)
        {
            var detail = new SettlementDetail
            {
                destination = GetAddressFromDbRow(row, prefix: "Dest", profile: profile),

                origin = GetAddressFromDbRow(row, prefix: "Origin", profile: profile),

                drivers = new SimplifiedDrivers(),

                settlementDetailItems = new SettlementDetailItems(),

                settlementGross = row.GetFromDB<decimal>(ColumnNames.SettlementGross),

                //set settlementNet
                settlementNet = row.GetFromDB<decimal>(ColumnNames.SettlementGross),

                isRoute = (byte)row[ColumnNames.RouteFlag] == 1,

                settlementId = !isEstimate && !(row[ColumnNames.SettlementID] is DBNull)
                                    ? (long?)long.Parse(row[ColumnNames.SettlementID].ToString())
                                    : null,

                batchId = !isEstimate && !(row[ColumnNames.BatchID] is DBNull)
                                    ? (long?)long.Parse(row[ColumnNames.BatchID].ToString())
                                    : null,

                timeFrameBegin = row[ColumnNames.BeginDate] is DBNull
                                    ? (DateTime?)null
                                    : ((DateTime)row[ColumnNames.BeginDate]).Date,

                timeFrameEnd = row[ColumnNames.EndDate] is DBNull
                                    ? (DateTime?)null
                                    : ((DateTime)row[ColumnNames.EndDate]).Date,

                dueTimeTo = row[ColumnNames.DueTimeTo] is DBNull
                                    ? (DateTime?)null
                                    : ((DateTime)row[ColumnNames.DueTimeTo]).Date,

                pieces = !(row[ColumnNames.Pieces] is DBNull) && profile.showPieces ? (int?) row[ColumnNames.Pieces] : null,

                weight = !(row[ColumnNames.Weight] is DBNull) && profile.showWeight ? (int?) row[ColumnNames.Weight] : null,

                displayId = row[ColumnNames.DisplayID] is DBNull ? null : row[ColumnNames.DisplayID].ToString(),

                customerBillingGroup = row[ColumnNames.CustomerBillingGroup] is DBNull || !profile.showGroup ? null : row[ColumnNames.CustomerBillingGroup].ToString(),

                reference1 = row[ColumnNames.Reference1] is DBNull || !profile.showReference ? null : row[ColumnNames.Reference1].ToString()
            };

            // The surcharge column is read only for estimates.
            if (isEstimate)
            {
                detail.surchargeSettlement = row.GetFromDB<decimal>(ColumnNames.SurchargeSettlement);
            }

            // NumOfStops is read only for estimates; final settlements always get 0.
            detail.numberOfStops = isEstimate ? (int)row[ColumnNames.NumOfStops] : 0;

            // The sales total is filled only when the profile shows prices.
            if (profile.showPrice)
                detail.salesTotal = row.GetFromDB<decimal>(ColumnNames.SalesTotal);

            return detail;
        }


        /// <summary>
        /// Column names are built from the prefix, for example "Dest" plus "City". City and state
        /// are always filled when present, while the name, both address lines and the zip depend on
        /// profile flags.
        /// </summary>
        private static Address GetAddressFromDbRow(DataRow row, string prefix, WorkerProfile profile)
        {
            var address = new Address
            {
                name = row[$"{prefix}Name"] is DBNull || !profile.showNames ? null : row[$"{prefix}Name"].ToString(),
                address1 = row[$"{prefix}Address"] is DBNull || !profile.showAddresses ? null : row[$"{prefix}Address"].ToString(),
                address2 = row[$"{prefix}Address2"] is DBNull || !profile.showAddresses ? null : row[$"{prefix}Address2"].ToString(),
                city = row[$"{prefix}City"] is DBNull ? null : row[$"{prefix}City"].ToString(),
                state = row[$"{prefix}State"] is DBNull ? null : row[$"{prefix}State"].ToString(),
                dbZip = row[$"{prefix}Zip"] is DBNull || !profile.showZip ? null : row[$"{prefix}Zip"].ToString().Trim(), // must trim zip because of being DB char field type
            };

            return address;
        }

        /// <summary>
        /// Values read with "as decimal?" become null, not an exception, when the column is not a
        /// decimal; driverSplit is converted instead. Commission is read from ItemPayAmount, and it
        /// and the order type split are not hidden by the profile.
        /// </summary>
        private static SettlementDetailItem GetEstimatedSettlementDetailItemFromDbRow(DataRow row, WorkerProfile profile)
        {
            var item = new SettlementDetailItem
            {
                displayId = row[ColumnNames.DisplayID] is DBNull ? null : row[ColumnNames.DisplayID].ToString(),

                description = row[ColumnNames.Description] is DBNull ? null : row[ColumnNames.Description].ToString(),

                price = !(row[ColumnNames.Price] is DBNull) && profile.showPrice ? row[ColumnNames.Price] as decimal? : null,

                baseAmount = !(row[ColumnNames.BaseAmount] is DBNull) && profile.showBaseAmount ? row[ColumnNames.BaseAmount] as decimal? : null,

                driverSplit = !(row[ColumnNames.DriverSplit] is DBNull) && profile.showDriverSplit ? (decimal?) Convert.ToDecimal(row[ColumnNames.DriverSplit]) : null,

                driverPercent = !(row[ColumnNames.DriverPercent] is DBNull) && profile.showPercentOrder ? row[ColumnNames.DriverPercent] as decimal? : null,

                driverCommission = !(row[ColumnNames.ItemPayAmount] is DBNull) ? row[ColumnNames.ItemPayAmount] as decimal? : null,

                orderTypeDriverSplit = !(row[ColumnNames.OrderTypeSplit] is DBNull) ? row[ColumnNames.OrderTypeSplit] as decimal? : null,

                isRoute = (byte)row[ColumnNames.RouteFlag] == 1
            };

            return item;
        }


        /// <summary>
        /// Convert.ToDecimal accepts any numeric column type. Price, base amount and commission are
        /// rounded to cents away from zero, while the split and percent are left as read.
        /// Commission comes from the DriverCommission column and is always shown.
        /// </summary>
        private static SettlementDetailItem GetSettlementDetailItemFromDbRow(DataRow row, WorkerProfile profile)
        {
            var item = new SettlementDetailItem
            {
                displayId = row[ColumnNames.DisplayID] is DBNull ? null : row[ColumnNames.DisplayID].ToString(),

                description = row[ColumnNames.Description] is DBNull ? null : row[ColumnNames.Description].ToString(),

                price = profile.showPrice && !(row[ColumnNames.Price] is DBNull) ? (decimal?)Math.Round(Convert.ToDecimal(row[ColumnNames.Price]), 2, MidpointRounding.AwayFromZero) : null,

                baseAmount = profile.showBaseAmount && !(row[ColumnNames.BaseAmount] is DBNull) ? (decimal?)Math.Round(Convert.ToDecimal(row[ColumnNames.BaseAmount]), 2, MidpointRounding.AwayFromZero) : null,

                driverSplit = profile.showDriverSplit && !(row[ColumnNames.DriverSplit] is DBNull) ? (decimal?)Convert.ToDecimal(row[ColumnNames.DriverSplit]) : null,

                driverPercent = profile.showPercentOrder && !(row[ColumnNames.DriverPercent] is DBNull) ? (decimal?)Convert.ToDecimal(row[ColumnNames.DriverPercent]) : null,

                driverCommission = !(row[ColumnNames.DriverCommission] is DBNull) ? (decimal?)Math.Round(Convert.ToDecimal(row[ColumnNames.DriverCommission]), 2, MidpointRounding.AwayFromZero) : null,

                isRoute = (byte)row[ColumnNames.RouteFlag] == 1
            };

            return item;
        }


        /// <summary>
        /// The id, percent flag, agent flag, schedule and deduction date take .Value, so those
        /// columns must be non-null. Null amount, minimum and maximum become zero. The schedule
        /// enum is looked up from the ScheduleID column through EnumUtility.GetByIndex.
        /// </summary>
        private SettlementDeduction GetSettelmentDeductionFromDbRow(DataRow row)
        {
            var deduction = new SettlementDeduction
            {
                id = row.GetFromDB<int>(ColumnNames.PKID).Value,

                workerOrAgentId = row.GetFromDB<int>(ColumnNames.WorkerID),

                deductionId = row.GetFromDB<int>(ColumnNames.DeductionID),

                amount = row.GetFromDB<decimal>(ColumnNames.Amount, decimal.Zero),

                isPercent = row.GetFromDB<bool>(ColumnNames.IsPercent).Value,

                minimum = row.GetFromDB<decimal>(ColumnNames.Minimum, decimal.Zero),

                maximum = row.GetFromDB<decimal>(ColumnNames.Maximum, decimal.Zero),

                startDate = row.GetFromDB<DateTime>(ColumnNames.StartDate),

                endDate = row.GetFromDB<DateTime>(ColumnNames.EndDate),

                isAgent = row.GetFromDB<bool>(ColumnNames.IsAgent).Value,

                scheduleId = EnumUtility.GetByIndex<SettlementDeductionEnums.SCHEDULE>(row.GetFromDB<int>(ColumnNames.ScheduleID).Value).Value,

                description = row.GetFromDB(ColumnNames.Description),

                deductionDate = row.GetFromDB<DateTime>(ColumnNames.DeductionDate).Value
            };

            return deduction;
        }
    }
}
