namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.Utilities;
  using System.ComponentModel.DataAnnotations;
  using System.Collections.Generic;

  /// <summary>
  /// A collection of <see cref="OrderTypeTranslation"/> objects.
  /// </summary>
  public class OrderTypeTranslations : SyradexList<OrderTypeTranslation>
  {
    public OrderTypeTranslations() { }
    public OrderTypeTranslations(IEnumerable<OrderTypeTranslation> orderTypeTranslations) : base(orderTypeTranslations) { }
  }

  /// <summary>
  /// A translation for an order type.
  /// </summary>
  public class OrderTypeTranslation : SyradexBase
  {
    /// <summary>
    /// Property names map straight to columns. Only translation names the table, and orderTypeId
    /// must match an existing row in tblOrderTypes.
    /// </summary>
    public OrderTypeTranslation() { }

    /// <summary>
    /// The ID of the order type.
    /// </summary>
    [Metadata(columnName = "OrderTypeID", fkTableName = "tblOrderTypes", fkColumnName = "OrderTypeID")]
    [Required]
    public int orderTypeId { get; set; }

    /// <summary>
    /// The translation of the order type.
    /// </summary>
    [Metadata(columnName = "Translation", tableName = "tblOrderTypeTranslations")]
    [Required]
    [StringLength(100)]
    public string translation { get; set; }
  }
}
