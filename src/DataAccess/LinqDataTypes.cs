/*
 * Defines plain row classes that LINQ to SQL fills from query results: each public property
 * carries a ColumnAttribute naming the private field that backs it and the SQL Server column type
 * it reads. Every class has just a public parameterless constructor, so a row can be created empty
 * and then filled column by column. The classes share no state and do not call each other; callers
 * get them as typed rows and read the properties. When LINQ to SQL fills a row it writes the named
 * Storage fields directly, so the guarded setters run only when other code assigns a property.
 * Each setter writes only when the new value differs from the stored one and raises no change
 * notification.
 */
using System;
using System.Data.Linq;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// One row pairing a user ID with a customer number and name; a single user can appear on
	/// several rows, one per customer.
	/// </summary>
	public class spGetInternetUserCustomersResult
	{
        /// <summary>
        /// Backs UserID; LINQ to SQL writes this field by name, so renaming it without updating the
        /// Storage string in the attribute breaks the mapping.
        /// </summary>
        private string _UserID;

		private int _CustID;

		private string _CustName;

        public spGetInternetUserCustomersResult()
		{
		}

		/// <summary>
		/// CanBeNull=false tells LINQ to SQL the column is never NULL, but the C# string can still
		/// hold null, for example on a row built with the empty constructor and never filled.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				// String != compares content, not reference, so assigning an equal string skips
				// the write; null and an empty string count as different, so switching between
				// them does write.
				if ((this._UserID != value))
				{
					this._UserID = value;
				}
			}
		}
		
		/// <summary>
		/// Int NOT NULL maps to a plain int, so a NULL in this column has nowhere to go; a row
		/// created in code without a value reads 0, not null.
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
		/// No CanBeNull setting, so this column may come back NULL and the property then returns
		/// null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustName", DbType="VarChar(50)")]
		public string CustName
		{
			get
			{
				return this._CustName;
			}
			set
			{
				if ((this._CustName != value))
				{
					this._CustName = value;
				}
			}
		}
	}
	
	/// <summary>
	/// One localized caption keyed by page name and control name; all three columns are declared
	/// NOT NULL with a 50-character limit, so a longer caption cannot arrive through this mapping.
	/// </summary>
	public class spXI_GetLocalizationValuesResult
	{
		
		private string _PageName;
		
		private string _ControlName;
		
		private string _Caption;
		
		public spXI_GetLocalizationValuesResult()
		{
		}
		
		/// <summary>
		/// PageName and ControlName together identify which control the caption belongs to; neither
		/// is unique on its own.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PageName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string PageName
		{
			get
			{
				return this._PageName;
			}
			set
			{
				if ((this._PageName != value))
				{
					this._PageName = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ControlName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string ControlName
		{
			get
			{
				return this._ControlName;
			}
			set
			{
				if ((this._ControlName != value))
				{
					this._ControlName = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Caption", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string Caption
		{
			get
			{
				return this._Caption;
			}
			set
			{
				if ((this._Caption != value))
				{
					this._Caption = value;
				}
			}
		}
	}
	
	/// <summary>
	/// Row with a nullable byte tag, a nullable decimal key, long text and two required integer
	/// limits; the key and tag may be NULL while the two limits may not.
	/// </summary>
	public class spGetSignatureResult
	{
		
		/// <summary>
		/// TinyInt maps to byte?, so a present value lies between 0 and 255 and NULL becomes a null
		/// Nullable.
		/// </summary>
		private System.Nullable<byte> _Type;
		
		/// <summary>
		/// Decimal(19,2) keeps two fractional digits, so a value like 12345.67 round-trips while a
		/// key written in SQL as 12345.678 would arrive already rounded by the database.
		/// </summary>
		private System.Nullable<decimal> _PKID;
		
		private string _Signature;
		
		private int _MaxHeight;
		
		private int _MaxWidth;
		
		public spGetSignatureResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="TinyInt")]
		public System.Nullable<byte> Type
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", DbType="Decimal(19,2)")]
		public System.Nullable<decimal> PKID
		{
			get
			{
				return this._PKID;
			}
			set
			{
				// Decimal equality ignores scale: if 1.0 is stored and 1.00 is assigned, the
				// values compare equal, the write is skipped and the property keeps the scale of
				// the old value.
				if ((this._PKID != value))
				{
					this._PKID = value;
				}
			}
		}
		
		/// <summary>
		/// Text is an unbounded text column; UpdateCheck.Never keeps it out of LINQ to SQL
		/// optimistic concurrency comparisons, which large text columns cannot take part in.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Signature", DbType="Text", UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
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
					this._Signature = value;
				}
			}
		}
		
		/// <summary>
		/// MaxHeight and MaxWidth are both NOT NULL ints, so they are always present in a filled
		/// row; a row made with the empty constructor reads 0 for each.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxHeight", DbType="Int NOT NULL")]
		public int MaxHeight
		{
			get
			{
				return this._MaxHeight;
			}
			set
			{
				if ((this._MaxHeight != value))
				{
					this._MaxHeight = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxWidth", DbType="Int NOT NULL")]
		public int MaxWidth
		{
			get
			{
				return this._MaxWidth;
			}
			set
			{
				if ((this._MaxWidth != value))
				{
					this._MaxWidth = value;
				}
			}
		}
	}
	
	/// <summary>
	/// One parcel type row: a byte ID, a required description, optional standard dimensions and
	/// weight, audit columns, an optional integer divisor and a required flag with a one-character
	/// display form.
	/// </summary>
	public class spListParcelTypesResult
	{
		
		/// <summary>
		/// TinyInt NOT NULL, so type IDs run from 0 to 255 and the property is a plain byte, never
		/// null.
		/// </summary>
		private byte _ParcelTypeID;
		
		private string _Description;
		
		/// <summary>
		/// SmallInt maps to short?, so each dimension holds -32768 to 32767 when present; values
		/// outside that range cannot be stored in these fields.
		/// </summary>
		private System.Nullable<short> _StandardLength;
		
		private System.Nullable<short> _StandardWidth;
		
		private System.Nullable<short> _StandardHeight;
		
		/// <summary>
		/// Weight uses Int rather than SmallInt, giving it a far wider range than the three
		/// dimensions.
		/// </summary>
		private System.Nullable<int> _StandardWeight;
		
		private string _CreatedBy;
		
		/// <summary>
		/// SmallDateTime keeps only minute precision, so a time taken at 10:15:42 comes back as
		/// whole minutes, while UpdatedWhen uses the full DateTime type.
		/// </summary>
		private System.Nullable<System.DateTime> _CreatedWhen;
		
		private string _UpdatedBy;
		
		private System.Nullable<System.DateTime> _UpdatedWhen;
		
		/// <summary>
		/// Nullable int; any code dividing by it must first handle both null and zero, since
		/// neither is ruled out by this mapping.
		/// </summary>
		private System.Nullable<int> _DimWtDenominator;

        /// <summary>
        /// Bit NOT NULL maps to a plain bool, so the flag is always true or false in a filled row.
        /// </summary>
        private bool _AllowXTracking;

        private string _AllowXTrackingDisp;

        public spListParcelTypesResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelTypeID", DbType="TinyInt NOT NULL")]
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
					this._ParcelTypeID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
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
					this._Description = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardLength", DbType="SmallInt")]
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
					this._StandardLength = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardWidth", DbType="SmallInt")]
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
					this._StandardWidth = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardHeight", DbType="SmallInt")]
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
					this._StandardHeight = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StandardWeight", DbType="Int")]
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
					this._StandardWeight = value;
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
					this._CreatedBy = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedWhen", DbType="SmallDateTime")]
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
					this._CreatedWhen = value;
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DimWtDenominator", DbType="Int")]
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
					this._DimWtDenominator = value;
				}
			}
		}

        /// <summary>
        /// Spacing differs from the other attributes, but named arguments with or without spaces
        /// around = mean the same thing.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AllowXTracking", DbType = "Bit NOT NULL")]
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
                    this._AllowXTracking = value;
                }
            }
        }

        /// <summary>
        /// VarChar(1) NOT NULL gives a one-character string alongside the bool above; the two are
        /// separate columns and nothing here keeps them consistent with each other.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AllowXTrackingDisp", DbType = "VarChar(1) NOT NULL", CanBeNull = false)]
        public string AllowXTrackingDisp
        {
            get
            {
                return this._AllowXTrackingDisp;
            }
            set
            {
                if ((this._AllowXTrackingDisp != value))
                {
                    this._AllowXTrackingDisp = value;
                }
            }
        }
    }
	
	/// <summary>
	/// Single-column row holding a count of deleted records; a filled row always has a number, and
	/// 0 means nothing was removed.
	/// </summary>
	public class spDeleteParcelTypeResult
	{
		
		private int _RecordsDeleted;
		
		public spDeleteParcelTypeResult()
		{
		}
		
		/// <summary>
		/// Int NOT NULL, so the count is never null; a row built in code without assignment also
		/// reads 0, the same as a real zero.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordsDeleted", DbType="Int NOT NULL")]
		public int RecordsDeleted
		{
			get
			{
				return this._RecordsDeleted;
			}
			set
			{
				if ((this._RecordsDeleted != value))
				{
					this._RecordsDeleted = value;
				}
			}
		}
	}
	
	/// <summary>
	/// One row per user with permissions text, two required flags, an optional password column and
	/// an optional parent user ID; a null parent ID is allowed by the mapping.
	/// </summary>
	public class spGetPermissionsRecursiveResult
	{
		
		private string _UserID;
		
		private string _Permissions;
		
		private bool _OSDOnOff;
		
		private bool _TipOfDay;
		
		private string _Password;
		
		private string _ParentUserID;
		
		public spGetPermissionsRecursiveResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					this._UserID = value;
				}
			}
		}
		
		/// <summary>
		/// Text with UpdateCheck.Never, the same treatment as Signature above: no length limit and
		/// excluded from concurrency checks.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Permissions", DbType="Text", UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string Permissions
		{
			get
			{
				return this._Permissions;
			}
			set
			{
				if ((this._Permissions != value))
				{
					this._Permissions = value;
				}
			}
		}
		
		/// <summary>
		/// OSDOnOff and TipOfDay are both Bit NOT NULL, so each maps to a plain bool that is always
		/// set in a filled row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OSDOnOff", DbType="Bit NOT NULL")]
		public bool OSDOnOff
		{
			get
			{
				return this._OSDOnOff;
			}
			set
			{
				if ((this._OSDOnOff != value))
				{
					this._OSDOnOff = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TipOfDay", DbType="Bit NOT NULL")]
		public bool TipOfDay
		{
			get
			{
				return this._TipOfDay;
			}
			set
			{
				if ((this._TipOfDay != value))
				{
					this._TipOfDay = value;
				}
			}
		}
		
		/// <summary>
		/// VarChar(500) and nullable, so this property can be null and holds at most 500 characters
		/// as read.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Password", DbType="VarChar(500)")]
		public string Password
		{
			get
			{
				return this._Password;
			}
			set
			{
				if ((this._Password != value))
				{
					this._Password = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable VarChar(50); a null here is a valid value, so code walking from a user to its
		/// parent has to stop on null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentUserID", DbType="VarChar(50)")]
		public string ParentUserID
		{
			get
			{
				return this._ParentUserID;
			}
			set
			{
				if ((this._ParentUserID != value))
				{
					this._ParentUserID = value;
				}
			}
		}
	}
	
	/// <summary>
	/// Text for one parcel type, optionally tied to a customer; the ParcelTypeID matches the byte
	/// ID type used in the parcel type list row above.
	/// </summary>
	public class spGetParcelTypeTranslationsResult
	{
		
		private byte _ParcelTypeID;
		
		private string _Translation;
		
		private System.Nullable<int> _CustID;
		
		public spGetParcelTypeTranslationsResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelTypeID", DbType="TinyInt NOT NULL")]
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
					this._ParcelTypeID = value;
				}
			}
		}
		
		/// <summary>
		/// Translation allows 100 characters, twice the 50 allowed for the parcel type Description
		/// column above.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Translation", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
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
					this._Translation = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable here, unlike the required CustID in the first class, so a row may carry a
		/// translation with no customer attached.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustID", DbType="Int")]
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
					this._CustID = value;
				}
			}
		}
	}
	
	/// <summary>
	/// One route summary row; every column is nullable, and the parcel counts arrive as strings of
	/// up to 100 characters rather than numbers.
	/// </summary>
	public class spXI_GetRoutesResult
	{
		
		private string _RouteID;
		
		private string _Description;
		
		private System.Nullable<int> _FleetID;
		
		private string _FleetName;
		
		private System.Nullable<int> _DriverID;
		
		/// <summary>
		/// Start and end times are VarChar(5) strings, not DateTime, so anything comparing or
		/// sorting them works on text.
		/// </summary>
		private string _Start_Time;
		
		private string _End_Time;
		
		private System.Nullable<int> _Stops;
		
		private System.Nullable<int> _Completed;
		
		/// <summary>
		/// Status and StatusPreferred are separate nullable ints; each may be null independently of
		/// the other.
		/// </summary>
		private System.Nullable<int> _Status;
		
		private System.Nullable<int> _StatusPreferred;
		
		/// <summary>
		/// Declared as VarChar(100), so these totals are text; turning them into numbers is left to
		/// the caller and must allow for null.
		/// </summary>
		private string _TotalParcels;
		
		private string _OverParcels;
		
		private string _Short;
		
		private string _Exceptions;
		
		private string _StopLevelExceptions;
		
		private string _PickedUpParcels;

        private string _DeliveredParcels;

        public spXI_GetRoutesResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteID", DbType="VarChar(10)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(50)")]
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
					this._Description = value;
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
					this._FleetID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FleetName", DbType="VarChar(50)")]
		public string FleetName
		{
			get
			{
				return this._FleetName;
			}
			set
			{
				if ((this._FleetName != value))
				{
					this._FleetName = value;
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
		
		/// <summary>
		/// Name="[Start Time]" maps a column whose name contains a space; the brackets quote it for
		/// SQL, and the property name swaps the space for an underscore.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Start Time]", Storage="_Start_Time", DbType="VarChar(5)")]
		public string Start_Time
		{
			get
			{
				return this._Start_Time;
			}
			set
			{
				if ((this._Start_Time != value))
				{
					this._Start_Time = value;
				}
			}
		}
		
		/// <summary>
		/// Same bracketed mapping as Start_Time, for a column named with a space.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[End Time]", Storage="_End_Time", DbType="VarChar(5)")]
		public string End_Time
		{
			get
			{
				return this._End_Time;
			}
			set
			{
				if ((this._End_Time != value))
				{
					this._End_Time = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Stops", DbType="Int")]
		public System.Nullable<int> Stops
		{
			get
			{
				return this._Stops;
			}
			set
			{
				if ((this._Stops != value))
				{
					this._Stops = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Completed", DbType="Int")]
		public System.Nullable<int> Completed
		{
			get
			{
				return this._Completed;
			}
			set
			{
				if ((this._Completed != value))
				{
					this._Completed = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="Int")]
		public System.Nullable<int> Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this._Status = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusPreferred", DbType="Int")]
		public System.Nullable<int> StatusPreferred
		{
			get
			{
				return this._StatusPreferred;
			}
			set
			{
				if ((this._StatusPreferred != value))
				{
					this._StatusPreferred = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalParcels", DbType="VarChar(100)")]
		public string TotalParcels
		{
			get
			{
				return this._TotalParcels;
			}
			set
			{
				if ((this._TotalParcels != value))
				{
					this._TotalParcels = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverParcels", DbType="VarChar(100)")]
		public string OverParcels
		{
			get
			{
				return this._OverParcels;
			}
			set
			{
				if ((this._OverParcels != value))
				{
					this._OverParcels = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Short", DbType="VarChar(100)")]
		public string Short
		{
			get
			{
				return this._Short;
			}
			set
			{
				if ((this._Short != value))
				{
					this._Short = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Exceptions", DbType="VarChar(100)")]
		public string Exceptions
		{
			get
			{
				return this._Exceptions;
			}
			set
			{
				if ((this._Exceptions != value))
				{
					this._Exceptions = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopLevelExceptions", DbType="VarChar(100)")]
		public string StopLevelExceptions
		{
			get
			{
				return this._StopLevelExceptions;
			}
			set
			{
				if ((this._StopLevelExceptions != value))
				{
					this._StopLevelExceptions = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PickedUpParcels", DbType="VarChar(100)")]
		public string PickedUpParcels
		{
			get
			{
				return this._PickedUpParcels;
			}
			set
			{
				// No braces here, but the if still controls only the assignment, so behavior
				// matches the braced setters elsewhere.
				if ((this._PickedUpParcels != value))
					this._PickedUpParcels = value;
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeliveredParcels", DbType="VarChar(100)")]
		public string DeliveredParcels
		{
			get
			{
				return this._DeliveredParcels;
			}
			set
			{
				// Same single-statement guard as PickedUpParcels: the assignment happens only when
				// the value changes.
				if ((this._DeliveredParcels != value))
					this._DeliveredParcels = value;
			}
		}
	}
	
	/// <summary>
	/// One parcel row with an integer parcel ID, optional counts and weight, text fields, a
	/// required post date, an optional driver and a required integer ORSID.
	/// </summary>
	public class spXI_GetParcelsAssignedByDateRangeResult
	{
		
		private int _ParcelID;
		
		private System.Nullable<int> _Pieces;
		
		private System.Nullable<int> _Weight;
		
		private string _Reference;
		
		private string _ParcelType;
		
		private string _Zip;
		
		/// <summary>
		/// A plain DateTime because the column is NOT NULL; a row built with the empty constructor
		/// reads DateTime.MinValue until assigned.
		/// </summary>
		private System.DateTime _PostDate;
		
		private System.Nullable<int> _DriverID;
		
		private int _ORSID;
		
		public spXI_GetParcelsAssignedByDateRangeResult()
		{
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
					this._ParcelID = value;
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
					this._Reference = value;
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
					this._ParcelType = value;
				}
			}
		}
		
		/// <summary>
		/// Char(5) is fixed width, so a stored value shorter than five characters comes back padded
		/// with trailing spaces, and string comparisons in the setter see those spaces.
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
		
		/// <summary>
		/// ORSID is a required int here but a nullable Decimal(19,2) in the parcel details row
		/// below, so values moved between the two need converting and a null check.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ORSID", DbType="Int NOT NULL")]
		public int ORSID
		{
			get
			{
				return this._ORSID;
			}
			set
			{
				if ((this._ORSID != value))
				{
					this._ORSID = value;
				}
			}
		}
	}
	
	/// <summary>
	/// Parcel details row with an int key, many optional fields and one required single-character
	/// field; several columns repeat those in the date-range row but with different types or
	/// lengths.
	/// </summary>
	public class spXI_GetParcelDetailsResult
	{
		
		private int _PKID;
		
		/// <summary>
		/// Nullable decimal with two fractional digits, unlike the int ORSID above; a whole-number
		/// ID such as 42 arrives as 42.00.
		/// </summary>
		private System.Nullable<decimal> _ORSID;
		
		private System.Nullable<System.DateTime> _ScannedWhen;
		
		private string _ManualScan;
		
		private string _Stop;
		
		private string _Reference;
		
		private string _Description;
		
		private string _MasterBarcode;

        /// <summary>
        /// Nullable int here, while the date-range row declares ParcelID as Int NOT NULL, so code
        /// sharing values between the two must handle null.
        /// </summary>
        private System.Nullable<int> _ParcelID;

        private string _Comment;

        private string _ExceptionID;

        private string _ParcelType;

        private System.Nullable<int> _Pieces;

        private string _Reference2;

        private System.Nullable<int> _Weight;

        private string _Zip;

        private string _TimeZone;

        public spXI_GetParcelDetailsResult()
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
					this._ORSID = value;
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
					this._ScannedWhen = value;
				}
			}
		}
		
		/// <summary>
		/// VarChar(1) NOT NULL, so when filled the property holds a single-character string and the
		/// mapping never yields null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ManualScan", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string ManualScan
		{
			get
			{
				return this._ManualScan;
			}
			set
			{
				if ((this._ManualScan != value))
				{
					this._ManualScan = value;
				}
			}
		}
		
		/// <summary>
		/// VarChar(101) allows 101 characters, one more than the 100-character text columns around
		/// it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Stop", DbType="VarChar(101)")]
		public string Stop
		{
			get
			{
				return this._Stop;
			}
			set
			{
				if ((this._Stop != value))
				{
					this._Stop = value;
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
					this._Reference = value;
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
					this._Description = value;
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
					this._MasterBarcode = value;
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
					this._ParcelID = value;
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
					this._Comment = value;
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
					this._ExceptionID = value;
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
					this._ParcelType = value;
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
					this._Pieces = value;
				}
			}
		}
		
		/// <summary>
		/// A second 100-character reference column, separate from Reference above; both may be null
		/// independently.
		/// </summary>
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
					this._Reference2 = value;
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
		
		/// <summary>
		/// Same fixed-width Char(5) as Zip in the date-range row, so the same trailing-space
		/// padding applies to short values.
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
		/// VarChar(20) and nullable; the value is kept as text only, and nothing here turns it into
		/// a time zone object.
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
