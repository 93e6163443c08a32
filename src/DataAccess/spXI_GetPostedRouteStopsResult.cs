using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Result row of a stored procedure call with the same columns as
	/// spXI_GetPostedRouteStopsETAResult except RouteID. Rows are not change-tracked, so setting a
	/// property only changes this object.
	/// </summary>
	public class spXI_GetPostedRouteStopsResult
	{
		
		/// <summary>
		/// PKID and PreferredTime are the only NOT NULL columns. A NULL in either makes reading the
		/// row throw instead of giving 0 or a default date.
		/// </summary>
		private int _PKID;
		
		private System.Nullable<int> _Sequence;
		
		private string _Stop_Address;
		
		private string _Type;
		
		/// <summary>
		/// Pieces and Weight are text here, unlike the int? members of Parcel, so compare or sum
		/// them only after parsing.
		/// </summary>
		private string _Pieces;
		
		private string _Weight;
		
		private string _Short_Remarks;
		
		private string _Time;
		
		private string _TimeZone;
		
		/// <summary>
		/// Completed_Time and Arrived_Time are independent nullable values; this type lets either
		/// be set without the other.
		/// </summary>
		private System.Nullable<System.DateTime> _Completed_Time;
		
		private System.Nullable<System.DateTime> _Arrived_Time;
		
		private string _Stop_Status;
		
		private System.DateTime _PreferredTime;
		
		/// <summary>
		/// Coordinates are null when the column is NULL. The stop and driver pairs can each be
		/// absent, so test HasValue before any distance work.
		/// </summary>
		private System.Nullable<double> _StopLat;
		
		private System.Nullable<double> _StopLon;
		
		private System.Nullable<double> _DriverLat;
		
		private System.Nullable<double> _DriverLon;
		
		private System.Nullable<System.DateTime> _DriverLastCheckin;
		
		private string _DriverHeading;
		
		private string _DriverETA;
		
		public spXI_GetPostedRouteStopsResult()
		{
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Stop_Address", DbType="VarChar(200)")]
		public string Stop_Address
		{
			get
			{
				return this._Stop_Address;
			}
			set
			{
				if ((this._Stop_Address != value))
				{
					this._Stop_Address = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="VarChar(20)")]
		public string Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this._Type = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="VarChar(20)")]
		public string Pieces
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="VarChar(20)")]
		public string Weight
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Short_Remarks", DbType="VarChar(200)")]
		public string Short_Remarks
		{
			get
			{
				return this._Short_Remarks;
			}
			set
			{
				if ((this._Short_Remarks != value))
				{
					this._Short_Remarks = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Time", DbType="VarChar(20)")]
		public string Time
		{
			get
			{
				return this._Time;
			}
			set
			{
				if ((this._Time != value))
				{
					this._Time = value;
				}
			}
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Completed_Time", DbType="DateTime")]
		public System.Nullable<System.DateTime> Completed_Time
		{
			get
			{
				return this._Completed_Time;
			}
			set
			{
				if ((this._Completed_Time != value))
				{
					this._Completed_Time = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Arrived_Time", DbType="DateTime")]
		public System.Nullable<System.DateTime> Arrived_Time
		{
			get
			{
				return this._Arrived_Time;
			}
			set
			{
				if ((this._Arrived_Time != value))
				{
					this._Arrived_Time = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Stop_Status", DbType="VarChar(50)")]
		public string Stop_Status
		{
			get
			{
				return this._Stop_Status;
			}
			set
			{
				if ((this._Stop_Status != value))
				{
					this._Stop_Status = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PreferredTime", DbType="DateTime NOT NULL")]
		public System.DateTime PreferredTime
		{
			get
			{
				return this._PreferredTime;
			}
			set
			{
				if ((this._PreferredTime != value))
				{
					this._PreferredTime = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopLat", DbType="Float")]
		public System.Nullable<double> StopLat
		{
			get
			{
				return this._StopLat;
			}
			set
			{
				if ((this._StopLat != value))
				{
					this._StopLat = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopLon", DbType="Float")]
		public System.Nullable<double> StopLon
		{
			get
			{
				return this._StopLon;
			}
			set
			{
				if ((this._StopLon != value))
				{
					this._StopLon = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverLat", DbType="Float")]
		public System.Nullable<double> DriverLat
		{
			get
			{
				return this._DriverLat;
			}
			set
			{
				if ((this._DriverLat != value))
				{
					this._DriverLat = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverLon", DbType="Float")]
		public System.Nullable<double> DriverLon
		{
			get
			{
				return this._DriverLon;
			}
			set
			{
				if ((this._DriverLon != value))
				{
					this._DriverLon = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverLastCheckin", DbType="DateTime")]
		public System.Nullable<System.DateTime> DriverLastCheckin
		{
			get
			{
				return this._DriverLastCheckin;
			}
			set
			{
				if ((this._DriverLastCheckin != value))
				{
					this._DriverLastCheckin = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverHeading", DbType="VarChar(20)")]
		public string DriverHeading
		{
			get
			{
				return this._DriverHeading;
			}
			set
			{
				if ((this._DriverHeading != value))
				{
					this._DriverHeading = value;
				}
			}
		}
		
		/// <summary>
		/// DriverETA is VarChar(20) text, not a DateTime or TimeSpan.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverETA", DbType="VarChar(20)")]
		public string DriverETA
		{
			get
			{
				return this._DriverETA;
			}
			set
			{
				if ((this._DriverETA != value))
				{
					this._DriverETA = value;
				}
			}
		}
	}
}
