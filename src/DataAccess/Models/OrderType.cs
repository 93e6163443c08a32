/*
 * Models an order type as one property per stored field, with Metadata attributes naming its
 * column, foreign-key table and column, or enum type, and with DataAnnotations rules such as
 * Required, Range and StringLength. Many nullable fields have a read-only companion ending in Val
 * that swaps null for a fixed default; these companions carry isExcluded metadata, unlike the
 * stored fields. A ServiceDays list answers per-weekday questions over ServiceDay entries. The
 * file also holds per-customer records that override time and discount values for an order type
 * over a date range, and a pair of origin and destination zone strings.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderType : SyradexBase
    {
        /// <summary>
        /// Leaves id at 0, which the Range(1, Int32.MaxValue) rule below rejects, so a validated
        /// instance needs an id assigned first.
        /// </summary>
        public OrderType()
        {
        }

        /// <summary>
        /// Sets only id; every other property keeps its type default, such as null for nullable
        /// fields and false for bools.
        /// </summary>
        public OrderType(int orderTypeId)
        {
            id = orderTypeId;
        }

        #region EF Database Fields
        #region Primary Key(s)

        /// <summary>
        /// The lower bound of 1 makes 0 and any negative id fail validation.
        /// </summary>
        [Metadata(tableName = "tblOrderTypes", columnName = "OrderTypeID")]
        [Required, Range(1, Int32.MaxValue)]
        public int id { get; set; }

        #endregion

        /// <summary>
        /// Null means no business line is set; unlike most nullable fields here, it has no Val
        /// companion to supply a default.
        /// </summary>
        [Metadata(tableName = null, columnName = "BusinessLineID", fkTableName = "tblBusinessLines", fkColumnName = "BusinessLineID", enumType = typeof(OrderTypeEnums.BUSINESS_LINE))]
        [Enum]
        public OrderTypeEnums.BUSINESS_LINE? businessLine { get; set; }
        public string description { get; set; }
        [Metadata(tableName = null, columnName = "ThroughDepot", fkTableName = "tblDepots", fkColumnName = "DepotID")]
        public int? depotId { get; set; }
        /// <summary>
        /// zoneSetVal falls back to 1, not 0, when zoneSet is null. For example, null gives 1,
        /// while an explicit 0 is kept as 0.
        /// </summary>
        public byte? zoneSet { get; set; }
        [Metadata(isExcluded = true)]
        public byte zoneSetVal { get { return (zoneSet.GetValueOrDefault(1)); } }
        /// <summary>
        /// pickupWithinVal returns DateTime.MinValue when unset, so an unset value reads the same
        /// as an explicit MinValue.
        /// </summary>
        public DateTime? pickupWithin { get; set; }
        [Metadata(isExcluded = true)]
        public DateTime pickupWithinVal { get { return (pickupWithin.GetValueOrDefault(DateTime.MinValue)); } }
        public DateTime? deliverWithin { get; set; }
        [Metadata(isExcluded = true)]
        public DateTime deliverWithinVal { get { return (deliverWithin.GetValueOrDefault(DateTime.MinValue)); } }
        /// <summary>
        /// The Val companions of the add-time and add-miles fields return 0 when the field is null.
        /// </summary>
        public int? addDeliveryTime { get; set; }
        [Metadata(isExcluded = true)]
        public int addDeliveryTimeVal { get { return (addDeliveryTime.GetValueOrDefault(0)); } }
        public double? addDeliveryMiles { get; set; }
        [Metadata(isExcluded = true)]
        public double addDeliveryMilesVal { get { return (addDeliveryMiles.GetValueOrDefault(0)); } }
        /// <summary>
        /// Null is mapped by deliverDayVal to TODAY_NO_ROLLOVER rather than to the enum's zero
        /// value.
        /// </summary>
        [Enum]
        [Metadata(enumType = typeof(OrderTypeEnums.DELIVER_OPTION))]
        public OrderTypeEnums.DELIVER_OPTION? deliverDay { get; set; }
        [Metadata(isExcluded = true)]
        public OrderTypeEnums.DELIVER_OPTION deliverDayVal { get { return (deliverDay.GetValueOrDefault(OrderTypeEnums.DELIVER_OPTION.TODAY_NO_ROLLOVER)); } }
        /// <summary>
        /// columnName is null here, so only the foreign-key table and column are given for fleetId.
        /// </summary>
        [Metadata(tableName = null, columnName = null, fkTableName = "tblFleets", fkColumnName = "FleetID")]
        public int? fleetId { get; set; }
        /// <summary>
        /// The property name differs from its column, PrintDispatchTicket. The same holds for
        /// autoDispatchAsOrder with AIDispatch and isXInternetServiceEnabled with InetOrders.
        /// </summary>
        [Metadata(tableName = null, columnName = "PrintDispatchTicket")]
        [Required]
        public bool autoPrintDispatchTicket { get; set; }
        /// <summary>
        /// Typed byte?, so a dispatch ticket id here can only be 0 to 255.
        /// </summary>
        [Metadata(tableName = null, columnName = null, fkTableName = "tblDispatchTicketHeader", fkColumnName = "DispatchTicketID")]
        public byte? dispatchTicketId { get; set; }
        [Metadata(tableName = null, columnName = "AIDispatch")]
        [Required]
        public bool autoDispatchAsOrder { get; set; }
        public DateTime? dispatchWarning { get; set; }
        [Metadata(isExcluded = true)]
        public DateTime dispatchWarningVal { get { return (dispatchWarning.GetValueOrDefault(DateTime.MinValue)); } }
        /// <summary>
        /// Required on a non-nullable DateTime always passes DataAnnotations validation, because
        /// the default value is not null. The same applies to the Required bools and decimals in
        /// this class.
        /// </summary>
        [Required]
        public DateTime pickupWarning { get; set; }
        [Required]
        public DateTime deliveryWarning { get; set; }
        [Metadata(tableName = null, columnName = "InetOrders")]
        [Required]
        public bool isXInternetServiceEnabled { get; set; }
        /// <summary>
        /// The audit strings are capped at 50 characters by StringLength, and the timestamps are
        /// nullable with no Val companion.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        /// <summary>
        /// A decimal here, whereas RateItem and ScheduleSurcharge hold driverSplit as byte?.
        /// </summary>
        [Required]
        public decimal driverSplit { get; set; }
        [Required]
        public bool requireDeliveryBeforeInvoice { get; set; }
        public int? addPickupTime { get; set; }
        [Metadata(isExcluded = true)]
        public int addPickupTimeVal { get { return (addPickupTime.GetValueOrDefault(0)); } }
        public double? addPickupMiles { get; set; }
        [Metadata(isExcluded = true)]
        public double addPickupMilesVal { get { return (addPickupMiles.GetValueOrDefault(0)); } }
        public double? addPickupPer { get; set; }
        [Metadata(isExcluded = true)]
        public double addPickupPerVal { get { return (addPickupPer.GetValueOrDefault(0)); } }
        public double? addDeliveryPer { get; set; }
        [Metadata(isExcluded = true)]
        public double addDeliveryPerVal { get { return (addDeliveryPer.GetValueOrDefault(0)); } }
        /// <summary>
        /// Non-nullable, unlike deliverDay, so an unset value is the enum's zero value.
        /// </summary>
        [Enum]
        [Metadata(tableName = null, columnName = null, enumType = typeof(OrderTypeEnums.SEND_TO_DRIVER))]
        public OrderTypeEnums.SEND_TO_DRIVER sendToDriver { get; set; }
        [Required]
        public byte sendPod { get; set; }
        [Required]
        public bool requireVerificationBeforeInvoice { get; set; }
        /// <summary>
        /// The longest string field in the class, limited to 8000 characters.
        /// </summary>
        [StringLength(8000)]
        public string serviceTypeFilter { get; set; }
        public int? sortOrder { get; set; }
        /// <summary>
        /// distanceLimitVal uses GetValueOrDefault() with no argument, so null becomes 0.0.
        /// </summary>
        public double? distanceLimit { get; set; }
        [Metadata(isExcluded = true)]
        public double distanceLimitVal { get { return (distanceLimit.GetValueOrDefault()); } }
        /// <summary>
        /// The pickup and deliver auto-assign rule ids both point at tblRouteSortRule.RuleID.
        /// </summary>
        [Metadata(tableName = null, columnName = "AutoAssignPickupRuleID", fkTableName = "tblRouteSortRule", fkColumnName = "RuleID")]
        public int? autoAssignPickupRuleId { get; set; }
        [Metadata(tableName = null, columnName = "AutoAssignDeliverRuleID", fkTableName = "tblRouteSortRule", fkColumnName = "RuleID")]
        public int? autoAssignDeliverRuleId { get; set; }
        /// <summary>
        /// Maps to ServiceHolidays, while the matching internet flag below maps to
        /// InetServiceHolidays.
        /// </summary>
        [Metadata(tableName = null, columnName = "ServiceHolidays")]
        [Required]
        public bool dispatcherCanUseOnHolidays { get; set; }
        [Metadata(tableName = null, columnName = "InetServiceHolidays")]
        [Required]
        public bool inetCanUseOnHolidays { get; set; }
        [Metadata(tableName = null, columnName = "TaxExempt")]
        [Required]
        public bool isTaxExempt { get; set; }
        /// <summary>
        /// Marked isExcluded like the Val companions, but it is a plain settable value rather than
        /// one derived from another field.
        /// </summary>
        [Metadata(isExcluded = true)]
        [Required]
        public bool usesTimeWindowsContinuation { get; set; }
        /// <summary>
        /// dispatchWarningMinutesVal turns null into 0 minutes.
        /// </summary>
        public int? dispatchWarningMinutes { get; set; }
        [Metadata(isExcluded = true)]
        public int dispatchWarningMinutesVal { get { return (dispatchWarningMinutes.GetValueOrDefault()); } }
        [Metadata(tableName = null, columnName = "WebServiceIgnoreTimeWindows")]
        [Required]
        public bool areTimeWindowsIgnored { get; set; }
        /// <summary>
        /// A non-nullable enum, so its default is the enum's zero value.
        /// </summary>
        [Metadata(tableName = null, columnName = null, enumType = typeof(AddressEnums.ADDRESS_RESTRICTIONS))]
        [Enum]
        public AddressEnums.ADDRESS_RESTRICTIONS addressRestriction { get; set; }
        /// <summary>
        /// autoConfirmVal treats null as false.
        /// </summary>
        public bool? autoConfirm { get; set; }
        [Metadata(isExcluded = true)]
        public bool autoConfirmVal { get { return (autoConfirm.GetValueOrDefault(false)); } }
        [Metadata(tableName = null, columnName = "GLAccount_ID", fkTableName = "tblGLAccounts", fkColumnName = "GLAccount_ID")]
        public int? glAccountId { get; set; }
        [Required]
        public bool isActive { get; set; }
        /// <summary>
        /// Nullable byte with no Val companion, so callers must handle null themselves.
        /// </summary>
        public byte? twAdjRateZone { get; set; }
        [Metadata(tableName = null, columnName = null, enumType = typeof(OrderTypeEnums.UPDATE_TIME_WINDOWS))]
        [Enum]
        public OrderTypeEnums.UPDATE_TIME_WINDOWS? updateTimeWindows { get; set; }
        [Metadata(tableName = null, columnName = null, enumType = typeof(OrderTypeEnums.RECURRING_ORDER_CONF_WARNING))]
        [Enum]
        public OrderTypeEnums.RECURRING_ORDER_CONF_WARNING recurringOrderDriverWarning { get; set; }
        /// <summary>
        /// Two separate weekday schedules, one for dispatch and one for internet use. Both are
        /// isExcluded and stay null until assigned, because no constructor here creates them.
        /// </summary>
        [Metadata(isExcluded = true)]
        public ServiceDays serviceDays { get; set; }
        [Metadata(isExcluded = true)]
        public ServiceDays inetServiceDays { get; set; }
        [StringLength(150)]
        public string printerLookupString { get; set; }
        [Metadata(fkTableName = "tblCustomProcedures", fkColumnName = "ProcedureID")]
        public int? customProcedureId { get; set; }
        [Metadata(tableName = null, columnName = "PrintDispatchTicketCloud")]
        [Required]
        public bool autoPrintDispatchTicketCloud { get; set; }
        /// <summary>
        /// These two work as a pair. The flag maps to UsePickupWithin2 and the nullable time to
        /// PickupWithin2, and nothing here requires the time to be set when the flag is true.
        /// </summary>
        [Metadata(tableName = null, columnName = "UsePickupWithin2")]
        [Required]
        public bool isPickupWithinRestricted { get; set; }
        [Metadata(tableName = null, columnName = "PickupWithin2")]
        public DateTime? pickupWithinRestrictionTime { get; set; }
        public byte[] rowVersion { get; set; }
        #endregion
    }

    /// <summary>
    /// A list of ServiceDay entries that answers questions by weekday. Nothing prevents two entries
    /// for the same day.
    /// </summary>
    public class ServiceDays : List<ServiceDay>
    {
        public ServiceDays()
        {

        }
        public ServiceDays(IEnumerable<ServiceDay> serviceDays) : base(serviceDays)
        {

        }
        /// <summary>
        /// True only if some entry has the given day and isEnabled is set. An empty list or a
        /// disabled entry gives false, and among duplicate entries any one enabled match is enough.
        /// </summary>
        public bool IsCheckedByDayOfWeek(System.DayOfWeek dayOfWeek)
        {
            return (Exists(day => day.dayOfWeek == dayOfWeek && day.isEnabled == true));
        }
        /// <summary>
        /// Takes the first entry for the day without checking isEnabled. A missing entry or a null
        /// fromTime both yield DateTime.MinValue, so the two cases cannot be told apart. For
        /// example, a Monday entry with fromTime null gives MinValue.
        /// </summary>
        public DateTime FromTimeByDayOfWeek(System.DayOfWeek dayOfWeek)
        {
            DateTime? result = this.FirstOrDefault(day => day.dayOfWeek == dayOfWeek)?.fromTime;
            return result.HasValue ? result.GetValueOrDefault() : DateTime.MinValue;
        }
        /// <summary>
        /// Mirrors FromTimeByDayOfWeek, using toTime and the same MinValue fallback.
        /// </summary>
        public DateTime ToTimeByDayOfWeek(System.DayOfWeek dayOfWeek)
        {
            DateTime? result = this.FirstOrDefault(day => day.dayOfWeek == dayOfWeek)?.toTime;
            return result.HasValue ? result.GetValueOrDefault() : DateTime.MinValue;
        }
        /// <summary>
        /// Returns null when no entry matches. SingleOrDefault throws InvalidOperationException if
        /// two entries share the weekday, whereas the From and To lookups quietly take the first
        /// one.
        /// </summary>
        public ServiceDay GetByDayOfWeek(System.DayOfWeek dayOfWeek)
        {
            return (this.SingleOrDefault(day => day.dayOfWeek.Equals(dayOfWeek)));
        }
    }

    /// <summary>
    /// One weekday's enabled flag and optional from and to times.
    /// </summary>
    public class ServiceDay : SyradexBase
    {
        public ServiceDay()
        {
        }

        public bool isEnabled { get; set; }
        public DayOfWeek dayOfWeek { get; set; }
        public DateTime? fromTime { get; set; }
        /// <summary>
        /// fromTimeVal and toTimeVal use the default DateTime, DateTime.MinValue, the same fallback
        /// ServiceDays returns.
        /// </summary>
        [Metadata(isExcluded = true)]
        public DateTime fromTimeVal { get { return (fromTime.GetValueOrDefault()); } }
        public DateTime? toTime { get; set; }
        [Metadata(isExcluded = true)]
        public DateTime toTimeVal { get { return (toTime.GetValueOrDefault()); } }
    }

    /// <summary>
    /// A list of time override records, built empty, from a sequence, or from listed items.
    /// </summary>
    public class OrderTypeOverridesTimeParameters : List<OrderTypeOverridesTimeParameter>
    {
        public OrderTypeOverridesTimeParameters()
        {
        }
        public OrderTypeOverridesTimeParameters(IEnumerable<OrderTypeOverridesTimeParameter> orderTypeOverridesTimeParameters) : base(orderTypeOverridesTimeParameters)
        {
        }
        /// <summary>
        /// Adds the given items in order, and calling it with no arguments gives an empty list.
        /// Passing a null array makes the foreach throw NullReferenceException.
        /// </summary>
        public OrderTypeOverridesTimeParameters(params OrderTypeOverridesTimeParameter[] orderTypeOverridesTimeParameters)
        {
            foreach (OrderTypeOverridesTimeParameter c in orderTypeOverridesTimeParameters) Add(c);
        }
    }

    /// <summary>
    /// A per-customer, per-order-type override with a start and end date and an active flag.
    /// </summary>
    public class OrderTypeOverridesTimeParameter : SyradexBase
    {
        public OrderTypeOverridesTimeParameter()
        {
        }

        public int pkid { get; set; }
        public int orderTypeID { get; set; }
        public int custID { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        /// <summary>
        /// Plain integers here, whereas OrderType holds pickupWithin and deliverWithin as
        /// DateTime?.
        /// </summary>
        public int pickupWithin { get; set; }
        public int deliverWithin { get; set; }
        public bool isActive { get; set; }
        public string createdBy { get; set; }
        public DateTime createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public bool? isOverride { get; set; }
        /// <summary>
        /// Treats a null isOverride as false. Unlike the Val companions in OrderType, it carries no
        /// isExcluded metadata.
        /// </summary>
        public bool isOverrideVal { get { return (isOverride.GetValueOrDefault()); } }
    }

    /// <summary>
    /// Just an origin and destination zone pair held as strings.
    /// </summary>
    public class OrderRateZones : SyradexBase
    {
        public OrderRateZones()
        {
        }
        public string originZone { get; set; }
        public string destZone { get; set; }
    }

    /// <summary>
    /// A per-customer discount override for an order type over a date range, where isPercentage
    /// marks amount as a percentage.
    /// </summary>
    public class OrderTypeOverridesDiscountParameter : SyradexBase
    {

        public OrderTypeOverridesDiscountParameter()
        {
        }

        public int orderTypeID { get; set; }
        public int custID { get; set; }
        public int pkid { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public decimal amount { get; set; }
        public bool isPercentage { get; set; }
        public bool isActive { get; set; }
        public string createdBy { get; set; }
        public DateTime createdWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
    }
}
