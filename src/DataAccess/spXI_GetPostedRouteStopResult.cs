/*
 * Holds one row of a result set as LINQ to SQL materializes it, with one private field per column
 * and one public property per field. Each ColumnAttribute names its backing field through Storage,
 * so when rows are read LINQ to SQL writes the field directly and the property setters do not run.
 * The setters only matter for code that changes an object afterwards. Every property reads or
 * writes only its own field, so instances share no state and no call order is needed. The class
 * carries no Table attribute and raises no change events, so nothing in it tracks or reports edits
 * made through the setters.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// LINQ to SQL matches result columns to members by member name when ColumnAttribute gives no
	/// Name, so renaming a property here without adding Name to its attribute would leave that
	/// column unmapped. The order of fields and properties has no effect on the mapping.
	/// </summary>
	public class spXI_GetPostedRouteStopResult
	{
		
		private System.Nullable<System.DateTime> _CompletedTime;
		
		/// <summary>
		/// A plain int rather than Nullable&lt;int&gt; because its column is declared NOT NULL; a
		/// new object holds 0 here until a row fills it, so 0 cannot tell an unloaded object from a
		/// real key of 0.
		/// </summary>
		private int _PKID;
		
		private System.Nullable<int> _ContractStopID;
		
		private System.Nullable<decimal> _StampID;
		
		/// <summary>
		/// Non-nullable like _PKID, so an object not filled from a row reads DateTime.MinValue here
		/// rather than null.
		/// </summary>
		private System.DateTime _PostDate;
		
		private int _BillingStatus;
		
		private int _SettlementStatus;
		
		private string _BillingGroup;
		
		private string _RouteID;
		
		private System.Nullable<int> _Sequence;
		
		private bool _OverRideCommission;
		
		private System.Nullable<int> _Pieces;
		
		private System.Nullable<int> _Weight;
		
		private string _Reference1;
		
		private string _Reference2;
		
		private System.Nullable<decimal> _Rate;
		
		private System.Nullable<decimal> _Settlement;
		
		private System.Nullable<int> _DriverID;
		
		private System.Nullable<int> _InvoiceBatch;
		
		private System.Nullable<decimal> _InvoiceNumber;
		
		private string _Name;
		
		private string _Address;
		
		private string _City;
		
		private string _State;
		
		private string _Zip;
		
		private string _Plus4;
		
		private System.Nullable<byte> _StopType;
		
		private System.Nullable<byte> _Validated;
		
		private System.Nullable<decimal> _PiecesCharge;
		
		private System.Nullable<decimal> _WeightCharge;
		
		private int _CustID;
		
		/// <summary>
		/// A separate column from _CompletedTime with its own storage; the two can hold different
		/// values and nothing in this class keeps them in step.
		/// </summary>
		private System.Nullable<System.DateTime> _CompletedTime1;
		
		private string _POD;
		
		private System.Nullable<decimal> _MiscQty1;
		
		private System.Nullable<decimal> _MiscQty2;
		
		private System.Nullable<int> _MiscItem1;
		
		private System.Nullable<int> _MiscItem2;
		
		private System.Nullable<decimal> _MiscCharge1;
		
		private System.Nullable<decimal> _MiscCharge2;
		
		private System.Nullable<int> _ContractID;
		
		private string _StopNotes;
		
		private System.Nullable<byte> _StopClass;
		
		private string _UpdatedBy;
		
		private System.Nullable<byte> _OverRideDetail;
		
		private string _CurrentLongRemarks;
		
		private string _CurrentShortRemarks;
		
		private System.Nullable<int> _RouteSurchargeItem;
		
		private System.Nullable<decimal> _RouteSurchargePrice;
		
		private System.Nullable<System.DateTime> _StopTimePreferredOverride;
		
		private System.Nullable<decimal> _Lat;
		
		private System.Nullable<decimal> _Lon;
		
		private System.Nullable<byte> _CompletionType;
		
		private bool _IsActive;
		
		private System.Nullable<int> _ImportPKID;
		
		private string _UserField1;
		
		private string _UserField2;
		
		private string _UserField3;
		
		private string _UserField4;
		
		private string _UserField5;
		
		private string _UserField6;
		
		private System.Nullable<System.DateTime> _ETA;
		
		private string _EmailPod;
		
		private System.Nullable<System.DateTime> _StopTimeMin;
		
		private System.Nullable<System.DateTime> _StopTimeMax;
		
		private System.Nullable<System.DateTime> _ArrivalTime;
		
		private System.Nullable<System.DateTime> _UpdatedWhen;
		
		private string _XMobileSecondaryLookup;
		
		private string _CustomerRouteID;
		
		private string _CustomerStopID;
		
		private string _CustomerAccountID;
		
		private System.Nullable<bool> _IsParent;
		
		private System.Nullable<int> _ParentStop;
		
		private System.Nullable<int> _OverrideGLAccountID;
		
		private System.Nullable<System.DateTime> _OriginalPostDate;
		
		private System.Nullable<decimal> _BookedAmount;
		
		/// <summary>
		/// Starts as null in a new object even though its column is NOT NULL, because Binary is a
		/// reference type and gets no value until a row is read.
		/// </summary>
		private System.Data.Linq.Binary _Timestamp;
		
		private string _CSLongRemarks;
		
		private string _CSShortRemarks;
		
		private string _SurchargeItem;
		
		private System.Nullable<decimal> _CustomerRouteSurchargeAdjustment;
		
		private string _POD1;
		
		private System.Nullable<int> _Pieces1;
		
		private System.Nullable<int> _Weight1;
		
		private string _TimeZone;
		
		/// <summary>
		/// Kept parameterless so LINQ to SQL can create the object before writing each column into
		/// its field. Every field starts at its type default: null for strings, Nullable values and
		/// Binary, and 0 or false for the rest.
		/// </summary>
		public spXI_GetPostedRouteStopResult()
		{
		}



		/// <summary>
		/// Each setter in this class follows the same pattern. The lifted != on
		/// Nullable&lt;DateTime&gt; treats two nulls as equal, so assigning null over null, or a
		/// value over the same value, skips the write, while null against a value counts as a
		/// change. SQL datetime keeps time only to about three-hundredths-of-a-second steps, so a
		/// value set here with finer ticks may not equal what the column later returns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompletedTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> CompletedTime
		{
			get
			{
				return this._CompletedTime;
			}
			set
			{
				if ((this._CompletedTime != value))
				{
					this._CompletedTime = value;
				}
			}
		}
		
		/// <summary>
		/// Int NOT NULL maps to int, which cannot hold a database NULL, so loading relies on the
		/// column always having a value in every returned row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", DbType="Int NOT NULL")]
		public int PKID
		{
			get
			{
				return this._PKID;
			}
			set
			{
				if ((this._PKID != value))
				{
					this._PKID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractStopID", DbType="Int")]
		public System.Nullable<int> ContractStopID
		{
			get
			{
				return this._ContractStopID;
			}
			set
			{
				if ((this._ContractStopID != value))
				{
					this._ContractStopID = value;
				}
			}
		}
		
		/// <summary>
		/// Decimal(19,2) allows 17 digits before the point and 2 after. For example, 12345.67 fits
		/// as is, while 12345.678 would be rounded by the column; the setter itself keeps whatever
		/// decimal it is given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StampID", DbType="Decimal(19,2)")]
		public System.Nullable<decimal> StampID
		{
			get
			{
				return this._StampID;
			}
			set
			{
				if ((this._StampID != value))
				{
					this._StampID = value;
				}
			}
		}
		
		/// <summary>
		/// Mapped to non-nullable DateTime because the column is NOT NULL; the setter compares full
		/// DateTime values, so the same instant with a different Kind still counts as equal and is
		/// skipped.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostDate", DbType="DateTime NOT NULL")]
		public System.DateTime PostDate
		{
			get
			{
				return this._PostDate;
			}
			set
			{
				if ((this._PostDate != value))
				{
					this._PostDate = value;
				}
			}
		}
		
		/// <summary>
		/// A bare int with no enum or range check, so the setter accepts any int, including
		/// negatives. The same holds for SettlementStatus below.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingStatus", DbType="Int NOT NULL")]
		public int BillingStatus
		{
			get
			{
				return this._BillingStatus;
			}
			set
			{
				if ((this._BillingStatus != value))
				{
					this._BillingStatus = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SettlementStatus", DbType="Int NOT NULL")]
		public int SettlementStatus
		{
			get
			{
				return this._SettlementStatus;
			}
			set
			{
				if ((this._SettlementStatus != value))
				{
					this._SettlementStatus = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingGroup", DbType="VarChar(50)")]
		public string BillingGroup
		{
			get
			{
				return this._BillingGroup;
			}
			set
			{
				if ((this._BillingGroup != value))
				{
					this._BillingGroup = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false tells LINQ to SQL the column never holds NULL, yet this setter still
		/// accepts null because it only compares and assigns. VarChar(10) describes the column, not
		/// the property, so an eleven-character string is kept here unchanged.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteID", DbType="VarChar(10) NOT NULL", CanBeNull=false)]
		public string RouteID
		{
			get
			{
				return this._RouteID;
			}
			set
			{
				if ((this._RouteID != value))
				{
					this._RouteID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sequence", DbType="Int")]
		public System.Nullable<int> Sequence
		{
			get
			{
				return this._Sequence;
			}
			set
			{
				if ((this._Sequence != value))
				{
					this._Sequence = value;
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL maps to plain bool, so an object not loaded from a row reads false here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverRideCommission", DbType="Bit NOT NULL")]
		public bool OverRideCommission
		{
			get
			{
				return this._OverRideCommission;
			}
			set
			{
				if ((this._OverRideCommission != value))
				{
					this._OverRideCommission = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable&lt;int&gt; because the column allows NULL; null here means the row had no
		/// value, which is different from a count of 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="Int")]
		public System.Nullable<int> Pieces
		{
			get
			{
				return this._Pieces;
			}
			set
			{
				if ((this._Pieces != value))
				{
					this._Pieces = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="Int")]
		public System.Nullable<int> Weight
		{
			get
			{
				return this._Weight;
			}
			set
			{
				if ((this._Weight != value))
				{
					this._Weight = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference1", DbType="VarChar(50)")]
		public string Reference1
		{
			get
			{
				return this._Reference1;
			}
			set
			{
				if ((this._Reference1 != value))
				{
					this._Reference1 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference2", DbType="VarChar(50)")]
		public string Reference2
		{
			get
			{
				return this._Reference2;
			}
			set
			{
				if ((this._Reference2 != value))
				{
					this._Reference2 = value;
				}
			}
		}
		
		/// <summary>
		/// SQL Server money keeps four decimal places, so a value such as 1.23456 is held as 1.2346
		/// by the column. Null means the row carried no rate at all, which is distinct from 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Rate", DbType="Money")]
		public System.Nullable<decimal> Rate
		{
			get
			{
				return this._Rate;
			}
			set
			{
				if ((this._Rate != value))
				{
					this._Rate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Settlement", DbType="Money")]
		public System.Nullable<decimal> Settlement
		{
			get
			{
				return this._Settlement;
			}
			set
			{
				if ((this._Settlement != value))
				{
					this._Settlement = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverID", DbType="Int")]
		public System.Nullable<int> DriverID
		{
			get
			{
				return this._DriverID;
			}
			set
			{
				if ((this._DriverID != value))
				{
					this._DriverID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InvoiceBatch", DbType="Int")]
		public System.Nullable<int> InvoiceBatch
		{
			get
			{
				return this._InvoiceBatch;
			}
			set
			{
				if ((this._InvoiceBatch != value))
				{
					this._InvoiceBatch = value;
				}
			}
		}
		
		/// <summary>
		/// Uses the same Decimal(19,2) shape as StampID, so two fractional digits are all the
		/// column keeps, even though the CLR decimal here can carry more.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InvoiceNumber", DbType="Decimal(19,2)")]
		public System.Nullable<decimal> InvoiceNumber
		{
			get
			{
				return this._InvoiceNumber;
			}
			set
			{
				if ((this._InvoiceNumber != value))
				{
					this._InvoiceNumber = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(50)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this._Name = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address", DbType="VarChar(50)")]
		public string Address
		{
			get
			{
				return this._Address;
			}
			set
			{
				if ((this._Address != value))
				{
					this._Address = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="VarChar(50)")]
		public string City
		{
			get
			{
				return this._City;
			}
			set
			{
				if ((this._City != value))
				{
					this._City = value;
				}
			}
		}
		
		/// <summary>
		/// Char(3) is fixed-length, so a two-letter value such as "OH" comes back padded as "OH ".
		/// Because the setter compares strings ordinally, assigning "OH" over "OH " counts as a
		/// change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="Char(3)")]
		public string State
		{
			get
			{
				return this._State;
			}
			set
			{
				if ((this._State != value))
				{
					this._State = value;
				}
			}
		}
		
		/// <summary>
		/// Fixed-length like State: a full five-character value comes back unpadded, while "123"
		/// would return as "123  " with two trailing spaces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Zip", DbType="Char(5)")]
		public string Zip
		{
			get
			{
				return this._Zip;
			}
			set
			{
				if ((this._Zip != value))
				{
					this._Zip = value;
				}
			}
		}
		
		/// <summary>
		/// Char(4) pads the same way, so code joining Zip and Plus4 sees trailing spaces whenever a
		/// stored value is shorter than four characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Plus4", DbType="Char(4)")]
		public string Plus4
		{
			get
			{
				return this._Plus4;
			}
			set
			{
				if ((this._Plus4 != value))
				{
					this._Plus4 = value;
				}
			}
		}
		
		/// <summary>
		/// TinyInt maps to byte, so any value read here lies between 0 and 255, or is null when the
		/// column is empty.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopType", DbType="TinyInt")]
		public System.Nullable<byte> StopType
		{
			get
			{
				return this._StopType;
			}
			set
			{
				if ((this._StopType != value))
				{
					this._StopType = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Validated", DbType="TinyInt")]
		public System.Nullable<byte> Validated
		{
			get
			{
				return this._Validated;
			}
			set
			{
				if ((this._Validated != value))
				{
					this._Validated = value;
				}
			}
		}
		
		/// <summary>
		/// Money column like Rate, kept to four decimal places; WeightCharge below has the same
		/// shape.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PiecesCharge", DbType="Money")]
		public System.Nullable<decimal> PiecesCharge
		{
			get
			{
				return this._PiecesCharge;
			}
			set
			{
				if ((this._PiecesCharge != value))
				{
					this._PiecesCharge = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WeightCharge", DbType="Money")]
		public System.Nullable<decimal> WeightCharge
		{
			get
			{
				return this._WeightCharge;
			}
			set
			{
				if ((this._WeightCharge != value))
				{
					this._WeightCharge = value;
				}
			}
		}
		
		/// <summary>
		/// Another NOT NULL int, so an object that was never filled reads 0 here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustID", DbType="Int NOT NULL")]
		public int CustID
		{
			get
			{
				return this._CustID;
			}
			set
			{
				if ((this._CustID != value))
				{
					this._CustID = value;
				}
			}
		}
		
		/// <summary>
		/// A distinct column from CompletedTime, mapped through its own field _CompletedTime1;
		/// setting one never changes the other.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompletedTime1", DbType="DateTime")]
		public System.Nullable<System.DateTime> CompletedTime1
		{
			get
			{
				return this._CompletedTime1;
			}
			set
			{
				if ((this._CompletedTime1 != value))
				{
					this._CompletedTime1 = value;
				}
			}
		}
		
		/// <summary>
		/// POD1 further down is a separate column with its own field; the two are not linked in
		/// this class.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_POD", DbType="VarChar(50)")]
		public string POD
		{
			get
			{
				return this._POD;
			}
			set
			{
				if ((this._POD != value))
				{
					this._POD = value;
				}
			}
		}
		
		/// <summary>
		/// Mapped as money like the charge columns, so quantities here also keep four decimal
		/// places; for example, 2.5 is held as 2.5000 by the column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscQty1", DbType="Money")]
		public System.Nullable<decimal> MiscQty1
		{
			get
			{
				return this._MiscQty1;
			}
			set
			{
				if ((this._MiscQty1 != value))
				{
					this._MiscQty1 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscQty2", DbType="Money")]
		public System.Nullable<decimal> MiscQty2
		{
			get
			{
				return this._MiscQty2;
			}
			set
			{
				if ((this._MiscQty2 != value))
				{
					this._MiscQty2 = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable int, compared with the lifted != like the other Nullable properties, so null
		/// over null is a no-op.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscItem1", DbType="Int")]
		public System.Nullable<int> MiscItem1
		{
			get
			{
				return this._MiscItem1;
			}
			set
			{
				if ((this._MiscItem1 != value))
				{
					this._MiscItem1 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscItem2", DbType="Int")]
		public System.Nullable<int> MiscItem2
		{
			get
			{
				return this._MiscItem2;
			}
			set
			{
				if ((this._MiscItem2 != value))
				{
					this._MiscItem2 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscCharge1", DbType="Money")]
		public System.Nullable<decimal> MiscCharge1
		{
			get
			{
				return this._MiscCharge1;
			}
			set
			{
				if ((this._MiscCharge1 != value))
				{
					this._MiscCharge1 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscCharge2", DbType="Money")]
		public System.Nullable<decimal> MiscCharge2
		{
			get
			{
				return this._MiscCharge2;
			}
			set
			{
				if ((this._MiscCharge2 != value))
				{
					this._MiscCharge2 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractID", DbType="Int")]
		public System.Nullable<int> ContractID
		{
			get
			{
				return this._ContractID;
			}
			set
			{
				if ((this._ContractID != value))
				{
					this._ContractID = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false with VarChar(2000) NOT NULL: the column length limits only what the
		/// database holds, and the setter here neither trims nor rejects longer text.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopNotes", DbType="VarChar(2000) NOT NULL", CanBeNull=false)]
		public string StopNotes
		{
			get
			{
				return this._StopNotes;
			}
			set
			{
				if ((this._StopNotes != value))
				{
					this._StopNotes = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopClass", DbType="TinyInt")]
		public System.Nullable<byte> StopClass
		{
			get
			{
				return this._StopClass;
			}
			set
			{
				if ((this._StopClass != value))
				{
					this._StopClass = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedBy", DbType="VarChar(50)")]
		public string UpdatedBy
		{
			get
			{
				return this._UpdatedBy;
			}
			set
			{
				if ((this._UpdatedBy != value))
				{
					this._UpdatedBy = value;
				}
			}
		}
		
		/// <summary>
		/// TinyInt again, so the range is 0 to 255 or null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverRideDetail", DbType="TinyInt")]
		public System.Nullable<byte> OverRideDetail
		{
			get
			{
				return this._OverRideDetail;
			}
			set
			{
				if ((this._OverRideDetail != value))
				{
					this._OverRideDetail = value;
				}
			}
		}
		
		/// <summary>
		/// VarChar(200) describes the column only; this property keeps a longer string unchanged in
		/// memory.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrentLongRemarks", DbType="VarChar(200)")]
		public string CurrentLongRemarks
		{
			get
			{
				return this._CurrentLongRemarks;
			}
			set
			{
				if ((this._CurrentLongRemarks != value))
				{
					this._CurrentLongRemarks = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrentShortRemarks", DbType="VarChar(200)")]
		public string CurrentShortRemarks
		{
			get
			{
				return this._CurrentShortRemarks;
			}
			set
			{
				if ((this._CurrentShortRemarks != value))
				{
					this._CurrentShortRemarks = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteSurchargeItem", DbType="Int")]
		public System.Nullable<int> RouteSurchargeItem
		{
			get
			{
				return this._RouteSurchargeItem;
			}
			set
			{
				if ((this._RouteSurchargeItem != value))
				{
					this._RouteSurchargeItem = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteSurchargePrice", DbType="Money")]
		public System.Nullable<decimal> RouteSurchargePrice
		{
			get
			{
				return this._RouteSurchargePrice;
			}
			set
			{
				if ((this._RouteSurchargePrice != value))
				{
					this._RouteSurchargePrice = value;
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime keeps only whole minutes and has a narrower range than DateTime. Seconds
		/// round to the nearest minute, so 10:15:40 is held by the column as 10:16.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimePreferredOverride", DbType="SmallDateTime")]
		public System.Nullable<System.DateTime> StopTimePreferredOverride
		{
			get
			{
				return this._StopTimePreferredOverride;
			}
			set
			{
				if ((this._StopTimePreferredOverride != value))
				{
					this._StopTimePreferredOverride = value;
				}
			}
		}
		
		/// <summary>
		/// Decimal(9,6) leaves three digits before the point and six after, so -123.456789 fits,
		/// while a seventh fractional digit would be rounded by the column. Lon below uses the same
		/// shape.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lat", DbType="Decimal(9,6)")]
		public System.Nullable<decimal> Lat
		{
			get
			{
				return this._Lat;
			}
			set
			{
				if ((this._Lat != value))
				{
					this._Lat = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lon", DbType="Decimal(9,6)")]
		public System.Nullable<decimal> Lon
		{
			get
			{
				return this._Lon;
			}
			set
			{
				if ((this._Lon != value))
				{
					this._Lon = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompletionType", DbType="TinyInt")]
		public System.Nullable<byte> CompletionType
		{
			get
			{
				return this._CompletionType;
			}
			set
			{
				if ((this._CompletionType != value))
				{
					this._CompletionType = value;
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL maps to bool, so a fresh object reads false here until a row sets it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsActive", DbType="Bit NOT NULL")]
		public bool IsActive
		{
			get
			{
				return this._IsActive;
			}
			set
			{
				if ((this._IsActive != value))
				{
					this._IsActive = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable int; null means the row carried no value, and the setter does not relate this
		/// value to PKID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ImportPKID", DbType="Int")]
		public System.Nullable<int> ImportPKID
		{
			get
			{
				return this._ImportPKID;
			}
			set
			{
				if ((this._ImportPKID != value))
				{
					this._ImportPKID = value;
				}
			}
		}
		
		/// <summary>
		/// Each of the six user fields is an independent VarChar(50) column with its own field;
		/// none is derived from another.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField1", DbType="VarChar(50)")]
		public string UserField1
		{
			get
			{
				return this._UserField1;
			}
			set
			{
				if ((this._UserField1 != value))
				{
					this._UserField1 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField2", DbType="VarChar(50)")]
		public string UserField2
		{
			get
			{
				return this._UserField2;
			}
			set
			{
				if ((this._UserField2 != value))
				{
					this._UserField2 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField3", DbType="VarChar(50)")]
		public string UserField3
		{
			get
			{
				return this._UserField3;
			}
			set
			{
				if ((this._UserField3 != value))
				{
					this._UserField3 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField4", DbType="VarChar(50)")]
		public string UserField4
		{
			get
			{
				return this._UserField4;
			}
			set
			{
				if ((this._UserField4 != value))
				{
					this._UserField4 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField5", DbType="VarChar(50)")]
		public string UserField5
		{
			get
			{
				return this._UserField5;
			}
			set
			{
				if ((this._UserField5 != value))
				{
					this._UserField5 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField6", DbType="VarChar(50)")]
		public string UserField6
		{
			get
			{
				return this._UserField6;
			}
			set
			{
				if ((this._UserField6 != value))
				{
					this._UserField6 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ETA", DbType="DateTime")]
		public System.Nullable<System.DateTime> ETA
		{
			get
			{
				return this._ETA;
			}
			set
			{
				if ((this._ETA != value))
				{
					this._ETA = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EmailPod", DbType="VarChar(200)")]
		public string EmailPod
		{
			get
			{
				return this._EmailPod;
			}
			set
			{
				if ((this._EmailPod != value))
				{
					this._EmailPod = value;
				}
			}
		}
		
		/// <summary>
		/// Like the other SmallDateTime columns, it holds minute precision. Nothing here checks
		/// that StopTimeMin is not later than StopTimeMax, because each is set on its own.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimeMin", DbType="SmallDateTime")]
		public System.Nullable<System.DateTime> StopTimeMin
		{
			get
			{
				return this._StopTimeMin;
			}
			set
			{
				if ((this._StopTimeMin != value))
				{
					this._StopTimeMin = value;
				}
			}
		}
		
		/// <summary>
		/// Holds minute precision; independent of StopTimeMin, and no ordering between the two is
		/// enforced.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimeMax", DbType="SmallDateTime")]
		public System.Nullable<System.DateTime> StopTimeMax
		{
			get
			{
				return this._StopTimeMax;
			}
			set
			{
				if ((this._StopTimeMax != value))
				{
					this._StopTimeMax = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ArrivalTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> ArrivalTime
		{
			get
			{
				return this._ArrivalTime;
			}
			set
			{
				if ((this._ArrivalTime != value))
				{
					this._ArrivalTime = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedWhen", DbType="DateTime")]
		public System.Nullable<System.DateTime> UpdatedWhen
		{
			get
			{
				return this._UpdatedWhen;
			}
			set
			{
				if ((this._UpdatedWhen != value))
				{
					this._UpdatedWhen = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XMobileSecondaryLookup", DbType="VarChar(50)")]
		public string XMobileSecondaryLookup
		{
			get
			{
				return this._XMobileSecondaryLookup;
			}
			set
			{
				if ((this._XMobileSecondaryLookup != value))
				{
					this._XMobileSecondaryLookup = value;
				}
			}
		}
		
		/// <summary>
		/// Declared NOT NULL with CanBeNull=false, as are CustomerStopID and CustomerAccountID
		/// below, but each setter still accepts null in memory.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerRouteID", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string CustomerRouteID
		{
			get
			{
				return this._CustomerRouteID;
			}
			set
			{
				if ((this._CustomerRouteID != value))
				{
					this._CustomerRouteID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerStopID", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string CustomerStopID
		{
			get
			{
				return this._CustomerStopID;
			}
			set
			{
				if ((this._CustomerStopID != value))
				{
					this._CustomerStopID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerAccountID", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string CustomerAccountID
		{
			get
			{
				return this._CustomerAccountID;
			}
			set
			{
				if ((this._CustomerAccountID != value))
				{
					this._CustomerAccountID = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable&lt;bool&gt; gives three states: true, false, or null when the Bit column is
		/// NULL. A null value is neither a parent nor a non-parent here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsParent", DbType="Bit")]
		public System.Nullable<bool> IsParent
		{
			get
			{
				return this._IsParent;
			}
			set
			{
				if ((this._IsParent != value))
				{
					this._IsParent = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable int with no link to any other object here; resolving it to a stop is left to
		/// the caller.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentStop", DbType="Int")]
		public System.Nullable<int> ParentStop
		{
			get
			{
				return this._ParentStop;
			}
			set
			{
				if ((this._ParentStop != value))
				{
					this._ParentStop = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverrideGLAccountID", DbType="Int")]
		public System.Nullable<int> OverrideGLAccountID
		{
			get
			{
				return this._OverrideGLAccountID;
			}
			set
			{
				if ((this._OverrideGLAccountID != value))
				{
					this._OverrideGLAccountID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OriginalPostDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> OriginalPostDate
		{
			get
			{
				return this._OriginalPostDate;
			}
			set
			{
				if ((this._OriginalPostDate != value))
				{
					this._OriginalPostDate = value;
				}
			}
		}
		
		/// <summary>
		/// A money column, so four decimal places are kept; null stands apart from a booked amount
		/// of 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BookedAmount", DbType="Money")]
		public System.Nullable<decimal> BookedAmount
		{
			get
			{
				return this._BookedAmount;
			}
			set
			{
				if ((this._BookedAmount != value))
				{
					this._BookedAmount = value;
				}
			}
		}
		
		/// <summary>
		/// rowversion is an eight-byte value that SQL Server changes on every update of the row, so
		/// it records the row's state at the moment it was read. This property only stores it and
		/// compares nothing against the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Timestamp", DbType="rowversion NOT NULL", CanBeNull=false)]
		public System.Data.Linq.Binary Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				if ((this._Timestamp != value))
				{
					this._Timestamp = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CSLongRemarks", DbType="VarChar(200)")]
		public string CSLongRemarks
		{
			get
			{
				return this._CSLongRemarks;
			}
			set
			{
				if ((this._CSLongRemarks != value))
				{
					this._CSLongRemarks = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CSShortRemarks", DbType="VarChar(200)")]
		public string CSShortRemarks
		{
			get
			{
				return this._CSShortRemarks;
			}
			set
			{
				if ((this._CSShortRemarks != value))
				{
					this._CSShortRemarks = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SurchargeItem", DbType="VarChar(50)")]
		public string SurchargeItem
		{
			get
			{
				return this._SurchargeItem;
			}
			set
			{
				if ((this._SurchargeItem != value))
				{
					this._SurchargeItem = value;
				}
			}
		}
		
		/// <summary>
		/// A money column with four decimal places; nothing here ties it to SurchargeItem or
		/// RouteSurchargePrice.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerRouteSurchargeAdjustment", DbType="Money")]
		public System.Nullable<decimal> CustomerRouteSurchargeAdjustment
		{
			get
			{
				return this._CustomerRouteSurchargeAdjustment;
			}
			set
			{
				if ((this._CustomerRouteSurchargeAdjustment != value))
				{
					this._CustomerRouteSurchargeAdjustment = value;
				}
			}
		}
		
		/// <summary>
		/// Separate from POD, with its own storage; the suffix only distinguishes the two columns
		/// in the result.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_POD1", DbType="VarChar(50)")]
		public string POD1
		{
			get
			{
				return this._POD1;
			}
			set
			{
				if ((this._POD1 != value))
				{
					this._POD1 = value;
				}
			}
		}
		
		/// <summary>
		/// Distinct from Pieces; the two can differ and neither setter updates the other.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces1", DbType="Int")]
		public System.Nullable<int> Pieces1
		{
			get
			{
				return this._Pieces1;
			}
			set
			{
				if ((this._Pieces1 != value))
				{
					this._Pieces1 = value;
				}
			}
		}
		
		/// <summary>
		/// Distinct from Weight in the same way as Pieces1 is from Pieces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight1", DbType="Int")]
		public System.Nullable<int> Weight1
		{
			get
			{
				return this._Weight1;
			}
			set
			{
				if ((this._Weight1 != value))
				{
					this._Weight1 = value;
				}
			}
		}
		
		/// <summary>
		/// VarChar(20) stored as free text; nothing in this class parses it or applies it to the
		/// DateTime columns above.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeZone", DbType="VarChar(20)")]
		public string TimeZone
		{
			get
			{
				return this._TimeZone;
			}
			set
			{
				if ((this._TimeZone != value))
				{
					this._TimeZone = value;
				}
			}
		}
	}
}
