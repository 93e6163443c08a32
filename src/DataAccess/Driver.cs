/*
 * Maps one row of the dbo.tblDrivers table to a LINQ to SQL entity with change notification. Every
 * column setter compares the new value with the stored one and raises PropertyChanging and then
 * PropertyChanged only when it differs. The foreign key columns WorkerID and FleetID are linked to
 * the Worker and Fleet references. Once a reference is loaded or assigned, the key can only change
 * through that reference. The Routes collection calls back into this class on add and remove so
 * that each Route's Driver side stays in step.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System;

namespace LordeVan.MiddleTier.DataAccess
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblDrivers")]
	public class Driver : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is passed on every PropertyChanging
		/// event, so handlers learn that some change is coming but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _DriverID;
		
		private System.Nullable<int> _WorkerID;
		
		private System.Nullable<int> _VehicleID;
		
		private System.Nullable<int> _FleetID;
		
		private System.Nullable<byte> _Performance;
		
		private string _Comments;
		
		private string _Email;
		
		private string _HomeZip;
		
		private string _CreatedBy;
		
		private System.Nullable<System.DateTime> _CreatedWhen;
		
		private string _UpdatedBy;
		
		private System.Nullable<System.DateTime> _UpdatedWhen;
		
		private System.Nullable<int> _PrimaryMessageFormat;
		
		private string _SecondaryEmail;
		
		private System.Nullable<int> _SecondaryMessageFormat;
		
		private bool _AllowRemoteCheckin;
		
		private bool _AllowRemoteCheckout;
		
		private System.Nullable<System.DateTime> _PreferredEndTime;
		
		private int _DistanceToOffice;
		
		private bool _AllowAccessorials;
		
		private System.Nullable<System.DateTime> _LastStatusUpdate;
		
		private System.Nullable<System.DateTime> _SessionUpdate;
		
		private string _CurrentXTVersion;
		
		private System.Nullable<bool> _DefaultApprovePendingItems;
		
		/// <summary>
		/// Routes whose DriverID matches this driver's DriverID, per the Driver_Route association
		/// below.
		/// </summary>
		private EntitySet<Route> _Routes;
		
		/// <summary>
		/// Holds the loaded or assigned Fleet; FleetID mirrors its key while it is set.
		/// </summary>
		private EntityRef<Fleet> _Fleet;
		
		private EntityRef<Worker> _Worker;
		
    public Driver()
    {
      // The two callbacks run when a Route is added to or removed from this set, and they keep
      // each Route's Driver reference matching its membership.
      this._Routes = new EntitySet<Route>(new Action<Route>(this.attach_Routes), new Action<Route>(this.detach_Routes));
      // A default EntityRef reports no loaded or assigned value, so the WorkerID and FleetID
      // setters may still change the raw keys until a reference is set.
      this._Fleet = default(EntityRef<Fleet>);
      this._Worker = default(EntityRef<Worker>);
    }
		
		/// <summary>
		/// Primary key; the association to Routes joins on this value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int DriverID
		{
			get
			{
				return this._DriverID;
			}
			set
			{
				if ((this._DriverID != value))
				{
					this.SendPropertyChanging();
					this._DriverID = value;
					this.SendPropertyChanged("DriverID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WorkerID", DbType="Int")]
		public System.Nullable<int> WorkerID
		{
			get
			{
				return this._WorkerID;
			}
			set
			{
				// Lifted nullable comparison: null against null counts as equal and null against 5
				// counts as different. Setting the same value therefore passes quietly even when a
				// Worker is attached.
				if ((this._WorkerID != value))
				{
                    // When a Worker is attached, its key governs this column. Example: after
                    // Worker is set to a worker whose WorkerID is 5, setting WorkerID to 7 throws
                    // here, while setting it to 5 never reaches this check. Change the Worker
                    // property instead.
                    if (this._Worker.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
					this.SendPropertyChanging();
					this._WorkerID = value;
					this.SendPropertyChanged("WorkerID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VehicleID", DbType="Int")]
		public System.Nullable<int> VehicleID
		{
			get
			{
				return this._VehicleID;
			}
			set
			{
				if ((this._VehicleID != value))
				{
					// VehicleID has no associated reference in this class, so it can be set
					// freely.
					this.SendPropertyChanging();
					this._VehicleID = value;
					this.SendPropertyChanged("VehicleID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FleetID", DbType="Int")]
		public System.Nullable<int> FleetID
		{
			get
			{
				return this._FleetID;
			}
			set
			{
				if ((this._FleetID != value))
				{
                    // Same rule as WorkerID: with a Fleet attached, only the Fleet property may
                    // change FleetID.
                    if (this._Fleet.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
					this.SendPropertyChanging();
					this._FleetID = value;
					this.SendPropertyChanged("FleetID");
				}
			}
		}
		
		/// <summary>
		/// TinyInt maps to byte, so values are limited to 0 through 255 or null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Performance", DbType="TinyInt")]
		public System.Nullable<byte> Performance
		{
			get
			{
				return this._Performance;
			}
			set
			{
				if ((this._Performance != value))
				{
					this.SendPropertyChanging();
					this._Performance = value;
					this.SendPropertyChanged("Performance");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comments", DbType="VarChar(50)")]
		public string Comments
		{
			get
			{
				return this._Comments;
			}
			set
			{
				// String inequality compares by value, so assigning equal text held in a different
				// string instance raises no events.
				if ((this._Comments != value))
				{
					// The setter does not check length; only the VarChar(50) column type carries
					// that limit.
					this.SendPropertyChanging();
					this._Comments = value;
					this.SendPropertyChanged("Comments");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email", DbType="VarChar(150)")]
		public string Email
		{
			get
			{
				return this._Email;
			}
			set
			{
				if ((this._Email != value))
				{
					this.SendPropertyChanging();
					this._Email = value;
					this.SendPropertyChanged("Email");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomeZip", DbType="VarChar(7)")]
		public string HomeZip
		{
			get
			{
				return this._HomeZip;
			}
			set
			{
				if ((this._HomeZip != value))
				{
					this.SendPropertyChanging();
					this._HomeZip = value;
					this.SendPropertyChanged("HomeZip");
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrimaryMessageFormat", DbType="Int")]
		public System.Nullable<int> PrimaryMessageFormat
		{
			get
			{
				return this._PrimaryMessageFormat;
			}
			set
			{
				if ((this._PrimaryMessageFormat != value))
				{
					this.SendPropertyChanging();
					this._PrimaryMessageFormat = value;
					this.SendPropertyChanged("PrimaryMessageFormat");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SecondaryEmail", DbType="VarChar(150)")]
		public string SecondaryEmail
		{
			get
			{
				return this._SecondaryEmail;
			}
			set
			{
				if ((this._SecondaryEmail != value))
				{
					this.SendPropertyChanging();
					this._SecondaryEmail = value;
					this.SendPropertyChanged("SecondaryEmail");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SecondaryMessageFormat", DbType="Int")]
		public System.Nullable<int> SecondaryMessageFormat
		{
			get
			{
				return this._SecondaryMessageFormat;
			}
			set
			{
				if ((this._SecondaryMessageFormat != value))
				{
					this.SendPropertyChanging();
					this._SecondaryMessageFormat = value;
					this.SendPropertyChanged("SecondaryMessageFormat");
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL maps to a plain bool, which starts false on a new Driver until it is set or
		/// loaded.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowRemoteCheckin", DbType="Bit NOT NULL")]
		public bool AllowRemoteCheckin
		{
			get
			{
				return this._AllowRemoteCheckin;
			}
			set
			{
				if ((this._AllowRemoteCheckin != value))
				{
					this.SendPropertyChanging();
					this._AllowRemoteCheckin = value;
					this.SendPropertyChanged("AllowRemoteCheckin");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowRemoteCheckout", DbType="Bit NOT NULL")]
		public bool AllowRemoteCheckout
		{
			get
			{
				return this._AllowRemoteCheckout;
			}
			set
			{
				if ((this._AllowRemoteCheckout != value))
				{
					this.SendPropertyChanging();
					this._AllowRemoteCheckout = value;
					this.SendPropertyChanged("AllowRemoteCheckout");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PreferredEndTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> PreferredEndTime
		{
			get
			{
				return this._PreferredEndTime;
			}
			set
			{
				if ((this._PreferredEndTime != value))
				{
					this.SendPropertyChanging();
					this._PreferredEndTime = value;
					this.SendPropertyChanged("PreferredEndTime");
				}
			}
		}
		
		/// <summary>
		/// Int NOT NULL maps to a plain int, so a new Driver holds 0 here until it is set or
		/// loaded.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DistanceToOffice", DbType="Int NOT NULL")]
		public int DistanceToOffice
		{
			get
			{
				return this._DistanceToOffice;
			}
			set
			{
				if ((this._DistanceToOffice != value))
				{
					this.SendPropertyChanging();
					this._DistanceToOffice = value;
					this.SendPropertyChanged("DistanceToOffice");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowAccessorials", DbType="Bit NOT NULL")]
		public bool AllowAccessorials
		{
			get
			{
				return this._AllowAccessorials;
			}
			set
			{
				if ((this._AllowAccessorials != value))
				{
					this.SendPropertyChanging();
					this._AllowAccessorials = value;
					this.SendPropertyChanged("AllowAccessorials");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastStatusUpdate", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastStatusUpdate
		{
			get
			{
				return this._LastStatusUpdate;
			}
			set
			{
				if ((this._LastStatusUpdate != value))
				{
					this.SendPropertyChanging();
					this._LastStatusUpdate = value;
					this.SendPropertyChanged("LastStatusUpdate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SessionUpdate", DbType="DateTime")]
		public System.Nullable<System.DateTime> SessionUpdate
		{
			get
			{
				return this._SessionUpdate;
			}
			set
			{
				if ((this._SessionUpdate != value))
				{
					this.SendPropertyChanging();
					this._SessionUpdate = value;
					this.SendPropertyChanged("SessionUpdate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrentXTVersion", DbType="VarChar(15)")]
		public string CurrentXTVersion
		{
			get
			{
				return this._CurrentXTVersion;
			}
			set
			{
				if ((this._CurrentXTVersion != value))
				{
					this.SendPropertyChanging();
					this._CurrentXTVersion = value;
					this.SendPropertyChanged("CurrentXTVersion");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultApprovePendingItems", DbType="Bit")]
		public System.Nullable<bool> DefaultApprovePendingItems
		{
			get
			{
				return this._DefaultApprovePendingItems;
			}
			set
			{
				if ((this._DefaultApprovePendingItems != value))
				{
					this.SendPropertyChanging();
					this._DefaultApprovePendingItems = value;
					this.SendPropertyChanged("DefaultApprovePendingItems");
				}
			}
		}
		
		/// <summary>
		/// One-to-many: this driver's DriverID is matched against each Route's DriverID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Driver_Route", Storage="_Routes", ThisKey="DriverID", OtherKey="DriverID")]
		public EntitySet<Route> Routes
		{
			get
			{
				return this._Routes;
			}
			set
			{
				// Assign replaces the set's contents with the given sequence. The attach and
				// detach callbacks run for the items that enter and leave the set.
				this._Routes.Assign(value);
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this side as holding the key. FleetID here is matched to the Fleet's
		/// FleetID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Fleet_Driver", Storage="_Fleet", ThisKey="FleetID", OtherKey="FleetID", IsForeignKey=true)]
		public Fleet Fleet
		{
			get
			{
				return this._Fleet.Entity;
			}
			set
			{
				Fleet previousValue = this._Fleet.Entity;
				// The second test lets the first assignment through even when the same reference
				// is passed. In particular, assigning null to a never-loaded Fleet still runs and
				// writes a null FleetID.
				if (((previousValue != value) 
							|| (this._Fleet.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the old fleet's collection is touched.
						// If that Remove call comes back into this setter, it then finds no
						// previous fleet to remove again.
						this._Fleet.Entity = null;
						previousValue.Drivers.Remove(this);
					}
					this._Fleet.Entity = value;
					if ((value != null))
					{
						value.Drivers.Add(this);
						// The backing field is written directly. The FleetID setter would throw
						// here, because the reference now holds a value, and no FleetID change
						// event is raised. Example: assigning a Fleet with FleetID 3 leaves
						// FleetID at 3 and signals only "Fleet".
						this._FleetID = value.FleetID;
					}
					else
					{
						// Detaching the fleet also nulls the key, so the row would be saved with
						// no fleet.
						this._FleetID = default(Nullable<int>);
					}
					this.SendPropertyChanged("Fleet");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Worker_Driver", Storage="_Worker", ThisKey="WorkerID", OtherKey="WorkerID", IsForeignKey=true)]
		public Worker Worker
		{
			get
			{
				return this._Worker.Entity;
			}
			set
			{
				Worker previousValue = this._Worker.Entity;
				// Same pattern as the Fleet setter: a differing reference or a first assignment
				// both proceed.
				if (((previousValue != value) 
							|| (this._Worker.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared first, for the same reason as in the Fleet setter.
						this._Worker.Entity = null;
						previousValue.Drivers.Remove(this);
					}
					this._Worker.Entity = value;
					if ((value != null))
					{
						value.Drivers.Add(this);
						// Written through the field, so the WorkerID guard is not triggered and
						// only "Worker" is announced.
						this._WorkerID = value.WorkerID;
					}
					else
					{
						// With no worker the key becomes null.
						this._WorkerID = default(Nullable<int>);
					}
					this.SendPropertyChanged("Worker");
				}
			}
		}
		
		/// <summary>
		/// LINQ to SQL change tracking subscribes here and uses the event to note the entity before
		/// its first change is applied. This is why every setter raises it before writing the
		/// field.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before any field is written, so handlers still see the old values.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				// The shared empty-name arguments are passed whichever property is changing.
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raised after the field is written, with the property's name, so handlers see the new
		/// value.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				// A new argument object is built on each call because the name differs per
				// property.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when a Route enters Routes, either directly or through Assign. PropertyChanging is
		/// raised because the driver's collection is changing, and then the Route is pointed back
		/// at this driver.
		/// </summary>
		private void attach_Routes(Route entity)
		{
			this.SendPropertyChanging();
			entity.Driver = this;
		}
		
		/// <summary>
		/// Runs when a Route leaves Routes. The Route's Driver is cleared so it no longer refers to
		/// this driver.
		/// </summary>
		private void detach_Routes(Route entity)
		{
			this.SendPropertyChanging();
			entity.Driver = null;
		}
	}
}
