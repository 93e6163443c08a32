/*
 * Provides data access for surcharges. Each public method builds its parameters, runs a named
 * stored procedure through IdbUtility.FetchSP and maps the result rows with the private helpers.
 * Two of those procedures back more than one method, differing in which row mapper they use and
 * whether rows are filtered. The read methods return null rather than an empty collection when
 * nothing usable comes back. The one update method checks a @Success output parameter. The row
 * mappers share SurchargeFromDbRow and the settings mapper, so column expectations set there apply
 * to every method that uses them.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccessInterfaces;
using LordeVan.MiddleTier.Utilities;
using log4net;
using log4net.Appender;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public class SurchargeDbLayer : ISurchargeDbLayer
    {
        /// <summary>
        /// Every query goes through this utility; the parameterless constructor builds it from the
        /// business-logic connection string.
        /// </summary>
        private IdbUtility db;

        private static readonly ILog _log = LogManager.GetLogger(typeof(RatingDbLayer));
        private static ILog log { get { return _log; } }

        private const string SP_SURCHARGE_IN_SCHEDULE = "spWS_SurchargeInSchedule";
        private const string SP_GET_ITEM_INCLUSIONS = "spWS_GetSurchargeItemInclusions";
        private const string SP_GET_DRIVER_PAY_CHART = "spWS_LookupDriverPayChart";
        private const string SP_GET_SURCHARGES = "spWS_GetSurcharges";
        private const string SP_LIST_NON_SURCHARGE_ITEMS = "spWS_ListNonSurchargeItems";
        private const string SP_UPDATE_SURCHARGE_ADV_ZONE_INFO = "spWS_UpdateSurchargeAdvancedZoneInfo";
        private const string SP_GET_SURCHARGE_ADV_ZONE_INFO = "spWS_GetSurchargeAdvancedZoneInfo";
        private const string SP_GET_SURCHARGE_ADV_ZONE = "spWS_GetSurchargeAdvancedZone";

        /// <summary>
        /// The placeholder {0} is filled with the surcharge ID when the update procedure reports no
        /// success.
        /// </summary>
        public const string SURCHARGE_DOES_NOT_EXIST_ERR = "No surcharge with ID {0} found";

        public SurchargeDbLayer(IdbUtility db)
        {
            this.db = db;
        }

        public SurchargeDbLayer()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { }


        /// <summary>
        /// Returns null when no dataset or first table comes back, and an empty list when the table
        /// has no rows.
        /// </summary>
        public List<ScheduleSurcharge> GetSurcharges(int chartId, int orderType)
        {
            List<ScheduleSurcharge> surchargeList = null;
            List<Parameter> parameters = new List<Parameter>()
                {
                    new Parameter("@ChartID", SqlDbType.Int, chartId),
                    new Parameter("@OrderType", SqlDbType.Int, orderType),
                };
            // The using block disposes the fetched dataset once the rows are mapped.
            using (var ds = db.FetchSP(SP_GET_SURCHARGES, parameters))
            {
                var table = ds?.GetFirstTable();
                if(table != null)
                {
                    surchargeList = new List<ScheduleSurcharge>();
                    foreach(DataRow row in table.Rows)
                    {
                        var surcharge = SurchargeFromDbRow(row);
                        surchargeList.Add(surcharge);
                    }
                }
            }
            return surchargeList;
        }

        /// <summary>
        /// Runs the same procedure as GetSurcharges but maps each row with its zone settings too.
        /// The rows must therefore also carry the AdvancedRatingEnabled, ZoneSet and
        /// ZonesReverseLookup columns.
        /// </summary>
        public SurchargesWithSettings GetSurchargesWithSettings(int chartId, int orderType)
        {
            SurchargesWithSettings surchargeList = null;
            List<Parameter> parameters = new List<Parameter>()
                {
                    new Parameter("@ChartID", SqlDbType.Int, chartId),
                    new Parameter("@OrderType", SqlDbType.Int, orderType)
                };
            using (var ds = db.FetchSP(SP_GET_SURCHARGES, parameters))
            {
                var table = ds?.GetFirstTable();
                if (table != null)
                {
                    surchargeList = new SurchargesWithSettings();
                    foreach (DataRow row in table.Rows)
                    {
                        var surcharge = SurchargeWithSettingsFromDbRow(row);
                        surchargeList.Add(surcharge);
                    }
                }
            }
            return surchargeList;
        }

        public SurchargesWithSettings GetSurchargesInScheduleWithSettings(int chartId, int orderType, DateTime? readyTimeFrom = null, DateTime? readyTimeTo = null, DateTime? dueTimeFrom = null, DateTime? dueTimeTo = null)
        {
            SurchargesWithSettings surchargeList = null;
            var args = new List<Parameter>()
                {
                    new Parameter("@ChartID", SqlDbType.Int, chartId),
                    new Parameter("@OrderType", SqlDbType.Int, orderType)
                };
            // Each time bound is sent only when supplied, so the procedure receives just the
            // bounds the caller gave.
            if (readyTimeFrom != null)
                args.Add(new Parameter("@ReadyFrom", SqlDbType.DateTime, readyTimeFrom));
            if (readyTimeTo != null)
                args.Add(new Parameter("@ReadyTo", SqlDbType.DateTime, readyTimeTo));
            if (dueTimeFrom != null)
                args.Add(new Parameter("@DueFrom", SqlDbType.DateTime, dueTimeFrom));
            if (dueTimeTo != null)
                args.Add(new Parameter("@DueTo", SqlDbType.DateTime, dueTimeTo));
            using (var ds = db.FetchSP(SP_SURCHARGE_IN_SCHEDULE, args))
            {
                var table = ds?.GetFirstTable();
                if (table != null)
                {
                    surchargeList = new SurchargesWithSettings();
                    foreach (DataRow row in table.Rows)
                    {
                        var surcharge = SurchargeWithSettingsFromDbRow(row);
                        // Only rows whose InSchedule value is 1 are kept. The column must be
                        // present and non-null here, because SurchargeFromDbRow leaves inSchedule
                        // null in that case, and reading Value on a null throws
                        // InvalidOperationException.
                        if (surcharge.surcharge.inSchedule.Value)
                            surchargeList.Add(surcharge);
                    }
                }
            }
            return surchargeList;
        }

        /// <summary>
        /// Unlike the surcharge queries, this returns null when the table exists but has no rows.
        /// </summary>
        public List<int> ListNonSurchargeItems(int orderType, int? itemRateChart, List<int> surchargeRateChartIds)
        {
            List<int> nonSurchargeItems = null;
            var parameters = new List<Parameter>()
            {
                new Parameter("@OrderType", SqlDbType.Int, orderType)
            };
            if(itemRateChart != null)
                parameters.Add(new Parameter("@ItemRateChart", SqlDbType.Int, itemRateChart));
            if(!surchargeRateChartIds.IsNullOrEmpty())
            {
                //remove repeat instances of identical ids
                surchargeRateChartIds = surchargeRateChartIds.Distinct().ToList();
                // The distinct IDs are sent as a structured table-valued parameter whose single
                // column is named ID. The parameter is omitted entirely for a null or empty list.
                var chartIds = DataTableUtility.ListToDataTable(surchargeRateChartIds, "ID");
                parameters.Add(new Parameter("@SurchargeRateChartIds", SqlDbType.Structured, chartIds));
            }
            using (var ds = db.FetchSP(SP_LIST_NON_SURCHARGE_ITEMS,parameters))
            {
                var table = ds?.GetFirstTable();
                if(table != null && table.Rows != null && table.Rows.Count >0)
                {
                    nonSurchargeItems = new List<int>();
                    foreach (DataRow row in table.Rows)
                    {
                        // A direct cast, so ItemID must be a non-null int in every row.
                        nonSurchargeItems.Add((int)row["ItemID"]);
                    }
                }
            }
            return nonSurchargeItems;
        }

        /// <summary>
        /// Calls the same schedule procedure as GetSurchargesInScheduleWithSettings but keeps every
        /// row without checking InSchedule, and maps no zone settings. It reads Tables[0] directly
        /// and returns null when that table has no rows.
        /// </summary>
        public List<ScheduleSurcharge> GetScheduleSurcharge(int chartId, int orderType, DateTime? readyTimeFrom = null, DateTime? readyTimeTo = null, DateTime? dueTimeFrom = null, DateTime? dueTimeTo = null)
        {
            List<ScheduleSurcharge> surchargeList = null;
            var args = new List<Parameter>()
                {
                    new Parameter("@ChartID", SqlDbType.Int, chartId),
                    new Parameter("@OrderType", SqlDbType.Int, orderType)
                };
            if (readyTimeFrom != null)
                args.Add(new Parameter("@ReadyFrom", SqlDbType.DateTime, readyTimeFrom));
            if (readyTimeTo != null)
                args.Add(new Parameter("@ReadyTo", SqlDbType.DateTime, readyTimeTo));
            if (dueTimeFrom != null)
                args.Add(new Parameter("@DueFrom", SqlDbType.DateTime, dueTimeFrom));
            if (dueTimeTo != null)
                args.Add(new Parameter("@DueTo", SqlDbType.DateTime, dueTimeTo));
            using (var ds = db.FetchSP(SP_SURCHARGE_IN_SCHEDULE, args))
            {
                if (ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count>0)
                {
                    surchargeList = new List<ScheduleSurcharge>();
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        var surcharge = SurchargeFromDbRow(row);
                        surchargeList.Add(surcharge);
                    }
                }
            }
            return surchargeList;
        }

        public SurchargeAdvancedZone GetSurchargeAdvancedZone(int surchargeId, string originZone, string destZone)
        {
            SurchargeAdvancedZone surchargeZone = null;
            var parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@SurchargeID", SqlDbType.Int, surchargeId));
            // Both zone codes are sent as VarChar of size 50.
            parms.Add(SqlParameterHelper.createSqlParameter("@Zone", SqlDbType.VarChar,originZone,50));
            parms.Add(SqlParameterHelper.createSqlParameter("@Zone2", SqlDbType.VarChar, destZone, 50));
            using (var ds = db.FetchSP(SP_GET_SURCHARGE_ADV_ZONE, parms))
            {
                // Only the first row is mapped; when there is none, null is returned.
                var row = ds?.GetFirstRow();
                if(row != null)
                {
                    surchargeZone = SurchargeZoneFromDbRow(row);
                }
            }
            return surchargeZone;
        }

        /// <summary>
        /// The surcharge ID is passed through to the mapper rather than read from the row, so the
        /// settings always carry the requested ID.
        /// </summary>
        public SurchargeAdvancedZoneSettings GetSurchargeAdvancedZoneSettings(int surchargeId)
        {
            SurchargeAdvancedZoneSettings settings = null;
            var parms = new List<SqlParameter>();
            parms.Add(SqlParameterHelper.createSqlParameter("@SurchargeID", SqlDbType.Int, surchargeId));
            using (var ds = db.FetchSP(SP_GET_SURCHARGE_ADV_ZONE_INFO, parms))
            {
                var row = ds?.GetFirstRow();
                if (row != null)
                {
                    settings = SurchargeAdvancedZoneSettingsFromDbRow(surchargeId, row);
                }
            }
            return settings;
        }

        public void UpdateSurchargeAdvancedZoneSettings(SurchargeAdvancedZoneSettings settings)
        {
            // Validation runs before any parameters are built, so a null argument or a zero
            // surcharge ID never reaches the database.
            ValidationUtility.ValidateArgumentNonNull(settings, nameof(settings));
            ValidationUtility.ValidateNonzero(settings.surchargeId, "surcharge ID");

            // The procedure reports through this output bit whether the surcharge was found.
            var successParam = SqlParameterHelper.createSqlParameter("@Success", SqlDbType.Bit, ParameterDirection.Output);
            var parms = new List<SqlParameter>();
            parms.Add(successParam);
            parms.Add(SqlParameterHelper.createSqlParameter("@SurchargeID", SqlDbType.Int, settings.surchargeId));
            parms.Add(SqlParameterHelper.createSqlParameter("@AdvancedRatingEnabled", SqlDbType.Bit, settings.advancedRatingEnabled));
            parms.Add(SqlParameterHelper.createSqlParameter("@ZoneSet", SqlDbType.Int, settings.zoneSet));
            parms.Add(SqlParameterHelper.createSqlParameter("@ZonesReverseLookup", SqlDbType.Bit, settings.zonesReverseLookup));
            using (var ds = db.FetchSP(SP_UPDATE_SURCHARGE_ADV_ZONE_INFO, parms))
            {
                // The result check runs after FetchSP has returned, when the output value is
                // available, and receives the formatted not-found message for this surcharge ID.
                SqlParameterHelper.ValidateSpResult(successParam, string.Format(SURCHARGE_DOES_NOT_EXIST_ERR, settings.surchargeId));
            }
        }

        /// <summary>
        /// Each filter is sent only when given.
        /// </summary>
        public List<SurchargeItemInclusion> GetSurchargeInclusionItems(int? surchargeId = null, int? chartId = null, int? orderType = null)
        {
            List<SurchargeItemInclusion> inclusions = null;
            var parms = new List<Parameter>();
            if (surchargeId != null)
                parms.Add(new Parameter("@SurchargePKID", SqlDbType.Int, surchargeId));
            if (chartId != null)
                parms.Add(new Parameter("@ChartID", SqlDbType.Int, chartId));
            if (orderType != null)
                parms.Add(new Parameter("@OrderType", SqlDbType.Int, orderType));
            // With no filter at all, the database is not called and null is returned. For example,
            // GetSurchargeInclusionItems() returns null.
            if (parms.Count > 0)
            {
                using (var ds = db.FetchSP(SP_GET_ITEM_INCLUSIONS, parms))
                {
                    if (ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                    {
                        inclusions = new List<SurchargeItemInclusion>();
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            var inclusion = new SurchargeItemInclusion();
                            // Value is read directly, so all four ID columns must be non-null in
                            // every row.
                            inclusion.pkId = row.GetFromDB<int>("PKID").Value;
                            inclusion.itemId = row.GetFromDB<int>("ItemID").Value;
                            inclusion.surchargePkId = row.GetFromDB<int>("SurchargePKID").Value;
                            inclusion.surchargeItemId = row.GetFromDB<int>("SurchargeItemID").Value;
                            inclusions.Add(inclusion);
                        }
                    }
                }
            }
            return inclusions;
        }

        #region private helper methods

        /// <summary>
        /// Every column read by a direct cast must be present and non-null. Rate, Origin and
        /// Destination are read through GetFromDB instead.
        /// </summary>
        private SurchargeAdvancedZone SurchargeZoneFromDbRow(DataRow row)
        {
            SurchargeAdvancedZone surcharge = new SurchargeAdvancedZone();
            surcharge.orderType = (int)row["OrderType"];
            surcharge.chartId = (int)row["ChartID"];
            surcharge.rate = row.GetFromDB<decimal>("Rate");
            surcharge.id = (int)row["PKID"];
            surcharge.surchargesId = (int)row["SurchargesPKID"];
            surcharge.origin = row.GetFromDB("Origin");
            surcharge.destination = row.GetFromDB("Destination");
            surcharge.isPercent = (bool)row["IsPercent"];
            return surcharge;
        }

        private ScheduleSurcharge SurchargeFromDbRow(DataRow row)
        {
            ScheduleSurcharge surcharge = new ScheduleSurcharge();
            // IsPercent, ItemID, PKID and Rate are read by direct cast, so they are required in
            // every row.
            surcharge.isPercent = (bool)row["IsPercent"];
            surcharge.itemId = (int)row["ItemID"];
            // DBNull becomes null for the optional limits, so a missing maximum or minimum stays
            // unset rather than becoming 0.
            surcharge.maximum = (row["Maximum"] is DBNull) ? null : (decimal?)row["Maximum"];
            surcharge.minimum = (row["Minimum"] is DBNull) ? null : (decimal?)row["Minimum"];
            surcharge.pkId = (int)row["PKID"];
            surcharge.plus = (row["Plus"] is DBNull) ? null : (decimal?)row["Plus"];
            surcharge.rate = (decimal)row["Rate"];
            int? sched = row.GetFromDBIfExists<int>("InSchedule");
            // The column maps to three states: 1 gives true, any other number gives false, and an
            // absent or null column gives null.
            surcharge.inSchedule = sched == null ? (bool?)null : sched == 1;
            // DriverSplit, IgnoreBaseDriverSplit and Description are read only when the result set
            // includes them, so procedures without these columns still map.
            if (row.Table.Columns.Contains("DriverSplit"))
                surcharge.driverSplit = (row["DriverSplit"] is DBNull) ? null : (byte?)row["DriverSplit"];
            if (row.Table.Columns.Contains("IgnoreBaseDriverSplit"))
                surcharge.ignoreBaseDriverSplit = (bool)row["IgnoreBaseDriverSplit"];
            if (row.Table.Columns.Contains("Description"))
                surcharge.description = row["Description"].ToString();
            return surcharge;
        }

        /// <summary>
        /// Combines a surcharge with the zone settings read from the same row, keyed to that
        /// surcharge's PKID.
        /// </summary>
        private SurchargeWithSettings SurchargeWithSettingsFromDbRow(DataRow row)
        {
            SurchargeWithSettings surchargeWithSettings = new SurchargeWithSettings();
            surchargeWithSettings.surcharge = SurchargeFromDbRow(row);
            surchargeWithSettings.settings = SurchargeAdvancedZoneSettingsFromDbRow(surchargeWithSettings.surcharge.pkId,row);
            return surchargeWithSettings;
        }

        /// <summary>
        /// Static and stateless. AdvancedRatingEnabled is cast directly and so must be non-null,
        /// while ZoneSet and ZonesReverseLookup go through GetFromDB.
        /// </summary>
        private static SurchargeAdvancedZoneSettings SurchargeAdvancedZoneSettingsFromDbRow(int surchargeId, DataRow row)
        {
            SurchargeAdvancedZoneSettings settings = new SurchargeAdvancedZoneSettings();
            settings.advancedRatingEnabled = (bool)row["AdvancedRatingEnabled"];
            settings.zoneSet = row.GetFromDB<byte>("ZoneSet");
            settings.zonesReverseLookup = row.GetFromDB<bool>("ZonesReverseLookup");
            settings.surchargeId = surchargeId;
            return settings;
        }
        #endregion
    }
}
