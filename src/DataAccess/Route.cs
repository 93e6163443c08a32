/*
 * Maps one row of dbo.tblRoutes to a LINQ to SQL entity, with a property per column plus three
 * associations: a ContractStop child set and Driver and Fleet parent references. Every setter does
 * nothing when the value is unchanged; otherwise it raises PropertyChanging before the write and
 * PropertyChanged after it, which is how a DataContext tracks edits. The raw keys DriverID and
 * AssignedFleet share state with the Driver and Fleet references. Once a reference has been loaded
 * or assigned, the key setter throws, so changes must then go through the reference setter, which
 * updates both. The ContractStops set calls back into attach_ContractStops and
 * detach_ContractStops so each stop's Route pointer follows its membership.
 */
namespace LordeVan.MiddleTier.DataAccess
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblRoutes")]
	public class Route : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every instance and every setter, so PropertyChanging always reports an empty
		/// property name and a handler cannot tell which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Primary key, VarChar(10); it is also the key the ContractStops association matches
		/// against ContractStop.RouteID.
		/// </summary>
		private string _RouteID;
		
		private System.Nullable<int> _GroupID;
		
		private System.Nullable<int> _DriverID;
		
		private bool _IsActive;
		
		private string _Description;
		
		private System.Nullable<int> _PayStyle;
		
		private System.Nullable<decimal> _PayAmount;
		
		private string _CreatedBy;
		
		private System.Nullable<System.DateTime> _CreatedWhen;
		
		private string _UpdatedBy;
		
		private System.Nullable<System.DateTime> _UpdatedWhen;
		
		private System.Nullable<int> _AssignedFleet;
		
		private System.Nullable<System.DateTime> _ScheduledStartTime;
		
		private System.Nullable<System.DateTime> _ScheduledEndTime;
		
		private System.Nullable<decimal> _PayMinWeekday;
		
		private System.Nullable<decimal> _PayMaxWeekday;
		
		private System.Nullable<decimal> _PayMinWeekend;
		
		private System.Nullable<decimal> _PayMaxWeekend;
		
		private string _Reference;
		
		private byte _TrackingLevel;
		
		private System.Nullable<decimal> _EstimatedMileage;
		
		private System.Nullable<int> _FirstStopID;
		
		private System.Nullable<decimal> _RecurrencePKID;
		
		private System.Nullable<decimal> _ReversalAmount;
		
		private decimal _DriverSurcharge;
		
		/// <summary>
		/// Child stops whose RouteID equals this route's RouteID; it is created once in the
		/// constructor and never replaced, only refilled through Assign.
		/// </summary>
		private EntitySet<ContractStop> _ContractStops;
		
		/// <summary>
		/// Holds the Driver entity for _DriverID; a default EntityRef holds no value, so
		/// HasLoadedOrAssignedValue stays false until it is loaded or assigned.
		/// </summary>
		private EntityRef<Driver> _Driver;
		
		private EntityRef<Fleet> _Fleet;
		
		public Route()
		{
			// The two callbacks run when a stop is added to or removed from the set, keeping each
			// stop's Route in step with the collection.
			this._ContractStops = new EntitySet<ContractStop>(new Action<ContractStop>(this.attach_ContractStops), new Action<ContractStop>(this.detach_ContractStops));
			// Starting with empty references leaves DriverID and AssignedFleet free to be set
			// directly on a new route.
			this._Driver = default(EntityRef<Driver>);
			this._Fleet = default(EntityRef<Fleet>);
		}
		
		/// <summary>
		/// UpdateCheck.Never on this and every other column keeps them all out of the optimistic
		/// concurrency check, so an update is not rejected when another writer changed the row in
		/// between.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteID", DbType="VarChar(10) NOT NULL", CanBeNull=false, IsPrimaryKey=true, UpdateCheck=UpdateCheck.Never)]
		public string RouteID
		{
			get
			{
				return this._RouteID;
			}
			set
			{
				// For strings, != compares by value, so assigning an equal string raises no events
				// and marks nothing as changed.
				if ((this._RouteID != value))
				{
					this.SendPropertyChanging();
					this._RouteID = value;
					this.SendPropertyChanged("RouteID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GroupID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> GroupID
		{
			get
			{
				return this._GroupID;
			}
			set
			{
				// Lifted nullable comparison: null against 5 counts as different and null against
				// null as equal, so clearing an already null value is a no-op.
				if ((this._GroupID != value))
				{
					this.SendPropertyChanging();
					this._GroupID = value;
					this.SendPropertyChanged("GroupID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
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
					// Once the Driver reference holds a value, changing only the key would leave
					// it pointing at the wrong driver. Example: after route.Driver has been read
					// or set, route.DriverID = 7 throws, while route.Driver = driverWithId7
					// updates both.
					if (this._Driver.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._DriverID = value;
					this.SendPropertyChanged("DriverID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsActive", DbType="Bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayStyle", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> PayStyle
		{
			get
			{
				return this._PayStyle;
			}
			set
			{
				if ((this._PayStyle != value))
				{
					this.SendPropertyChanging();
					this._PayStyle = value;
					this.SendPropertyChanged("PayStyle");
				}
			}
		}
		
		/// <summary>
		/// SmallMoney has a narrower range than decimal, so a value that fits in the property can
		/// still fail when written to this column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayAmount", DbType="SmallMoney", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PayAmount
		{
			get
			{
				return this._PayAmount;
			}
			set
			{
				if ((this._PayAmount != value))
				{
					this.SendPropertyChanging();
					this._PayAmount = value;
					this.SendPropertyChanged("PayAmount");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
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
		/// SmallDateTime keeps minute precision, so seconds are lost on save; UpdatedWhen uses
		/// DateTime and keeps them.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedWhen", DbType="SmallDateTime", UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedBy", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AssignedFleet", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> AssignedFleet
		{
			get
			{
				return this._AssignedFleet;
			}
			set
			{
				if ((this._AssignedFleet != value))
				{
					// Same guard as DriverID: once the Fleet reference holds a value, the key can
					// only change through the Fleet setter.
					if (this._Fleet.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._AssignedFleet = value;
					this.SendPropertyChanged("AssignedFleet");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduledStartTime", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> ScheduledStartTime
		{
			get
			{
				return this._ScheduledStartTime;
			}
			set
			{
				if ((this._ScheduledStartTime != value))
				{
					this.SendPropertyChanging();
					this._ScheduledStartTime = value;
					this.SendPropertyChanged("ScheduledStartTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduledEndTime", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> ScheduledEndTime
		{
			get
			{
				return this._ScheduledEndTime;
			}
			set
			{
				if ((this._ScheduledEndTime != value))
				{
					this.SendPropertyChanging();
					this._ScheduledEndTime = value;
					this.SendPropertyChanged("ScheduledEndTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayMinWeekday", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PayMinWeekday
		{
			get
			{
				return this._PayMinWeekday;
			}
			set
			{
				if ((this._PayMinWeekday != value))
				{
					this.SendPropertyChanging();
					this._PayMinWeekday = value;
					this.SendPropertyChanged("PayMinWeekday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayMaxWeekday", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PayMaxWeekday
		{
			get
			{
				return this._PayMaxWeekday;
			}
			set
			{
				if ((this._PayMaxWeekday != value))
				{
					this.SendPropertyChanging();
					this._PayMaxWeekday = value;
					this.SendPropertyChanged("PayMaxWeekday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayMinWeekend", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PayMinWeekend
		{
			get
			{
				return this._PayMinWeekend;
			}
			set
			{
				if ((this._PayMinWeekend != value))
				{
					this.SendPropertyChanging();
					this._PayMinWeekend = value;
					this.SendPropertyChanged("PayMinWeekend");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayMaxWeekend", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PayMaxWeekend
		{
			get
			{
				return this._PayMaxWeekend;
			}
			set
			{
				if ((this._PayMaxWeekend != value))
				{
					this.SendPropertyChanging();
					this._PayMaxWeekend = value;
					this.SendPropertyChanged("PayMaxWeekend");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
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
		
		/// <summary>
		/// byte matches TinyInt NOT NULL, so the value is limited to 0 through 255 and defaults to
		/// 0 on a new route.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TrackingLevel", DbType="TinyInt NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public byte TrackingLevel
		{
			get
			{
				return this._TrackingLevel;
			}
			set
			{
				if ((this._TrackingLevel != value))
				{
					this.SendPropertyChanging();
					this._TrackingLevel = value;
					this.SendPropertyChanged("TrackingLevel");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EstimatedMileage", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> EstimatedMileage
		{
			get
			{
				return this._EstimatedMileage;
			}
			set
			{
				if ((this._EstimatedMileage != value))
				{
					this.SendPropertyChanging();
					this._EstimatedMileage = value;
					this.SendPropertyChanged("EstimatedMileage");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstStopID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> FirstStopID
		{
			get
			{
				return this._FirstStopID;
			}
			set
			{
				if ((this._FirstStopID != value))
				{
					this.SendPropertyChanging();
					this._FirstStopID = value;
					this.SendPropertyChanged("FirstStopID");
				}
			}
		}
		
		/// <summary>
		/// Decimal(19,2) stores two decimal places, so any further digits in the decimal value are
		/// not kept in the column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecurrencePKID", DbType="Decimal(19,2)", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> RecurrencePKID
		{
			get
			{
				return this._RecurrencePKID;
			}
			set
			{
				if ((this._RecurrencePKID != value))
				{
					this.SendPropertyChanging();
					this._RecurrencePKID = value;
					this.SendPropertyChanged("RecurrencePKID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReversalAmount", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> ReversalAmount
		{
			get
			{
				return this._ReversalAmount;
			}
			set
			{
				if ((this._ReversalAmount != value))
				{
					this.SendPropertyChanging();
					this._ReversalAmount = value;
					this.SendPropertyChanged("ReversalAmount");
				}
			}
		}
		
		/// <summary>
		/// Not nullable, so a new route carries 0 here unless it is set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverSurcharge", DbType="Money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal DriverSurcharge
		{
			get
			{
				return this._DriverSurcharge;
			}
			set
			{
				if ((this._DriverSurcharge != value))
				{
					this.SendPropertyChanging();
					this._DriverSurcharge = value;
					this.SendPropertyChanged("DriverSurcharge");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Route_ContractStop", Storage="_ContractStops", ThisKey="RouteID", OtherKey="RouteID")]
		public EntitySet<ContractStop> ContractStops
		{
			get
			{
				return this._ContractStops;
			}
			set
			{
				// Assign replaces the set's contents. Removed stops go through
				// detach_ContractStops and added ones through attach_ContractStops.
				this._ContractStops.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Driver_Route", Storage="_Driver", ThisKey="DriverID", OtherKey="DriverID", IsForeignKey=true)]
		public Driver Driver
		{
			get
			{
				return this._Driver.Entity;
			}
			set
			{
				Driver previousValue = this._Driver.Entity;
				// The second test lets the setter run even when both values are null but nothing
				// has been loaded. Example: assigning null to an unloaded reference still marks it
				// assigned and clears DriverID.
				if (((previousValue != value) 
							|| (this._Driver.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the removal. If the removal calls back
						// into this setter with null, previousValue and value are then both null
						// and the reference counts as assigned, so that inner call does nothing.
						this._Driver.Entity = null;
						previousValue.Routes.Remove(this);
					}
					this._Driver.Entity = value;
					if ((value != null))
					{
						value.Routes.Add(this);
						// Writes the field directly, because the DriverID setter would throw now
						// that the reference is assigned. No separate DriverID change event is
						// raised.
						this._DriverID = value.DriverID;
					}
					else
					{
						// Detaching the driver also nulls the stored key, so saving writes NULL to
						// DriverID.
						this._DriverID = default(Nullable<int>);
					}
					this.SendPropertyChanged("Driver");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Fleet_Route", Storage="_Fleet", ThisKey="AssignedFleet", OtherKey="FleetID", IsForeignKey=true)]
		public Fleet Fleet
		{
			get
			{
				return this._Fleet.Entity;
			}
			set
			{
				Fleet previousValue = this._Fleet.Entity;
				if (((previousValue != value) 
							|| (this._Fleet.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before the removal for the same re-entry reason as in the Driver
						// setter.
						this._Fleet.Entity = null;
						previousValue.Routes.Remove(this);
					}
					this._Fleet.Entity = value;
					if ((value != null))
					{
						value.Routes.Add(this);
						// The key is copied from FleetID, the other side of this association's key
						// pair, into the field directly so the throwing AssignedFleet setter is
						// bypassed.
						this._AssignedFleet = value.FleetID;
					}
					else
					{
						// A null Fleet empties AssignedFleet, so the column is written as NULL on
						// save.
						this._AssignedFleet = default(Nullable<int>);
					}
					this.SendPropertyChanged("Fleet");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before each field write so a tracker can capture the old value first. Without
		/// handlers it does nothing. It is virtual, so a subclass can change how notifications go
		/// out.
		/// </summary>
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
				// Unlike PropertyChanging, this builds new event args for each call and carries
				// the real property name; for the associations that is "Driver" or "Fleet" rather
				// than the key name.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Called by the ContractStops set when a stop is added. It signals this route as changing,
		/// then points the stop's Route at this route.
		/// </summary>
		private void attach_ContractStops(ContractStop entity)
		{
			this.SendPropertyChanging();
			entity.Route = this;
		}
		
		/// <summary>
		/// Called by the ContractStops set when a stop is removed. It clears the stop's Route, so
		/// the stop no longer refers to this route.
		/// </summary>
		private void detach_ContractStops(ContractStop entity)
		{
			this.SendPropertyChanging();
			entity.Route = null;
		}
	}
}
