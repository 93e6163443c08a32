/*
 * Maps one row of dbo.tblContractStops to an object that LINQ to SQL can load, track and write
 * back. Each column property's setter first compares the new value with the stored one. Only on a
 * real change does it raise PropertyChanging, write the backing field and raise PropertyChanged,
 * so a change tracker sees the old value before the write. Two foreign-key associations, to Route
 * and to CustomerContract, are held in EntityRef fields. Assigning a navigation property moves
 * this stop between the parents' ContractStops collections and copies the parent's key into the
 * key field. After that, the raw key setter refuses to change the key to a different value.
 */
namespace LordeVan.MiddleTier.DataAccess
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// TableAttribute binds the class to the table. Each ColumnAttribute's Storage names the
	/// private field that LINQ to SQL reads and writes directly, so values loaded from the database
	/// land in the fields without passing through the setters or raising any events.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblContractStops")]
	public class ContractStop : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance serves every PropertyChanging raise, so no object is allocated per
		/// edit. Its property name is String.Empty, so a PropertyChanging handler cannot tell from
		/// the arguments which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing field for the primary key column; LINQ to SQL uses it to identify the row when
		/// updating.
		/// </summary>
		private int _ContractStopID;
		
		private int _ContractID;
		
		private int _CustID;
		
		private string _BillingGroup;
		
		private string _RouteID;
		
		private int _GroupID;
		
		private System.Nullable<int> _Sequence;
		
		private bool _IsActive;
		
		private bool _OverRideCommission;
		
		private string _Name;
		
		private string _Address;
		
		private string _City;
		
		private string _State;
		
		private string _Zip;
		
		private string _Plus4;
		
		private byte _Validated;
		
		private string _Phone;
		
		private string _Attn;
		
		private string _LongRemarks;
		
		private string _ShortRemarks;
		
		private System.Nullable<byte> _StopType;
		
		private int _Pieces;
		
		private int _Weight;
		
		private string _ParcelType;
		
		private string _Reference1;
		
		private string _Reference2;
		
		private System.Nullable<decimal> _RatePerOccurrence;
		
		private System.Nullable<decimal> _SettlementPerOccurrence;
		
		private System.Nullable<int> _VehicleType;
		
		private string _Notes;
		
		private System.DateTime _StopTimeMin;
		
		private System.DateTime _StopTimeMax;
		
		private System.DateTime _StopTimePreferred;
		
		private string _CreatedBy;
		
		private System.Nullable<System.DateTime> _CreatedWhen;
		
		private string _UpdatedBy;
		
		private System.Nullable<System.DateTime> _UpdatedWhen;
		
		private System.Nullable<int> _ChildOf;
		
		private string _Description;
		
		private System.Nullable<decimal> _RateMultiplier;
		
		private System.Nullable<int> _Depot;
		
		private System.Nullable<decimal> _Lat;
		
		private System.Nullable<decimal> _Lon;
		
		private decimal _RouteSurchargeAdjustment;
		
		private System.Nullable<int> _ParentStopID;
		
		private byte _PostActive;
		
		private string _UserField1;
		
		private string _UserField2;
		
		private string _UserField3;
		
		private string _UserField4;
		
		private string _UserField5;
		
		private string _UserField6;
		
		private System.Nullable<System.DateTime> _ETA;
		
		private string _EmailPod;
		
		private int _MinOffset;
		
		private int _MaxOffset;
		
		private int _PreferredOffset;
		
		private bool _LoadStop;
		
		private bool _GlobalLoadStop;
		
		private string _XMobileSecondaryLookup;
		
		private string _CustomerRouteID;
		
		private string _CustomerStopID;
		
		private string _CustomerAccountID;
		
		private System.Nullable<bool> _IsParent;
		
		/// <summary>
		/// Holds the Route for RouteID, either loaded on demand or assigned through the Route
		/// property; its HasLoadedOrAssignedValue flag is what the RouteID setter checks before
		/// allowing a key change.
		/// </summary>
		private EntityRef<Route> _Route;

		/// <summary>
		/// Holds the CustomerContract for ContractID in the same way; the ContractID setter checks
		/// its HasLoadedOrAssignedValue flag.
		/// </summary>
		private EntityRef<CustomerContract> _CustomerContract;

		/// <summary>
		/// Starts both references empty, with no entity and no loaded or assigned value, so
		/// ContractID and RouteID may be set freely until a navigation property is assigned or
		/// loaded.
		/// </summary>
		public ContractStop()
		{
			_Route = default(EntityRef<Route>);
			_CustomerContract = default(EntityRef<CustomerContract>);
		}
		
		/// <summary>
		/// IsPrimaryKey marks this as the row identity; every setter below follows the same
		/// compare, notify, write, notify pattern described here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractStopID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ContractStopID
		{
			get
			{
				return this._ContractStopID;
			}
			set
			{
				// Assigning the value already held raises no events and marks nothing as changed.
				if ((this._ContractStopID != value))
				{
					// Changing is raised before the field write so that a listener can still read
					// the old value at that moment.
					this.SendPropertyChanging();
					this._ContractStopID = value;
					this.SendPropertyChanged("ContractStopID");
				}
			}
		}
		
		/// <summary>
		/// Key column for the CustomerContract association; its setter adds a guard that the plain
		/// column setters lack.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractID", DbType="Int NOT NULL")]
		public int ContractID
		{
			get
			{
				return this._ContractID;
			}
			set
			{
				if ((this._ContractID != value))
				{
					// Once a contract is loaded or assigned, changing only the number would leave
					// the key disagreeing with the referenced entity, so the setter throws
					// instead. For example, after stop.CustomerContract = c where c.ContractID is
					// 7, setting ContractID = 9 throws, while setting ContractID = 7 passes
					// because the equality check above skips the whole block. To move a stop to
					// another contract, assign CustomerContract.
					if (this._CustomerContract.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ContractID = value;
					this.SendPropertyChanged("ContractID");
				}
			}
		}
		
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
					this.SendPropertyChanging();
					this._CustID = value;
					this.SendPropertyChanged("CustID");
				}
			}
		}
		
		/// <summary>
		/// The VarChar(50) length exists only in the mapping; the setter accepts a string of any
		/// length.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingGroup", DbType="VarChar(50)")]
		public string BillingGroup
		{
			get
			{
				return this._BillingGroup;
			}
			set
			{
				// The != operator on strings compares contents, so assigning an equal string held
				// in a different instance raises no events.
				if ((this._BillingGroup != value))
				{
					this.SendPropertyChanging();
					this._BillingGroup = value;
					this.SendPropertyChanged("BillingGroup");
				}
			}
		}
		
		/// <summary>
		/// Key column for the Route association. The column allows NULL, and the Route setter
		/// writes null here when the route is cleared.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteID", DbType="VarChar(50)")]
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
					// Same guard as ContractID: once a Route is loaded or assigned, change routes
					// by assigning Route, which updates this key itself.
					if (this._Route.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RouteID = value;
					this.SendPropertyChanged("RouteID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GroupID", DbType="Int NOT NULL")]
		public int GroupID
		{
			get
			{
				return this._GroupID;
			}
			set
			{
				if ((this._GroupID != value))
				{
					this.SendPropertyChanging();
					this._GroupID = value;
					this.SendPropertyChanged("GroupID");
				}
			}
		}
		
		/// <summary>
		/// Nullable column; the lifted != treats null and null as equal but null and 0 as
		/// different, so changing null to 0 raises both events.
		/// </summary>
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
					this.SendPropertyChanging();
					this._Sequence = value;
					this.SendPropertyChanged("Sequence");
				}
			}
		}
		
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
					this.SendPropertyChanging();
					this._IsActive = value;
					this.SendPropertyChanged("IsActive");
				}
			}
		}
		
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
					this.SendPropertyChanging();
					this._OverRideCommission = value;
					this.SendPropertyChanged("OverRideCommission");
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
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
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
					this.SendPropertyChanging();
					this._Address = value;
					this.SendPropertyChanged("Address");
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
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
				}
			}
		}
		
		/// <summary>
		/// A fixed-width Char(3) column. SQL Server pads shorter values with spaces, so a value
		/// read back may differ in length from the one assigned, and assigning the unpadded text
		/// again counts as a change.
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
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
				}
			}
		}
		
		/// <summary>
		/// Fixed-width Char(5); the same padding behaviour as State applies to shorter values.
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
					this.SendPropertyChanging();
					this._Zip = value;
					this.SendPropertyChanged("Zip");
				}
			}
		}
		
		/// <summary>
		/// Fixed-width Char(4); the same padding behaviour as State applies to shorter values.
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
					this.SendPropertyChanging();
					this._Plus4 = value;
					this.SendPropertyChanged("Plus4");
				}
			}
		}
		
		/// <summary>
		/// A TinyInt mapped to byte, so the setter can only carry values from 0 to 255.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Validated", DbType="TinyInt NOT NULL")]
		public byte Validated
		{
			get
			{
				return this._Validated;
			}
			set
			{
				if ((this._Validated != value))
				{
					this.SendPropertyChanging();
					this._Validated = value;
					this.SendPropertyChanged("Validated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Phone", DbType="VarChar(50)")]
		public string Phone
		{
			get
			{
				return this._Phone;
			}
			set
			{
				if ((this._Phone != value))
				{
					this.SendPropertyChanging();
					this._Phone = value;
					this.SendPropertyChanged("Phone");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Attn", DbType="VarChar(50)")]
		public string Attn
		{
			get
			{
				return this._Attn;
			}
			set
			{
				if ((this._Attn != value))
				{
					this.SendPropertyChanging();
					this._Attn = value;
					this.SendPropertyChanged("Attn");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LongRemarks", DbType="VarChar(200)")]
		public string LongRemarks
		{
			get
			{
				return this._LongRemarks;
			}
			set
			{
				if ((this._LongRemarks != value))
				{
					this.SendPropertyChanging();
					this._LongRemarks = value;
					this.SendPropertyChanged("LongRemarks");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShortRemarks", DbType="VarChar(200)")]
		public string ShortRemarks
		{
			get
			{
				return this._ShortRemarks;
			}
			set
			{
				if ((this._ShortRemarks != value))
				{
					this.SendPropertyChanging();
					this._ShortRemarks = value;
					this.SendPropertyChanged("ShortRemarks");
				}
			}
		}
		
		/// <summary>
		/// A nullable TinyInt; null and 0 compare unequal in the setter and are stored as different
		/// values.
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
					this.SendPropertyChanging();
					this._StopType = value;
					this.SendPropertyChanged("StopType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="Int NOT NULL")]
		public int Pieces
		{
			get
			{
				return this._Pieces;
			}
			set
			{
				if ((this._Pieces != value))
				{
					this.SendPropertyChanging();
					this._Pieces = value;
					this.SendPropertyChanged("Pieces");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="Int NOT NULL")]
		public int Weight
		{
			get
			{
				return this._Weight;
			}
			set
			{
				if ((this._Weight != value))
				{
					this.SendPropertyChanging();
					this._Weight = value;
					this.SendPropertyChanged("Weight");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelType", DbType="VarChar(50)")]
		public string ParcelType
		{
			get
			{
				return this._ParcelType;
			}
			set
			{
				if ((this._ParcelType != value))
				{
					this.SendPropertyChanging();
					this._ParcelType = value;
					this.SendPropertyChanged("ParcelType");
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false marks the column as non-nullable in the mapping, yet the setter accepts
		/// null and a new instance starts with null here. A value therefore has to be assigned
		/// before the row is inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference1", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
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
					this.SendPropertyChanging();
					this._Reference1 = value;
					this.SendPropertyChanged("Reference1");
				}
			}
		}
		
		/// <summary>
		/// Same rule as Reference1: non-nullable in the mapping, null in a fresh object until
		/// assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference2", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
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
					this.SendPropertyChanging();
					this._Reference2 = value;
					this.SendPropertyChanged("Reference2");
				}
			}
		}
		
		/// <summary>
		/// Money column held as a nullable decimal; null is a distinct state from 0 and raises
		/// events when either replaces the other.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RatePerOccurrence", DbType="Money")]
		public System.Nullable<decimal> RatePerOccurrence
		{
			get
			{
				return this._RatePerOccurrence;
			}
			set
			{
				if ((this._RatePerOccurrence != value))
				{
					this.SendPropertyChanging();
					this._RatePerOccurrence = value;
					this.SendPropertyChanged("RatePerOccurrence");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SettlementPerOccurrence", DbType="Money")]
		public System.Nullable<decimal> SettlementPerOccurrence
		{
			get
			{
				return this._SettlementPerOccurrence;
			}
			set
			{
				if ((this._SettlementPerOccurrence != value))
				{
					this.SendPropertyChanging();
					this._SettlementPerOccurrence = value;
					this.SendPropertyChanged("SettlementPerOccurrence");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VehicleType", DbType="Int")]
		public System.Nullable<int> VehicleType
		{
			get
			{
				return this._VehicleType;
			}
			set
			{
				if ((this._VehicleType != value))
				{
					this.SendPropertyChanging();
					this._VehicleType = value;
					this.SendPropertyChanged("VehicleType");
				}
			}
		}
		
		/// <summary>
		/// The largest text column here, non-nullable in the mapping; like the other
		/// CanBeNull=false strings, it must be given a value on new objects.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="VarChar(2000) NOT NULL", CanBeNull=false)]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				if ((this._Notes != value))
				{
					this.SendPropertyChanging();
					this._Notes = value;
					this.SendPropertyChanged("Notes");
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime stores values to the minute, within a range starting in 1900. A DateTime
		/// left at its default of year 1 lies outside that range, so new objects need all three
		/// stop times set before insert, and seconds are lost on the round trip.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimeMin", DbType="SmallDateTime NOT NULL")]
		public System.DateTime StopTimeMin
		{
			get
			{
				return this._StopTimeMin;
			}
			set
			{
				// DateTime equality compares ticks only, so a value that differs from the stored
				// one only in Kind counts as unchanged.
				if ((this._StopTimeMin != value))
				{
					this.SendPropertyChanging();
					this._StopTimeMin = value;
					this.SendPropertyChanged("StopTimeMin");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimeMax", DbType="SmallDateTime NOT NULL")]
		public System.DateTime StopTimeMax
		{
			get
			{
				return this._StopTimeMax;
			}
			set
			{
				if ((this._StopTimeMax != value))
				{
					this.SendPropertyChanging();
					this._StopTimeMax = value;
					this.SendPropertyChanged("StopTimeMax");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimePreferred", DbType="SmallDateTime NOT NULL")]
		public System.DateTime StopTimePreferred
		{
			get
			{
				return this._StopTimePreferred;
			}
			set
			{
				if ((this._StopTimePreferred != value))
				{
					this.SendPropertyChanging();
					this._StopTimePreferred = value;
					this.SendPropertyChanged("StopTimePreferred");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="VarChar(50)")]
		public string CreatedBy
		{
			get
			{
				return this._CreatedBy;
			}
			set
			{
				if ((this._CreatedBy != value))
				{
					this.SendPropertyChanging();
					this._CreatedBy = value;
					this.SendPropertyChanged("CreatedBy");
				}
			}
		}
		
		/// <summary>
		/// A nullable DateTime column; unlike the stop times it has full DateTime precision and may
		/// stay null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedWhen", DbType="DateTime")]
		public System.Nullable<System.DateTime> CreatedWhen
		{
			get
			{
				return this._CreatedWhen;
			}
			set
			{
				if ((this._CreatedWhen != value))
				{
					this.SendPropertyChanging();
					this._CreatedWhen = value;
					this.SendPropertyChanged("CreatedWhen");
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
					this.SendPropertyChanging();
					this._UpdatedBy = value;
					this.SendPropertyChanged("UpdatedBy");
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
					this.SendPropertyChanging();
					this._UpdatedWhen = value;
					this.SendPropertyChanged("UpdatedWhen");
				}
			}
		}
		
		/// <summary>
		/// A nullable int with no association attached, so the code here does not tie it to any
		/// other entity.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ChildOf", DbType="Int")]
		public System.Nullable<int> ChildOf
		{
			get
			{
				return this._ChildOf;
			}
			set
			{
				if ((this._ChildOf != value))
				{
					this.SendPropertyChanging();
					this._ChildOf = value;
					this.SendPropertyChanged("ChildOf");
				}
			}
		}
		
		/// <summary>
		/// Non-nullable in the mapping (CanBeNull=false) but null on a new instance until assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(250) NOT NULL", CanBeNull=false)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}
		
		/// <summary>
		/// Decimal(9,4) allows four digits after the point and five before it, for example
		/// 12345.6789. A .NET decimal can hold more, and the setter does not check the scale or
		/// size.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RateMultiplier", DbType="Decimal(9,4)")]
		public System.Nullable<decimal> RateMultiplier
		{
			get
			{
				return this._RateMultiplier;
			}
			set
			{
				if ((this._RateMultiplier != value))
				{
					this.SendPropertyChanging();
					this._RateMultiplier = value;
					this.SendPropertyChanged("RateMultiplier");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Depot", DbType="Int")]
		public System.Nullable<int> Depot
		{
			get
			{
				return this._Depot;
			}
			set
			{
				if ((this._Depot != value))
				{
					this.SendPropertyChanging();
					this._Depot = value;
					this.SendPropertyChanged("Depot");
				}
			}
		}
		
		/// <summary>
		/// Decimal(9,6) allows three digits before the point and six after it, for example
		/// 123.456789.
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
					this.SendPropertyChanging();
					this._Lat = value;
					this.SendPropertyChanged("Lat");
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
					this.SendPropertyChanging();
					this._Lon = value;
					this.SendPropertyChanged("Lon");
				}
			}
		}
		
		/// <summary>
		/// A non-nullable money column, so a new object holds 0 here until assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteSurchargeAdjustment", DbType="Money NOT NULL")]
		public decimal RouteSurchargeAdjustment
		{
			get
			{
				return this._RouteSurchargeAdjustment;
			}
			set
			{
				if ((this._RouteSurchargeAdjustment != value))
				{
					this.SendPropertyChanging();
					this._RouteSurchargeAdjustment = value;
					this.SendPropertyChanged("RouteSurchargeAdjustment");
				}
			}
		}
		
		/// <summary>
		/// A nullable int with no association mapped here, so setting it links nothing on the
		/// object side.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentStopID", DbType="Int")]
		public System.Nullable<int> ParentStopID
		{
			get
			{
				return this._ParentStopID;
			}
			set
			{
				if ((this._ParentStopID != value))
				{
					this.SendPropertyChanging();
					this._ParentStopID = value;
					this.SendPropertyChanged("ParentStopID");
				}
			}
		}
		
		/// <summary>
		/// Another TinyInt NOT NULL held as byte, range 0 to 255, starting at 0 on new objects.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostActive", DbType="TinyInt NOT NULL")]
		public byte PostActive
		{
			get
			{
				return this._PostActive;
			}
			set
			{
				if ((this._PostActive != value))
				{
					this.SendPropertyChanging();
					this._PostActive = value;
					this.SendPropertyChanged("PostActive");
				}
			}
		}
		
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
					this.SendPropertyChanging();
					this._UserField1 = value;
					this.SendPropertyChanged("UserField1");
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
					this.SendPropertyChanging();
					this._UserField2 = value;
					this.SendPropertyChanged("UserField2");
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
					this.SendPropertyChanging();
					this._UserField3 = value;
					this.SendPropertyChanged("UserField3");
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
					this.SendPropertyChanging();
					this._UserField4 = value;
					this.SendPropertyChanged("UserField4");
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
					this.SendPropertyChanging();
					this._UserField5 = value;
					this.SendPropertyChanged("UserField5");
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
					this.SendPropertyChanging();
					this._UserField6 = value;
					this.SendPropertyChanged("UserField6");
				}
			}
		}
		
		/// <summary>
		/// A nullable DateTime column; it stays null until assigned.
		/// </summary>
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
					this.SendPropertyChanging();
					this._ETA = value;
					this.SendPropertyChanged("ETA");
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
					this.SendPropertyChanging();
					this._EmailPod = value;
					this.SendPropertyChanged("EmailPod");
				}
			}
		}
		
		/// <summary>
		/// The three offset columns are plain non-nullable ints; the setters do not relate them to
		/// each other or to the stop times.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MinOffset", DbType="Int NOT NULL")]
		public int MinOffset
		{
			get
			{
				return this._MinOffset;
			}
			set
			{
				if ((this._MinOffset != value))
				{
					this.SendPropertyChanging();
					this._MinOffset = value;
					this.SendPropertyChanged("MinOffset");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxOffset", DbType="Int NOT NULL")]
		public int MaxOffset
		{
			get
			{
				return this._MaxOffset;
			}
			set
			{
				if ((this._MaxOffset != value))
				{
					this.SendPropertyChanging();
					this._MaxOffset = value;
					this.SendPropertyChanged("MaxOffset");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PreferredOffset", DbType="Int NOT NULL")]
		public int PreferredOffset
		{
			get
			{
				return this._PreferredOffset;
			}
			set
			{
				if ((this._PreferredOffset != value))
				{
					this.SendPropertyChanging();
					this._PreferredOffset = value;
					this.SendPropertyChanged("PreferredOffset");
				}
			}
		}
		
		/// <summary>
		/// The two bit flags are independent non-nullable booleans and start false on a new object.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LoadStop", DbType="Bit NOT NULL")]
		public bool LoadStop
		{
			get
			{
				return this._LoadStop;
			}
			set
			{
				if ((this._LoadStop != value))
				{
					this.SendPropertyChanging();
					this._LoadStop = value;
					this.SendPropertyChanged("LoadStop");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GlobalLoadStop", DbType="Bit NOT NULL")]
		public bool GlobalLoadStop
		{
			get
			{
				return this._GlobalLoadStop;
			}
			set
			{
				if ((this._GlobalLoadStop != value))
				{
					this.SendPropertyChanging();
					this._GlobalLoadStop = value;
					this.SendPropertyChanged("GlobalLoadStop");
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
					this.SendPropertyChanging();
					this._XMobileSecondaryLookup = value;
					this.SendPropertyChanged("XMobileSecondaryLookup");
				}
			}
		}
		
		/// <summary>
		/// The three customer identifier strings are non-nullable in the mapping but start null, so
		/// each must be set before insert.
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
					this.SendPropertyChanging();
					this._CustomerRouteID = value;
					this.SendPropertyChanged("CustomerRouteID");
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
					this.SendPropertyChanging();
					this._CustomerStopID = value;
					this.SendPropertyChanged("CustomerStopID");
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
					this.SendPropertyChanging();
					this._CustomerAccountID = value;
					this.SendPropertyChanged("CustomerAccountID");
				}
			}
		}
		
		/// <summary>
		/// A nullable bit, so it has three states (null, false, true), and null differs from false
		/// in the setter's comparison.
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
					this.SendPropertyChanging();
					this._IsParent = value;
					this.SendPropertyChanged("IsParent");
				}
			}
		}
		
		/// <summary>
		/// IsForeignKey=true means this side holds the key: RouteID here matches RouteID on Route.
		/// The setter keeps the reference, the key and the route's ContractStops collection
		/// consistent.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Route_ContractStop", Storage="_Route", ThisKey="RouteID", OtherKey="RouteID", IsForeignKey=true)]
		public Route Route
		{
			get
			{
				return this._Route.Entity;
			}
			set
			{
				// Captured before anything changes, so the old route can be detached after the new
				// value is known.
				Route previousValue = this._Route.Entity;
				// The body runs on a real change, and also when the reference was never loaded or
				// assigned, even if value equals the current Entity, for example null on a fresh
				// object.
				if (((previousValue != value) 
							|| (this._Route.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the stop is removed from the old route's
						// collection, so anything run by that removal finds this stop already
						// detached from it.
						this._Route.Entity = null;
						previousValue.ContractStops.Remove(this);
					}
					this._Route.Entity = value;
					if ((value != null))
					{
						// The stop joins the new route's collection, and the key is copied by
						// writing _RouteID directly. Going through the RouteID setter here would
						// throw, because the reference now counts as assigned.
						value.ContractStops.Add(this);
						this._RouteID = value.RouteID;
					}
					else
					{
						// Clearing the route sets the key to null, which the nullable RouteID
						// column accepts.
						this._RouteID = default(string);
					}
					// Only "Route" is announced, even though the RouteID value may also have
					// changed here.
					this.SendPropertyChanged("Route");
				}
			}
		}
		
		/// <summary>
		/// Same pattern as Route, for ContractID and CustomerContract; this side holds the foreign
		/// key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CustomerContract_ContractStop", Storage="_CustomerContract", ThisKey="ContractID", OtherKey="ContractID", IsForeignKey=true)]
		public CustomerContract CustomerContract
		{
			get
			{
				return this._CustomerContract.Entity;
			}
			set
			{
				CustomerContract previousValue = this._CustomerContract.Entity;
				// As with Route, the body also runs when the reference was never loaded or
				// assigned, so the first assignment goes through even when value equals the
				// current Entity.
				if (((previousValue != value) 
							|| (this._CustomerContract.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removal from the old contract's
						// collection, so this stop is already detached when that removal runs.
						this._CustomerContract.Entity = null;
						previousValue.ContractStops.Remove(this);
					}
					this._CustomerContract.Entity = value;
					if ((value != null))
					{
						// Writing _ContractID directly copies the key without hitting the guard in
						// the ContractID setter. For example, assigning a contract whose
						// ContractID is 42 leaves ContractID at 42.
						value.ContractStops.Add(this);
						this._ContractID = value.ContractID;
					}
					else
					{
						// ContractID is a non-nullable int, so clearing the contract resets the
						// key to 0 rather than to null.
						this._ContractID = default(int);
					}
					// Only "CustomerContract" is announced; no separate notification is raised for
					// ContractID.
					this.SendPropertyChanged("CustomerContract");
				}
			}
		}
		
		/// <summary>
		/// Raised before each real change, with arguments that carry no property name.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised after each real change, carrying the name of the property that changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raises PropertyChanging only when a handler is attached, always with the shared
		/// empty-name arguments. It is virtual, so a subclass can add to or replace this step.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Builds new arguments on each call, naming the property, and raises them only when a
		/// handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
