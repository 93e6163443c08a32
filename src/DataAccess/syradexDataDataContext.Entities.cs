#pragma warning disable 1591

namespace LordeVan.MiddleTier.DataAccess
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// Maps dbo.tblFleets. Implementing INotifyPropertyChanging lets the DataContext copy an
	/// entity's original values only when it is about to change, instead of copying every loaded
	/// entity up front.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblFleets")]
	public class Fleet : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name serves every change notification in this
		/// class. The change tracker only needs to know that something is about to change, not
		/// which member.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _FleetID;
		
		private string _Description;
		
		private EntitySet<Route> _Routes;
		
		private EntitySet<Driver> _Drivers;
		
		public Fleet()
		{
			// The attach and detach callbacks keep both ends of each association in step. Adding a
			// Route to Routes sets that route's Fleet to this fleet, and removing it sets Fleet to
			// null.
			this._Routes = new EntitySet<Route>(new Action<Route>(this.attach_Routes), new Action<Route>(this.detach_Routes));
			this._Drivers = new EntitySet<Driver>(new Action<Driver>(this.attach_Drivers), new Action<Driver>(this.detach_Drivers));
		}
		
		/// <summary>
		/// Identity column. IsDbGenerated keeps it out of the INSERT, and AutoSync.OnInsert reads
		/// the new value back after the submit, so it stays 0 until the row is inserted.
		/// UpdateCheck.Never leaves it out of the optimistic-concurrency comparison.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FleetID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int FleetID
		{
			get
			{
				return this._FleetID;
			}
			set
			{
				// Assigning the current value raises no events and so does not mark the entity as
				// modified.
				if ((this._FleetID != value))
				{
					// SendPropertyChanging must run before the field changes so the tracker can
					// still capture the old value. SendPropertyChanged follows the store.
					this.SendPropertyChanging();
					this._FleetID = value;
					this.SendPropertyChanged("FleetID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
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
		/// Routes whose AssignedFleet column equals this FleetID make up this set.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Fleet_Route", Storage="_Routes", ThisKey="FleetID", OtherKey="AssignedFleet")]
		public EntitySet<Route> Routes
		{
			get
			{
				return this._Routes;
			}
			set
			{
				// The EntitySet instance is never replaced; Assign swaps its contents. The
				// callbacks wired in the constructor therefore keep firing for removed and added
				// routes.
				this._Routes.Assign(value);
			}
		}
		
		/// <summary>
		/// Drivers join on a column named FleetID on both sides.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Fleet_Driver", Storage="_Drivers", ThisKey="FleetID", OtherKey="FleetID")]
		public EntitySet<Driver> Drivers
		{
			get
			{
				return this._Drivers;
			}
			set
			{
				this._Drivers.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new args object is built per call because it carries the member name, unlike the
		/// shared changing args.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Raises PropertyChanging on the fleet before the route's back-reference is set, so the
		/// fleet is recorded as changing too.
		/// </summary>
		private void attach_Routes(Route entity)
		{
			this.SendPropertyChanging();
			entity.Fleet = this;
		}
		
		private void detach_Routes(Route entity)
		{
			this.SendPropertyChanging();
			entity.Fleet = null;
		}
		
		private void attach_Drivers(Driver entity)
		{
			this.SendPropertyChanging();
			entity.Fleet = this;
		}
		
		private void detach_Drivers(Driver entity)
		{
			this.SendPropertyChanging();
			entity.Fleet = null;
		}
	}
	
	/// <summary>
	/// Maps dbo.tblCustomer with only its key and the InternetUsers association. No other column of
	/// that table is read or written through this type.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblCustomer")]
	public class Customer : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _CustID;
		
		private EntitySet<InternetUsers> _InternetUsers;
		
		public Customer()
		{
			this._InternetUsers = new EntitySet<InternetUsers>(new Action<InternetUsers>(this.attach_InternetUsers), new Action<InternetUsers>(this.detach_InternetUsers));
		}
		
		/// <summary>
		/// Not database-generated, so the caller must assign CustID before inserting. A duplicate
		/// value fails when the row is inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustID", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
		/// InternetUsers rows whose CustID equals this CustID make up this set. The callbacks below
		/// set or clear their Customer reference to match.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Customer_InternetUsers", Storage="_InternetUsers", ThisKey="CustID", OtherKey="CustID")]
		public EntitySet<InternetUsers> InternetUsers
		{
			get
			{
				return this._InternetUsers;
			}
			set
			{
				this._InternetUsers.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_InternetUsers(InternetUsers entity)
		{
			this.SendPropertyChanging();
			entity.Customer = this;
		}
		
		private void detach_InternetUsers(InternetUsers entity)
		{
			this.SendPropertyChanging();
			entity.Customer = null;
		}
	}
	
	/// <summary>
	/// Maps dbo.tblCustomerContracts with only the key and its ContractStops.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblCustomerContracts")]
	public class CustomerContract : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ContractID;
		
		private EntitySet<ContractStop> _ContractStops;
		
		public CustomerContract()
		{
			this._ContractStops = new EntitySet<ContractStop>(new Action<ContractStop>(this.attach_ContractStops), new Action<ContractStop>(this.detach_ContractStops));
		}
		
		/// <summary>
		/// Key supplied by the caller; the database does not generate it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractID", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._ContractID = value;
					this.SendPropertyChanged("ContractID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CustomerContract_ContractStop", Storage="_ContractStops", ThisKey="ContractID", OtherKey="ContractID")]
		public EntitySet<ContractStop> ContractStops
		{
			get
			{
				return this._ContractStops;
			}
			set
			{
				this._ContractStops.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_ContractStops(ContractStop entity)
		{
			this.SendPropertyChanging();
			entity.CustomerContract = this;
		}
		
		private void detach_ContractStops(ContractStop entity)
		{
			this.SendPropertyChanging();
			entity.CustomerContract = null;
		}
	}
	
	/// <summary>
	/// Maps dbo.tblParcel. It has no version member and no member sets UpdateCheck, so every column
	/// defaults to UpdateCheck.Always. An update then matches on all original values and fails with
	/// a change conflict if any of them changed in the database since the row was read.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblParcel")]
	public class Parcel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _PKID;
		
		private byte _Type;
		
		private System.Nullable<decimal> _OrderID;
		
		private System.Nullable<byte> _ParcelType;
		
		private System.Nullable<int> _Weight;
		
		private System.Nullable<int> _Pieces;
		
		private string _Description;
		
		private string _Reference;
		
		private string _Reference2;
		
		private string _Comment;
		
		private System.Nullable<int> _RemotePPKID;
		
		public Parcel()
		{
		}
		
		/// <summary>
		/// Caller-assigned key; this is not an identity column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._PKID = value;
					this.SendPropertyChanged("PKID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="TinyInt NOT NULL")]
		public byte Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}
		
		/// <summary>
		/// Decimal(19,2) keeps two fractional digits. The same type is used for OrderID in
		/// ParcelAssigned and Queue and for the key of tblSignature. Keep it as decimal when
		/// carrying an order id between them, since int or double would drop or distort the
		/// fraction.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderID", DbType="Decimal(19,2)")]
		public System.Nullable<decimal> OrderID
		{
			get
			{
				return this._OrderID;
			}
			set
			{
				if ((this._OrderID != value))
				{
					this.SendPropertyChanging();
					this._OrderID = value;
					this.SendPropertyChanged("OrderID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelType", DbType="TinyInt")]
		public System.Nullable<byte> ParcelType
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
		/// Weight and Pieces are int? here but text in the stored procedure result types. Null
		/// means the column is NULL, which is distinct from 0.
		/// </summary>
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
					this.SendPropertyChanging();
					this._Weight = value;
					this.SendPropertyChanged("Weight");
				}
			}
		}
		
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
					this.SendPropertyChanging();
					this._Pieces = value;
					this.SendPropertyChanged("Pieces");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference", DbType="VarChar(100)")]
		public string Reference
		{
			get
			{
				return this._Reference;
			}
			set
			{
				if ((this._Reference != value))
				{
					this.SendPropertyChanging();
					this._Reference = value;
					this.SendPropertyChanged("Reference");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference2", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="VarChar(1000)")]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemotePPKID", DbType="Int")]
		public System.Nullable<int> RemotePPKID
		{
			get
			{
				return this._RemotePPKID;
			}
			set
			{
				if ((this._RemotePPKID != value))
				{
					this.SendPropertyChanging();
					this._RemotePPKID = value;
					this.SendPropertyChanged("RemotePPKID");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Maps dbo.tblParcelAssigned. Like Parcel it has no version member, so updates compare every
	/// original column value.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblParcelAssigned")]
	public class ParcelAssigned : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _PKID;
		
		private byte _ODRType;
		
		private System.Nullable<decimal> _OrderID;
		
		private System.Nullable<int> _ParcelID;
		
		private System.Nullable<System.DateTime> _CreatedWhen;
		
		private System.Nullable<int> _CreationType;
		
		private System.Nullable<System.DateTime> _ScannedWhen;
		
		private string _Comment;
		
		private System.Nullable<byte> _ManualScan;
		
		private string _ExceptionID;
		
		private System.Nullable<int> _RemotePAPKID;
		
		public ParcelAssigned()
		{
		}
		
		/// <summary>
		/// Identity key that stays 0 until inserted and is then read back through
		/// AutoSync.OnInsert. Unlike FleetID it keeps the default UpdateCheck, which changes
		/// nothing for a key column already used to find the row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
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
					this.SendPropertyChanging();
					this._PKID = value;
					this.SendPropertyChanged("PKID");
				}
			}
		}
		
		/// <summary>
		/// TinyInt maps to byte, so only 0 to 255 fit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ODRType", DbType="TinyInt NOT NULL")]
		public byte ODRType
		{
			get
			{
				return this._ODRType;
			}
			set
			{
				if ((this._ODRType != value))
				{
					this.SendPropertyChanging();
					this._ODRType = value;
					this.SendPropertyChanged("ODRType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderID", DbType="Decimal(19,2)")]
		public System.Nullable<decimal> OrderID
		{
			get
			{
				return this._OrderID;
			}
			set
			{
				if ((this._OrderID != value))
				{
					this.SendPropertyChanging();
					this._OrderID = value;
					this.SendPropertyChanged("OrderID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelID", DbType="Int")]
		public System.Nullable<int> ParcelID
		{
			get
			{
				return this._ParcelID;
			}
			set
			{
				if ((this._ParcelID != value))
				{
					this.SendPropertyChanging();
					this._ParcelID = value;
					this.SendPropertyChanged("ParcelID");
				}
			}
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreationType", DbType="Int")]
		public System.Nullable<int> CreationType
		{
			get
			{
				return this._CreationType;
			}
			set
			{
				if ((this._CreationType != value))
				{
					this.SendPropertyChanging();
					this._CreationType = value;
					this.SendPropertyChanged("CreationType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScannedWhen", DbType="DateTime")]
		public System.Nullable<System.DateTime> ScannedWhen
		{
			get
			{
				return this._ScannedWhen;
			}
			set
			{
				if ((this._ScannedWhen != value))
				{
					this.SendPropertyChanging();
					this._ScannedWhen = value;
					this.SendPropertyChanged("ScannedWhen");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="VarChar(100)")]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ManualScan", DbType="TinyInt")]
		public System.Nullable<byte> ManualScan
		{
			get
			{
				return this._ManualScan;
			}
			set
			{
				if ((this._ManualScan != value))
				{
					this.SendPropertyChanging();
					this._ManualScan = value;
					this.SendPropertyChanged("ManualScan");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExceptionID", DbType="VarChar(10)")]
		public string ExceptionID
		{
			get
			{
				return this._ExceptionID;
			}
			set
			{
				if ((this._ExceptionID != value))
				{
					this.SendPropertyChanging();
					this._ExceptionID = value;
					this.SendPropertyChanged("ExceptionID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemotePAPKID", DbType="Int")]
		public System.Nullable<int> RemotePAPKID
		{
			get
			{
				return this._RemotePAPKID;
			}
			set
			{
				if ((this._RemotePAPKID != value))
				{
					this.SendPropertyChanging();
					this._RemotePAPKID = value;
					this.SendPropertyChanged("RemotePAPKID");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Maps dbo.tblParcelTypes. Because timestamp is marked IsVersion, that rowversion alone
	/// decides concurrency on update, and every other column is set to UpdateCheck.Never.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblParcelTypes")]
	public class ParcelType : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// TinyInt identity, so only values 0 to 255 exist for this key.
		/// </summary>
		private byte _ParcelTypeID;
		
		private string _Description;
		
		private System.Nullable<short> _StandardLength;
		
		private System.Nullable<short> _StandardWidth;
		
		private System.Nullable<short> _StandardHeight;
		
		private System.Nullable<int> _StandardWeight;
		
		private bool _AllowXTracking;
		
		private System.Nullable<int> _DimWtDenominator;
		
		private System.Nullable<System.DateTime> _UpdatedWhen;
		
		private System.Data.Linq.Binary _timestamp;
		
		public ParcelType()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelTypeID", AutoSync=AutoSync.OnInsert, DbType="TinyInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public byte ParcelTypeID
		{
			get
			{
				return this._ParcelTypeID;
			}
			set
			{
				if ((this._ParcelTypeID != value))
				{
					this.SendPropertyChanging();
					this._ParcelTypeID = value;
					this.SendPropertyChanged("ParcelTypeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardLength", DbType="SmallInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> StandardLength
		{
			get
			{
				return this._StandardLength;
			}
			set
			{
				if ((this._StandardLength != value))
				{
					this.SendPropertyChanging();
					this._StandardLength = value;
					this.SendPropertyChanged("StandardLength");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardWidth", DbType="SmallInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> StandardWidth
		{
			get
			{
				return this._StandardWidth;
			}
			set
			{
				if ((this._StandardWidth != value))
				{
					this.SendPropertyChanging();
					this._StandardWidth = value;
					this.SendPropertyChanged("StandardWidth");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardHeight", DbType="SmallInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> StandardHeight
		{
			get
			{
				return this._StandardHeight;
			}
			set
			{
				if ((this._StandardHeight != value))
				{
					this.SendPropertyChanging();
					this._StandardHeight = value;
					this.SendPropertyChanged("StandardHeight");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardWeight", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> StandardWeight
		{
			get
			{
				return this._StandardWeight;
			}
			set
			{
				if ((this._StandardWeight != value))
				{
					this.SendPropertyChanging();
					this._StandardWeight = value;
					this.SendPropertyChanged("StandardWeight");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowXTracking", DbType="Bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public bool AllowXTracking
		{
			get
			{
				return this._AllowXTracking;
			}
			set
			{
				if ((this._AllowXTracking != value))
				{
					this.SendPropertyChanging();
					this._AllowXTracking = value;
					this.SendPropertyChanged("AllowXTracking");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DimWtDenominator", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> DimWtDenominator
		{
			get
			{
				return this._DimWtDenominator;
			}
			set
			{
				if ((this._DimWtDenominator != value))
				{
					this.SendPropertyChanging();
					this._DimWtDenominator = value;
					this.SendPropertyChanged("DimWtDenominator");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedWhen", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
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
		/// The database sets this value on every insert and update, so it is never written from
		/// here. AutoSync.Always reads it back after each submit so the next update compares
		/// against the current version. A stale value raises a change conflict instead of
		/// overwriting another writer's change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_timestamp", AutoSync=AutoSync.Always, DbType="rowversion NOT NULL", CanBeNull=false, IsDbGenerated=true, IsVersion=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary timestamp
		{
			get
			{
				return this._timestamp;
			}
			set
			{
				if ((this._timestamp != value))
				{
					this.SendPropertyChanging();
					this._timestamp = value;
					this.SendPropertyChanged("timestamp");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Maps dbo.tblParcelTypeTranslation. The key is the pair ParcelTypeID and CustID, and every
	/// column has UpdateCheck.Never, so an update matches the row by key alone.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblParcelTypeTranslation")]
	public class ParcelTypeTranslation : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private byte _ParcelTypeID;
		
		private System.Nullable<int> _CustID;
		
		private string _Translation;
		
		public ParcelTypeTranslation()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelTypeID", DbType="TinyInt NOT NULL", IsPrimaryKey=true, UpdateCheck=UpdateCheck.Never)]
		public byte ParcelTypeID
		{
			get
			{
				return this._ParcelTypeID;
			}
			set
			{
				if ((this._ParcelTypeID != value))
				{
					this.SendPropertyChanging();
					this._ParcelTypeID = value;
					this.SendPropertyChanged("ParcelTypeID");
				}
			}
		}
		
		/// <summary>
		/// Part of the key, yet the type allows null here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustID", DbType="Int", IsPrimaryKey=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> CustID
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Translation", DbType="VarChar(100)", UpdateCheck=UpdateCheck.Never)]
		public string Translation
		{
			get
			{
				return this._Translation;
			}
			set
			{
				if ((this._Translation != value))
				{
					this.SendPropertyChanging();
					this._Translation = value;
					this.SendPropertyChanged("Translation");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Maps dbo.tblSignature. The key is the pair PKID and Type, so one PKID can have one row per
	/// Type value.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblSignature")]
	public class tblSignature : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private decimal _PKID;
		
		private byte _Type;
		
		private string _Signature;
		
		public tblSignature()
		{
		}
		
		/// <summary>
		/// Decimal(19,2), the same type as the OrderID members elsewhere; keep it as decimal.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", DbType="Decimal(19,2) NOT NULL", IsPrimaryKey=true)]
		public decimal PKID
		{
			get
			{
				return this._PKID;
			}
			set
			{
				if ((this._PKID != value))
				{
					this.SendPropertyChanging();
					this._PKID = value;
					this.SendPropertyChanged("PKID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="TinyInt NOT NULL", IsPrimaryKey=true)]
		public byte Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}
		
		/// <summary>
		/// VarChar(MAX) with UpdateCheck.Never, so the large text stays out of the update's WHERE
		/// clause. Updates match on the two key columns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Signature", DbType="VarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string Signature
		{
			get
			{
				return this._Signature;
			}
			set
			{
				if ((this._Signature != value))
				{
					this.SendPropertyChanging();
					this._Signature = value;
					this.SendPropertyChanged("Signature");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Maps dbo.tblQueue. Every column is UpdateCheck.Never and there is no version member, so an
	/// update matches only on QueueID. The last submit wins over concurrent changes.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblQueue")]
	public class Queue : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _QueueID;
		
		private System.Nullable<decimal> _OrderID;
		
		private System.Nullable<int> _ActionType;
		
		private System.Nullable<System.DateTime> _AddedToQueueTime;
		
		private System.Nullable<System.DateTime> _BeginProcessingTime;
		
		private string _ConfigType;
		
		private string _Data;
		
		private string _ContentType;
		
		private string _URL;
		
		private string _SOAPAction;
		
		private System.Nullable<int> _NumAttempts;
		
		private string _LastResult;
		
		private string _RemoteUsername;
		
		private string _RemotePassword;
		
		private string _RemoteDirectory;
		
		private string _RemoteFilename;
		
		private string _RemoteTempDirectory;
		
		private System.Nullable<bool> _Success;
		
		private System.Nullable<bool> _Debug;
		
		public Queue()
		{
		}
		
		/// <summary>
		/// Identity key that stays 0 until the row is inserted and is then read back after the
		/// submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QueueID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int QueueID
		{
			get
			{
				return this._QueueID;
			}
			set
			{
				if ((this._QueueID != value))
				{
					this.SendPropertyChanging();
					this._QueueID = value;
					this.SendPropertyChanged("QueueID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderID", DbType="Decimal(19,2)", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> OrderID
		{
			get
			{
				return this._OrderID;
			}
			set
			{
				if ((this._OrderID != value))
				{
					this.SendPropertyChanging();
					this._OrderID = value;
					this.SendPropertyChanged("OrderID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActionType", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> ActionType
		{
			get
			{
				return this._ActionType;
			}
			set
			{
				if ((this._ActionType != value))
				{
					this.SendPropertyChanging();
					this._ActionType = value;
					this.SendPropertyChanged("ActionType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AddedToQueueTime", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> AddedToQueueTime
		{
			get
			{
				return this._AddedToQueueTime;
			}
			set
			{
				if ((this._AddedToQueueTime != value))
				{
					this.SendPropertyChanging();
					this._AddedToQueueTime = value;
					this.SendPropertyChanged("AddedToQueueTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BeginProcessingTime", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> BeginProcessingTime
		{
			get
			{
				return this._BeginProcessingTime;
			}
			set
			{
				if ((this._BeginProcessingTime != value))
				{
					this.SendPropertyChanging();
					this._BeginProcessingTime = value;
					this.SendPropertyChanged("BeginProcessingTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConfigType", DbType="VarChar(15)", UpdateCheck=UpdateCheck.Never)]
		public string ConfigType
		{
			get
			{
				return this._ConfigType;
			}
			set
			{
				if ((this._ConfigType != value))
				{
					this.SendPropertyChanging();
					this._ConfigType = value;
					this.SendPropertyChanged("ConfigType");
				}
			}
		}
		
		/// <summary>
		/// SQL Server cannot compare Text values with =, so this column has to stay out of the
		/// update check.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Data", DbType="Text", UpdateCheck=UpdateCheck.Never)]
		public string Data
		{
			get
			{
				return this._Data;
			}
			set
			{
				if ((this._Data != value))
				{
					this.SendPropertyChanging();
					this._Data = value;
					this.SendPropertyChanged("Data");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContentType", DbType="VarChar(100)", UpdateCheck=UpdateCheck.Never)]
		public string ContentType
		{
			get
			{
				return this._ContentType;
			}
			set
			{
				if ((this._ContentType != value))
				{
					this.SendPropertyChanging();
					this._ContentType = value;
					this.SendPropertyChanged("ContentType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_URL", DbType="VarChar(1000)", UpdateCheck=UpdateCheck.Never)]
		public string URL
		{
			get
			{
				return this._URL;
			}
			set
			{
				if ((this._URL != value))
				{
					this.SendPropertyChanging();
					this._URL = value;
					this.SendPropertyChanged("URL");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SOAPAction", DbType="VarChar(1000)", UpdateCheck=UpdateCheck.Never)]
		public string SOAPAction
		{
			get
			{
				return this._SOAPAction;
			}
			set
			{
				if ((this._SOAPAction != value))
				{
					this.SendPropertyChanging();
					this._SOAPAction = value;
					this.SendPropertyChanged("SOAPAction");
				}
			}
		}
		
		/// <summary>
		/// Nullable, so null and 0 are distinct states.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumAttempts", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> NumAttempts
		{
			get
			{
				return this._NumAttempts;
			}
			set
			{
				if ((this._NumAttempts != value))
				{
					this.SendPropertyChanging();
					this._NumAttempts = value;
					this.SendPropertyChanged("NumAttempts");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastResult", DbType="VarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string LastResult
		{
			get
			{
				return this._LastResult;
			}
			set
			{
				if ((this._LastResult != value))
				{
					this.SendPropertyChanging();
					this._LastResult = value;
					this.SendPropertyChanged("LastResult");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteUsername", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string RemoteUsername
		{
			get
			{
				return this._RemoteUsername;
			}
			set
			{
				if ((this._RemoteUsername != value))
				{
					this.SendPropertyChanging();
					this._RemoteUsername = value;
					this.SendPropertyChanged("RemoteUsername");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemotePassword", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string RemotePassword
		{
			get
			{
				return this._RemotePassword;
			}
			set
			{
				if ((this._RemotePassword != value))
				{
					this.SendPropertyChanging();
					this._RemotePassword = value;
					this.SendPropertyChanged("RemotePassword");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteDirectory", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string RemoteDirectory
		{
			get
			{
				return this._RemoteDirectory;
			}
			set
			{
				if ((this._RemoteDirectory != value))
				{
					this.SendPropertyChanging();
					this._RemoteDirectory = value;
					this.SendPropertyChanged("RemoteDirectory");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteFilename", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string RemoteFilename
		{
			get
			{
				return this._RemoteFilename;
			}
			set
			{
				if ((this._RemoteFilename != value))
				{
					this.SendPropertyChanging();
					this._RemoteFilename = value;
					this.SendPropertyChanged("RemoteFilename");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteTempDirectory", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string RemoteTempDirectory
		{
			get
			{
				return this._RemoteTempDirectory;
			}
			set
			{
				if ((this._RemoteTempDirectory != value))
				{
					this.SendPropertyChanging();
					this._RemoteTempDirectory = value;
					this.SendPropertyChanged("RemoteTempDirectory");
				}
			}
		}
		
		/// <summary>
		/// Success and Debug are nullable bits with three states each. Test for true or false
		/// explicitly where null must be told apart.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Success", DbType="Bit", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> Success
		{
			get
			{
				return this._Success;
			}
			set
			{
				if ((this._Success != value))
				{
					this.SendPropertyChanging();
					this._Success = value;
					this.SendPropertyChanged("Success");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Debug", DbType="Bit", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> Debug
		{
			get
			{
				return this._Debug;
			}
			set
			{
				if ((this._Debug != value))
				{
					this.SendPropertyChanging();
					this._Debug = value;
					this.SendPropertyChanged("Debug");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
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
