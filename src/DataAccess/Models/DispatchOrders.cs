/*
 * Models the dispatch view of an order: a flat record of addresses, time windows, driver, vehicle
 * and status fields, a list type for it, and a paged result that pairs a list with counts. Four
 * boolean properties read the nested orderStatus timestamps, and originStatus and
 * destinationStatus build on them to classify pickup and delivery. Both status getters recompute
 * on every read: they turn serverTime into local time for the zip in zipForTimezone and compare it
 * with the order's windows, so nothing is cached.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.NextstopServices;
  using LordeVan.MiddleTier.Utilities;
  using LordeVan.MiddleTier.Enums;
  using System;
  using System.Collections.Generic;
  using static LordeVan.MiddleTier.Enums.DispatchEnums;

  public class DispatchOrders : SyradexList<DispatchOrder>
  {
    public DispatchOrders()
    {
    }

    public DispatchOrders(IEnumerable<DispatchOrder> orders) : base(orders)
    {
    }
  }

  public class PaginatedDispatchOrders
  {
    public int totalCount { get; set; }
    public int assignedCount { get; set; }
    public int unassignedCount { get; set; }
    public int currentOrderCount { get; set; }
    public int futureOrderCount { get; set; }
    public int totalResults { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can read it without a null check even when no orders are
    /// added.
    /// </summary>
    public DispatchOrders dispatchOrders { get; set; } = new DispatchOrders();
  }

  public class DispatchOrder : SyradexBase
  {
    /// <summary>
    /// Nested objects start as new instances; the status properties below read orderStatus fields
    /// directly and rely on it not being set to null.
    /// </summary>
    public Address origin { get; set; } = new Address();
    public Address destination { get; set; } = new Address();
    public int? driverId { get; set; }
    public decimal id { get; set; }
    public int custId { get; set; }
    public string csr { get; set; }
    public byte? dispatchPriority { get; set; }
    public decimal pickupCountdown { get; set; }
    public decimal deliveryCountdown { get; set; }
    public string reference1 { get; set; }
    public string reference2 { get; set; }
    public string billingGroup { get; set; }
    public DateTime? readyTimeFrom { get; set; }
    public DateTime? readyTimeTo { get; set; }
    public DateTime? dueTimeFrom { get; set; }
    public DateTime? dueTimeTo { get; set; }
    public int? pieces { get; set; }
    public int? weight { get; set; }
    public int? orderType { get; set; }
    public string type { get; set; }
    public bool isParent { get; set; }
    public string caller { get; set; }
    public string originDispatchZone { get; set; }
    public string destDispatchZone { get; set; }
    public bool aiDispatch { get; set; }
    /// <summary>
    /// The status getters treat this as a duration, namely its distance from 1899-12-30, so
    /// 1899-12-30 00:15 means a 15-minute pickup warning; deliveryWarning works the same way.
    /// </summary>
    public DateTime pickupWarning { get; set; }
    public DateTime deliveryWarning { get; set; }
    public NextFlight flightInfo { get; set; } = new NextFlight();
    public int? fleetId { get; set; }
    public string fleetName { get; set; }
    public string email { get; set; }
    public DispatchEnums.ORDER_STOP_TYPE? nextStop { get; set; }
    public decimal? driverPercent { get; set; }
    public string localName { get; set; }
    public DateTime serverTime { get; set; }
    public string orderComments { get; set; }
    public string parcelType { get; set; }
    public int? serviceType { get; set; }
    public string service { get; set; }
    public string dispatchReminder { get; set; }
    public decimal? originLat { get; set; }
    public decimal? originLon { get; set; }
    public decimal? destLat { get; set; }
    public decimal? destLon { get; set; }
    public bool displayWarning { get; set; }
    public int? score { get; set; }
    public string pickupEta { get; set; }
    public string deliverEta { get; set; }
    public int? totalParcels { get; set; }
    public int? overParcels { get; set; }
    public int? shortParcels { get; set; }
    public int? exceptions { get; set; }
    public OnDemandOrderStatus orderStatus { get; set; } = new OnDemandOrderStatus();
    public OnDemandUserFields userFields { get; set; } = new OnDemandUserFields();
    public bool dispatchFlag { get; set; }
    public int attachments { get; set; }
    public string bol { get; set; }
    public string masterBol { get; set; }
    public decimal? flightManifestId { get; set; }
    public string batch { get; set; }
    public byte? orderCount { get; set; }
    public int? dispatchWarningMinutes { get; set; }
    public string accountKey { get; set; }
    public int? vehicleId { get; set; }
    public string vehicleDescription { get; set; }
    public string driverFirstName { get; set; }
    public string driverLastName { get; set; }
    public DateTime? createdWhen { get; set; }
    public string zipForTimezone { get; set; }
    public bool isFutureOrder { get; set; }
    /// <summary>
    /// Only the delivered timestamp counts here, which is stricter than isDelivered;
    /// destinationStatus uses this one.
    /// </summary>
    public bool isComplete => orderStatus.delivered.HasValue;
    /// <summary>
    /// Picked-up or delivered orders count as confirmed even without a confirmed timestamp, so the
    /// status getters never report UNCONFIRMED for them.
    /// </summary>
    public bool isConfirmed => orderStatus.confirmed.HasValue || isPickedUp || isDelivered;
    public bool isPickedUp => orderStatus.pickedUp.HasValue || isDelivered;
    /// <summary>
    /// Any one of four signals marks delivery: a delivered or atDestination timestamp, a non-empty
    /// pod, or verifiedForBilling, so an order only at its destination is delivered but not
    /// complete.
    /// </summary>
    public bool isDelivered => orderStatus.delivered.HasValue || orderStatus.atDestination.HasValue || !LordeVan.Utilities.General.Extensions.EnumerableExtensions.IsNullOrEmpty<char>(orderStatus.pod) || orderStatus.verifiedForBilling.HasValue;

    public ORDER_STATUS? originStatus
    {
      get
      {
        // ToUniversalTime treats a Local or Unspecified Kind as machine-local time; the zip comes
        // from the Canada helper, and a null helper result passes a null zip.
        var localTimeWithClientTimezone = TimezoneService.GetLocalTimeFromUtc(this.serverTime.ToUniversalTime(), AddressUtility.UnformatZipFromCanadaIfApplicable(zipForTimezone, null)?.zip);
        // 1899-12-30 is the OLE Automation base date; subtracting it from pickupWarning gives the
        // warning length in seconds below.
        var oaDate = new DateTime(1899, 12, 30);

        // Checks run top to bottom and the first match wins, so a future order is EARLY whatever
        // its timestamps, and an unconfirmed one is UNCONFIRMED before any time is compared.
        if (this.isFutureOrder)
        {
          return ORDER_STATUS.EARLY;
        }
        else if (!this.isConfirmed)
        {
          return ORDER_STATUS.UNCONFIRMED;
        }
        else if (this.isPickedUp)
        {
          // isPickedUp also covers delivered orders, so every order past pickup reports COMPLETED
          // for the origin.
          return ORDER_STATUS.COMPLETED;
        }
        else if (this.orderStatus.atOrigin != null)
        {
          return ORDER_STATUS.ARRIVED;
        }
        else if (localTimeWithClientTimezone > this.readyTimeTo)
        {
          // A null readyTimeTo makes this and the next lifted comparison false, skipping LATE and
          // ALMOST_LATE.
          return ORDER_STATUS.LATE;
        }
        else if (localTimeWithClientTimezone > this.readyTimeTo?.AddSeconds(-1 * (this.pickupWarning - oaDate).TotalSeconds))
        {
          // With readyTimeTo 14:00 and a 15-minute warning, local times after 13:45 up to 14:00
          // give ALMOST_LATE; later times already matched LATE.
          return ORDER_STATUS.ALMOST_LATE;
        }
        else if (localTimeWithClientTimezone >= this.readyTimeFrom)
        {
          // Reached only before the late threshold, so with readyTimeFrom 13:00 and the numbers
          // above READY runs from 13:00 through 13:45.
          return ORDER_STATUS.READY;
        }
        else if (localTimeWithClientTimezone >= this.readyTimeFrom.Value.AddSeconds(-1 * (this.pickupWarning - oaDate).TotalSeconds))
        {
          // Covers the warning period before readyTimeFrom: with a 15-minute warning and
          // readyTimeFrom 13:00, from 12:45 to just before 13:00.
          return ORDER_STATUS.ALMOST_READY;
        }
        else if (localTimeWithClientTimezone < this.readyTimeFrom)
        {
          return ORDER_STATUS.NOT_READY;
        }

        return null;
      }
    }

    public ORDER_STATUS? destinationStatus
    {
      get
      {
        // Same conversion and check order as originStatus, but against the due window and
        // deliveryWarning.
        var localTimeWithClientTimezone =
          TimezoneService.GetLocalTimeFromUtc(this.serverTime.ToUniversalTime(), AddressUtility.UnformatZipFromCanadaIfApplicable(zipForTimezone, null)?.zip);
        var oaDate = new DateTime(1899, 12, 30);

        if (this.isFutureOrder)
        {
          return ORDER_STATUS.EARLY;
        }
        else if (!this.isConfirmed)
        {
          return ORDER_STATUS.UNCONFIRMED;
        }
        else if (this.isComplete)
        {
          // Uses isComplete, so an order only at its destination falls through to ARRIVED:
          // atDestination makes isDelivered and so isConfirmed true while delivered stays null.
          return ORDER_STATUS.COMPLETED;
        }
        else if (this.orderStatus.atDestination != null)
        {
          return ORDER_STATUS.ARRIVED;
        }
        else if (localTimeWithClientTimezone > this.dueTimeTo)
        {
          return ORDER_STATUS.LATE;
        }
        else if (localTimeWithClientTimezone > this.dueTimeTo?.AddSeconds(-1 * (this.deliveryWarning - oaDate).TotalSeconds))
        {
          return ORDER_STATUS.ALMOST_LATE;
        }
        else if (localTimeWithClientTimezone >= this.dueTimeFrom)
        {
          return ORDER_STATUS.READY;
        }
        else if (localTimeWithClientTimezone >= this.dueTimeFrom.Value.AddSeconds(-1 * (this.deliveryWarning - oaDate).TotalSeconds))
        {
          return ORDER_STATUS.ALMOST_READY;
        }
        else if (localTimeWithClientTimezone < this.dueTimeFrom)
        {
          return ORDER_STATUS.NOT_READY;
        }

        return null;
      }
    }
  }
}
