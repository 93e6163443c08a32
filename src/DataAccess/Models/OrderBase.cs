/*
 * Declares the abstract base shared by order models, inheriting SyradexBase and adding the fields
 * an order row carries plus related objects. Most scalar properties carry Metadata naming a
 * database column, some adding a foreign-key table and column or an enum type, while
 * DataAnnotations attributes set Required and maximum-length rules. The related lists, addresses,
 * parcel type and charges are marked isExcluded and name no column. Two lock-holder strings
 * default to empty, and helper methods turn a null value back into empty. Subclasses can override
 * id to attach their own column metadata.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.Enums;
  using LordeVan.MiddleTier.Utilities;
  using LordeVan.MiddleTier.Utilities.Attributes;
  using System;
  using System.ComponentModel.DataAnnotations;

  public abstract class OrderBase : SyradexBase
  {
    /// <summary>
    /// A list of Parcels associated with this order.
    /// </summary>
    [Metadata(isExcluded = true)]
    public Parcels parcels
    {
      // Starts as an empty list, as do items and drivers below, so callers can add to them without
      // a null check unless they are assigned null.
      get; set;
    } = new Parcels();

    /// <summary>
    /// A list of parcel items associated with this order.
    /// </summary>
    [Metadata(isExcluded = true)]
    public OrderItems items
    {
      get; set;
    } = new OrderItems();

    /// <summary>
    /// A list of on demand drivers associated with this order.
    /// </summary>
    [Metadata(isExcluded = true)]
    public OnDemandDrivers drivers
    {
      get; set;
    } = new OnDemandDrivers();

    /// <summary>
    /// The origin address of the order.
    /// </summary>
    [Metadata(isExcluded = true)]
    public Address origin
    {
      get; set;
    } = new Address();

    /// <summary>
    /// The destination address of the order.
    /// </summary>
    [Metadata(isExcluded = true)]
    public Address destination
    {
      get; set;
    } = new Address();

    /// <summary>
    /// Starts as a new ParcelType instance rather than null, like the addresses above.
    /// </summary>
    [Metadata(isExcluded = true)]
    public ParcelType parcelType
    {
      get;
      set;
    } = new ParcelType();

    /// <summary>
    /// The total charge of the order. This value is not persisted to the database.
    /// </summary>
    [Metadata(isExcluded = true)]
    public decimal? charges
    {
      get; set;
    }

    /// <summary>
    /// The unique order ID.
    /// </summary>
    public virtual decimal? id
    {
      // Virtual and without Metadata here; RecurringOrder overrides it to add the OrderID column
      // of tblOrderRecurring and a 19,2 precision.
      get; set;
    }

    /// <summary>
    /// Required on a non-nullable int always passes, since the value can't be null; the foreign-key
    /// metadata points this at CustID in tblCustomer.
    /// </summary>
    [Metadata(columnName = "CustID", fkTableName = "tblCustomer", fkColumnName = "CustID")]
    [Required]
    public int custId
    {
      get; set;
    }

    /// <summary>
    /// Carries an enum type but no column name, unlike most scalar fields here.
    /// </summary>
    [Metadata(enumType = typeof(OrderEnums.ORDER_STATUS))]
    public OrderEnums.ORDER_STATUS? status
    {
      get; set;
    }

    [Metadata(columnName = "Caller")]
    [StringLength(50)]
    public string caller
    {
      get; set;
    }

    /// <summary>
    /// AllowEmptyStrings lets the empty default pass Required, so validation fails only when the
    /// value is set to null; StringLength caps it at 50 characters.
    /// </summary>
    [Metadata(columnName = "RateLockedBy")]
    [Required(AllowEmptyStrings = true)]
    [StringLength(50)]
    public string rateLockedBy
    {
      get; set;
    } = string.Empty;

    [Metadata(columnName = "CustomerBillingGroup")]
    [StringLength(50)]
    public string customerBillingGroup
    {
      get; set;
    }

    [Metadata(columnName = "CSR")]
    [StringLength(50)]
    public string csr
    {
      get; set;
    }

    [Metadata(columnName = "OrderDate")]
    public DateTime? orderDate
    {
      get; set;
    }

    [Metadata(columnName = "ReadyTimeFrom")]
    public DateTime? readyTimeFrom
    {
      get; set;
    }

    [Metadata(columnName = "ReadyTimeTo")]
    public DateTime? readyTimeTo
    {
      get; set;
    }

    [Metadata(columnName = "DueTimeFrom")]
    public DateTime? dueTimeFrom
    {
      get; set;
    }

    [Metadata(columnName = "DueTimeTo")]
    public DateTime? dueTimeTo
    {
      get; set;
    }

    [Metadata(columnName = "Reference1")]
    [StringLength(50)]
    public string reference1
    {
      get; set;
    }

    [Metadata(columnName = "Reference2")]
    [StringLength(50)]
    public string reference2
    {
      get; set;
    }

    [Metadata(columnName = "Pieces")]
    public int? pieces
    {
      get; set;
    }

    /// <summary>
    /// Int16 limits each parcel dimension to the range -32768 through 32767, or null.
    /// </summary>
    [Metadata(columnName = "ParcelLength")]
    public Int16? parcelLength
    {
      get; set;
    }

    [Metadata(columnName = "ParcelWidth")]
    public Int16? parcelWidth
    {
      get; set;
    }

    [Metadata(columnName = "ParcelHeight")]
    public Int16? parcelHeight
    {
      get; set;
    }

    [Metadata(columnName = "Weight")]
    public int? weight
    {
      get; set;
    }

    /// <summary>
    /// Non-nullable, so an order left unset carries orderType 0; the foreign-key metadata ties it
    /// to OrderTypeID in tblOrderTypes.
    /// </summary>
    [Metadata(columnName = "OrderType", fkTableName = "tblOrderTypes", fkColumnName = "OrderTypeID")]
    public int orderType
    {
      get; set;
    }

    [Metadata(columnName = "SpecialInst")]
    [StringLength(2000)]
    public string specialInst
    {
      get; set;
    }

    [Metadata(columnName = "Distance")]
    [PrecisionAndScale(15)]
    public double? distance
    {
      get; set;
    }

    [Metadata(columnName = "Contract")]
    public int? contract
    {
      get; set;
    }

    [Metadata(columnName = "RouteStop")]
    [StringLength(50)]
    public string routeStop
    {
      get; set;
    }

    [Metadata(columnName = "IsParent")]
    [Required]
    public bool isParent
    {
      get; set;
    }

    /// <summary>
    /// The 1200-character limit applies to the whole string, and MultiEmailOrPhone adds a further
    /// validation attribute on top of it.
    /// </summary>
    [Metadata(columnName = "EmailPod")]
    [StringLength(1200)]
    [MultiEmailOrPhone]
    public string emailPod
    {
      get; set;
    }

    [Metadata(columnName = "Workstation")]
    [StringLength(50)]
    public string workstation
    {
      get; set;
    }

    [Metadata(columnName = "Tag")]
    [StringLength(50)]
    public string tag
    {
      get; set;
    }

    /// <summary>
    /// Each weekday field holds an ORDER_WEEKDAY value or null, with enumType recording the enum
    /// used for the column.
    /// </summary>
    [Metadata(columnName = "ReadyToDay", enumType = typeof(OrderEnums.ORDER_WEEKDAY))]
    public OrderEnums.ORDER_WEEKDAY? readyToDay
    {
      get; set;
    }

    [Metadata(columnName = "DueFromDay", enumType = typeof(OrderEnums.ORDER_WEEKDAY))]
    public OrderEnums.ORDER_WEEKDAY? dueFromDay
    {
      get; set;
    }

    [Metadata(columnName = "DueToDay", enumType = typeof(OrderEnums.ORDER_WEEKDAY))]
    public OrderEnums.ORDER_WEEKDAY? dueToDay
    {
      get; set;
    }

    /// <summary>
    /// The created and updated fields carry only length limits and no Metadata column name.
    /// </summary>
    [StringLength(50)]
    public string createdBy
    {
      get; set;
    }

    public DateTime? createdWhen
    {
      get; set;
    }

    [StringLength(50)]
    public string updatedBy
    {
      get; set;
    }

    public DateTime? updatedWhen
    {
      get; set;
    }

    [Metadata(columnName = "CCXML")]
    [StringLength(500)]
    public string ccxml
    {
      get; set;
    }

    /// <summary>
    /// Returns string.Empty when rateLockedBy is null, otherwise the stored value, and is marked
    /// isExcluded like the other non-column members.
    /// </summary>
    [Metadata(isExcluded = true)]
    public string GetRateLockedByOrDefault() => rateLockedBy == null ? string.Empty : rateLockedBy;

    /// <summary>
    /// Non-nullable enum, so Required always passes and an unset order holds the value 0.
    /// </summary>
    [Metadata(columnName = "SettlementStatus", enumType = typeof(OrderEnums.SETTLEMENT_STATUS))]
    [Required]
    public OrderEnums.SETTLEMENT_STATUS settlementStatus
    {
      get; set;
    }

    [Metadata(columnName = "EmailPODChecked")]
    [Required]
    public bool emailPodChecked
    {
      get; set;
    }

    [Metadata(columnName = "EmailPOPChecked")]
    [Required]
    public bool emailPopChecked
    {
      get; set;
    }

    [Metadata(columnName = "EmailOrderConfirmationChecked")]
    [Required]
    public bool emailOrderConfirmationChecked
    {
      get; set;
    }

    [Metadata(columnName = "ServiceType")]
    public int? serviceType
    {
      get; set;
    }

    /// <summary>
    /// Same null-to-empty rule as GetRateLockedByOrDefault, applied to driverPayLockedBy declared
    /// just below.
    /// </summary>
    [Metadata(isExcluded = true)]
    public string GetDriverPayLockedByOrDefault() => driverPayLockedBy == null ? string.Empty : driverPayLockedBy;

    [Metadata(columnName = "DriverPayLockedBy")]
    [Required(AllowEmptyStrings = true)]
    [StringLength(50)]
    public string driverPayLockedBy { get; set; } = string.Empty;

    /// <summary>
    /// A byte here, 0 to 255, while DispatchOrder exposes its dispatchFlag as a bool.
    /// </summary>
    [Metadata(columnName = "DispatchFlag")]
    [Required]
    public byte dispatchFlag
    {
      get; set;
    }

    [Metadata(columnName = "BOL")]
    [StringLength(50)]
    public string bol
    {
      get; set;
    }

    [Metadata(columnName = "MasterBOL")]
    [StringLength(50)]
    public string masterBol
    {
      get; set;
    }

    [Metadata(columnName = "Manifest1")]
    [StringLength(50)]
    public string manifest1
    {
      get; set;
    }

    [Metadata(columnName = "Manifest2")]
    [StringLength(50)]
    public string manifest2
    {
      get; set;
    }

    [Metadata(columnName = "Manifest3")]
    [StringLength(50)]
    public string manifest3
    {
      get; set;
    }

    [Metadata(columnName = "EnsendaDeliveryIdentifier")]
    [StringLength(50)]
    public string ensendaDeliveryIdentifier
    {
      get; set;
    }

    [Metadata(columnName = "EnsendaDeliveryLegIdentifier")]
    [StringLength(50)]
    public string ensendaDeliveryLegIdentifier
    {
      get; set;
    }

    [Metadata(columnName = "InetUserID")]
    [StringLength(50)]
    public string inetUserId
    {
      get; set;
    }

    /// <summary>
    /// byte? keeps the count within 0 to 255, or null.
    /// </summary>
    [Metadata(columnName = "OrderCount")]
    public byte? orderCount
    {
      get; set;
    }

    [Metadata(columnName = "Barcode2D")]
    [StringLength(2700)]
    public string barcode2d
    {
      get; set;
    }

    [Metadata(columnName = "CreditCardToken")]
    [StringLength(20)]
    public string creditCardToken
    {
      get; set;
    }

    [Metadata(columnName = "CreditCardTokenDate")]
    public DateTime? creditCardTokenDate
    {
      get; set;
    }

    [Metadata(columnName = "CreditCardType")]
    public int? creditCardType
    {
      get; set;
    }

    /// <summary>
    /// A byte array with no Metadata or validation attributes, left null until set.
    /// </summary>
    public byte[] rowVersion
    {
      get;
      set;
    }
  }
}
