/*
 * Recurring order model: an OrderBase whose id maps to OrderID in tblOrderRecurring, with flight
 * manifest id and route columns, plus its list type.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.Utilities;
  using LordeVan.MiddleTier.Utilities.Attributes;
  using System.Collections.Generic;
  using System.ComponentModel.DataAnnotations;

  public class RecurringOrders : SyradexList<RecurringOrder>
  {
    public RecurringOrders() { }
    public RecurringOrders(IEnumerable<RecurringOrder> recurringOrders) : base(recurringOrders) { }
  }

  public class RecurringOrder : OrderBase
  {
    public RecurringOrder() { }

    /// <summary>
    /// Overrides the base id only to attach this column, table and 19,2 precision, and keeps plain
    /// auto-property storage for get and set.
    /// </summary>
    [Metadata(columnName = "OrderID", tableName = "tblOrderRecurring")]
    [PrecisionAndScale(19, 2)]
    public override decimal? id
    {
      get; set;
    }

    [Metadata(columnName = "FlightManifestId")]
    [PrecisionAndScale(19, 2)]
    public decimal? flightManifestId
    {
      get;
      set;
    }

    [Metadata(columnName = "Route")]
    [StringLength(50)]
    public string route
    {
      get; set;
    }
  }
}
