/*
 * Defines the settlement detail models and their collections. A SettlementDetail carries
 * identifiers, drivers, gross, surcharge and net amounts, a time frame, counts, and origin and
 * destination addresses, with its line items in SettlementDetailItems. DateTotal pairs a due time
 * with a total, and Deduction pairs a description with an amount. Each collection except
 * DateTotals derives from List<T>.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SettlementDetail : SyradexBase
    {
        public SettlementDetail()
        {
        }

        public bool isRoute { get; set; }
        public long? settlementId { get; set; }
        public long? batchId { get; set; }
        public SimplifiedDrivers drivers { get; set; }
        public decimal? settlementGross { get; set; }
        public decimal? surchargeSettlement { get; set; }
        public decimal? settlementNet { get; set; }
        public DateTime? timeFrameBegin { get; set; }
        public DateTime? timeFrameEnd { get; set; }
        public decimal? salesTotal { get; set; }
        public DateTime? dueTimeTo { get; set; }
        public int? pieces { get; set; }
        public int? weight { get; set; }
        public string displayId { get; set; }
        public int numberOfStops { get; set; }
        public string customerBillingGroup { get; set; }
        public string reference1 { get; set; }
        public Address origin { get; set; }
        public Address destination { get; set; }
        /// <summary>
        /// Has no initializer, so the item list is null until assigned, unlike the collections in
        /// SettlementDetailRollup.
        /// </summary>
        public SettlementDetailItems settlementDetailItems { get; set; }
    }

    public class SettlementDetails : List<SettlementDetail>
    {
        public SettlementDetails()
        {
        }

        public SettlementDetails(IEnumerable<SettlementDetail> settlementDetails) : base(settlementDetails)
        {
        }

        /// <summary>
        /// Builds the list from individual details. A call with no arguments picks the
        /// parameterless overload, and a null array throws when foreach reads it.
        /// </summary>
        public SettlementDetails(params SettlementDetail[] settlementDetails)
        {
            foreach (var settlementDetail in settlementDetails) Add(settlementDetail);
        }
    }

    public class SettlementDetailItem : SyradexBase
    {
        public SettlementDetailItem()
        {
        }

        /// <summary>
        /// Each item repeats isRoute and carries nullable money fields, so a missing price or split
        /// stays null rather than becoming 0.
        /// </summary>
        public bool isRoute { get; set; }
        public string parentId { get; set; }
        public string displayId { get; set; }
        public string description { get; set; }
        public decimal? price { get; set; }
        public decimal? baseAmount { get; set; }
        public decimal? driverSplit { get; set; }
        public decimal? driverPercent { get; set; }
        public decimal? orderTypeDriverSplit { get; set; }
        public decimal? driverCommission { get; set; }
    }

    public class SettlementDetailItems : List<SettlementDetailItem>
    {
        public SettlementDetailItems()
        {
        }

        public SettlementDetailItems(IEnumerable<SettlementDetailItem> settlementDetailItems) : base(
            settlementDetailItems)
        {
        }

        public SettlementDetailItems(params SettlementDetailItem[] settlementDetailItems)
        {
            foreach (var settlementDetailItem in settlementDetailItems) Add(settlementDetailItem);
        }
    }

    public class DateTotal : SyradexBase
    {
        public DateTotal()
        {
        }

        /// <summary>
        /// Both values must be supplied here, while the parameterless form leaves dueTimeTo at
        /// DateTime.MinValue and total at 0.
        /// </summary>
        public DateTotal(DateTime dueTimeTo, decimal total)
        {
            this.dueTimeTo = dueTimeTo;
            this.total = total;
        }

        public DateTime dueTimeTo { get; set; }
        public decimal total { get; set; }
    }

    public class DateTotals : SyradexList<DateTotal>
    {
        public DateTotals()
        {
        }

        public DateTotals(IEnumerable<DateTotal> dateTotals) : base(dateTotals)
        {
        }

        public DateTotals(params DateTotal[] dateTotals)
        {
            // Adds each given total through the base Add, in array order.
            foreach (var dateTotal in dateTotals) Add(dateTotal);
        }
    }

    public class Deduction : SyradexBase
    {
        public Deduction()
        {
        }

        /// <summary>
        /// Sets both fields at once, while the parameterless form leaves description null and
        /// amount at 0.
        /// </summary>
        public Deduction(string description, decimal amount)
        {
            this.description = description;
            this.amount = amount;
        }

        public string description { get; set; }
        public decimal amount { get; set; }
    }

    public class Deductions : List<Deduction>
    {
        public Deductions()
        {
        }

        public Deductions(IEnumerable<Deduction> deductions) : base(deductions)
        {
        }
    }
}
