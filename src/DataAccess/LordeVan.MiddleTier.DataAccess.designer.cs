#pragma warning disable 1591

namespace LordeVan.MiddleTier.DataAccess
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblOrderRouteStopsParcel")]
	public class OrderRouteStopsParcel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _PKID;
		
		private System.Nullable<int> _Weight;
		
		private string _Reference;
		
		private System.Nullable<int> _Pieces;
		
		private System.Nullable<int> _ParcelType;
		
		private string _Description;
		
		private System.Nullable<int> _MasterORSID;
		
		private string _Reference2;
		
		private string _MasterBarcode;
		
		private EntitySet<OrderRouteStopsParcelAssigned> _OrderRouteStopsParcelAssigneds;
		public OrderRouteStopsParcel()
		{
			this._OrderRouteStopsParcelAssigneds = new EntitySet<OrderRouteStopsParcelAssigned>(new Action<OrderRouteStopsParcelAssigned>(this.attach_OrderRouteStopsParcelAssigneds), new Action<OrderRouteStopsParcelAssigned>(this.detach_OrderRouteStopsParcelAssigneds));
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelType", DbType="Int")]
		public System.Nullable<int> ParcelType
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MasterORSID", DbType="Int")]
		public System.Nullable<int> MasterORSID
		{
			get
			{
				return this._MasterORSID;
			}
			set
			{
				if ((this._MasterORSID != value))
				{
					this.SendPropertyChanging();
					this._MasterORSID = value;
					this.SendPropertyChanged("MasterORSID");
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MasterBarcode", DbType="VarChar(50)")]
		public string MasterBarcode
		{
			get
			{
				return this._MasterBarcode;
			}
			set
			{
				if ((this._MasterBarcode != value))
				{
					this.SendPropertyChanging();
					this._MasterBarcode = value;
					this.SendPropertyChanged("MasterBarcode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OrderRouteStopsParcel_OrderRouteStopsParcelAssigned", Storage="_OrderRouteStopsParcelAssigneds", ThisKey="PKID", OtherKey="ParcelID")]
		public EntitySet<OrderRouteStopsParcelAssigned> OrderRouteStopsParcelAssigneds
		{
			get
			{
				return this._OrderRouteStopsParcelAssigneds;
			}
			set
			{
				this._OrderRouteStopsParcelAssigneds.Assign(value);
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
		
		private void attach_OrderRouteStopsParcelAssigneds(OrderRouteStopsParcelAssigned entity)
		{
			this.SendPropertyChanging();
			entity.OrderRouteStopsParcel = this;
		}
		
		private void detach_OrderRouteStopsParcelAssigneds(OrderRouteStopsParcelAssigned entity)
		{
			this.SendPropertyChanging();
			entity.OrderRouteStopsParcel = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblOrderRouteStopsParcelAssigned")]
	public class OrderRouteStopsParcelAssigned : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _PKID;
		
		private System.Nullable<decimal> _ORSID;
		
		private int _ParcelID;
		
		private System.Nullable<System.DateTime> _CreatedWhen;
		
		private System.Nullable<int> _CreationType;
		
		private System.Nullable<System.DateTime> _ScannedWhen;
		
		private string _Comment;
		
		private System.Nullable<byte> _ManualScan;
		
		private string _ExceptionID;
		
		private System.Nullable<int> _ExpectedStopScanSeq;
		
		private EntityRef<OrderRouteStopsParcel> _OrderRouteStopsParcel;
		public OrderRouteStopsParcelAssigned()
		{
			this._OrderRouteStopsParcel = default(EntityRef<OrderRouteStopsParcel>);
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ORSID", DbType="Decimal(19,2)")]
		public System.Nullable<decimal> ORSID
		{
			get
			{
				return this._ORSID;
			}
			set
			{
				if ((this._ORSID != value))
				{
					this.SendPropertyChanging();
					this._ORSID = value;
					this.SendPropertyChanged("ORSID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelID", DbType="Int NOT NULL")]
		public int ParcelID
		{
			get
			{
				return this._ParcelID;
			}
			set
			{
				if ((this._ParcelID != value))
				{
					if (this._OrderRouteStopsParcel.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExpectedStopScanSeq", DbType="Int")]
		public System.Nullable<int> ExpectedStopScanSeq
		{
			get
			{
				return this._ExpectedStopScanSeq;
			}
			set
			{
				if ((this._ExpectedStopScanSeq != value))
				{
					this.SendPropertyChanging();
					this._ExpectedStopScanSeq = value;
					this.SendPropertyChanged("ExpectedStopScanSeq");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OrderRouteStopsParcel_OrderRouteStopsParcelAssigned", Storage="_OrderRouteStopsParcel", ThisKey="ParcelID", OtherKey="PKID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public OrderRouteStopsParcel OrderRouteStopsParcel
		{
			get
			{
				return this._OrderRouteStopsParcel.Entity;
			}
			set
			{
				OrderRouteStopsParcel previousValue = this._OrderRouteStopsParcel.Entity;
				if (((previousValue != value) 
							|| (this._OrderRouteStopsParcel.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._OrderRouteStopsParcel.Entity = null;
						previousValue.OrderRouteStopsParcelAssigneds.Remove(this);
					}
					this._OrderRouteStopsParcel.Entity = value;
					if ((value != null))
					{
						value.OrderRouteStopsParcelAssigneds.Add(this);
						this._ParcelID = value.PKID;
					}
					else
					{
						this._ParcelID = default(int);
					}
					this.SendPropertyChanged("OrderRouteStopsParcel");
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
