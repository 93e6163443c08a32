using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Row shape for the results of a stored procedure call. It has no TableAttribute and raises no
	/// change events, so its rows are not change-tracked. Setting a property writes nothing back to
	/// the database.
	/// </summary>
	public class spXI_GetPostedRouteStopsByDateRangeResult
	{
		
		/// <summary>
		/// Non-nullable because the column is declared NOT NULL. A NULL in this column of the
		/// result makes materializing the row throw rather than yield a default date.
		/// </summary>
		private System.DateTime _PostDate;
		
		private int _PKID;
		
		private System.Nullable<int> _Sequence;
		
		private string _Stop_Address;
		
		private string _Type;
		
		/// <summary>
		/// Pieces and Weight arrive as VarChar(20) text, not as numbers like the int? members of
		/// Parcel. Callers must parse them and cope with empty or non-numeric values.
		/// </summary>
		private string _Pieces;
		
		private string _Weight;
		
		private string _Short_Remarks;
		
		/// <summary>
		/// Time is plain text, kept apart from TimeZone; no conversion to DateTime happens here.
		/// </summary>
		private string _Time;
		
		private string _TimeZone;
		
		private System.Nullable<System.DateTime> _Completed_Time;
		
		private string _Stop_Status;
		
		public spXI_GetPostedRouteStopsByDateRangeResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostDate", DbType="DateTime NOT NULL")]
		public System.DateTime PostDate
		{
			get
			{
				return this._PostDate;
			}
			set
			{
				// The equality check only skips a redundant store; nothing else in this class
				// depends on it.
				if ((this._PostDate != value))
				{
					this._PostDate = value;
				}
			}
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
	}
}
